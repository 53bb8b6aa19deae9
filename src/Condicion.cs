/*
 * Builds a LINQ expression over TObjeto in disjunctive form: the factors of each term are joined
 * with AndAlso, and the terms are joined with OrElse. Each factor names a property and a
 * criterion. Exact criteria become an Equal against the search text, parsed through the
 * conversores table. Other criteria go to FiltroDalrazo, together with a comparer from
 * GeneraComparador and a string-to-type converter from GeneraConversor. DameExpresion builds the
 * tree, and DamePredicado compiles it into a delegate. Only the property types listed in the
 * static tables are accepted.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using static Dalrazo.Filtros.FiltroDalrazo;

namespace Dalrazo.Filtros
{
    /// <summary>
    /// Holds an array of terms. An instance matches when any term matches, and a term matches when
    /// all of its factors do.
    /// </summary>
    public class Condicion<TObjeto>
    {
        public Termino[] Terminos { get; init; }

        public Condicion( Termino[] p_terminos )
        {
            Terminos = p_terminos;
        }

        /// <summary>
        /// Builds and compiles a new expression tree on every call, and nothing is cached between
        /// calls.
        /// </summary>
        public Func<TObjeto, bool> DamePredicado( UsoDeExpresion p_usoDeExpresion = UsoDeExpresion.EvaluacionLocal )
        => DameExpresion( p_usoDeExpresion ).Compile();

        public Expression<Func<TObjeto, bool>> DameExpresion( UsoDeExpresion p_usoDeExpresion = UsoDeExpresion.EvaluacionLocal )
        {
            var v_parametroInstancia = Expression.Parameter( typeof( TObjeto ) );
            // One shared parameter is used by every comparison, so the whole tree refers to the
            // same instance. For example, the terms [{A,B},{C}] become (A && B) || C.
            var v_expresion = GeneraO( Terminos.Select( p_termino => GeneraY( p_termino.Factores.Select( p_factor => GeneraComparacion( v_parametroInstancia, p_factor.Item1, p_factor.Item2, p_usoDeExpresion ) ) ) ) );
            return Expression.Lambda<Func<TObjeto, bool>>( v_expresion, v_parametroInstancia );
        }

        private static Expression GeneraComparacion( ParameterExpression p_parametroInstancia, string p_filtro, Criterio p_criterio, UsoDeExpresion p_usoDeExpresion )
        {
            // Expression.Property throws ArgumentException when TObjeto has no property with this
            // name.
            var v_valorDePropiedad = Expression.Property( p_parametroInstancia, p_filtro );

            Expression v_comparacion;
            if (p_criterio.Coincidencia == TipoCoincidencia.Exacta)
            {
                // The search text is parsed once, when the tree is built, into the property's
                // type. For example, an int? property with an empty search gives null, so the test
                // becomes property == null.
                if (!conversores.TryGetValue( v_valorDePropiedad.Type, out var v_conversorDeTexto )) throw new NotSupportedException();
                var v_valorATipo = v_conversorDeTexto( p_criterio.Busqueda );
                // The boxed value is converted back to the property type so that Equal sees
                // matching operand types, including nullable ones.
                var v_valorATipoTipado = Expression.Convert( Expression.Constant( v_valorATipo ), v_valorDePropiedad.Type );
                v_comparacion = Expression.Equal( v_valorDePropiedad, v_valorATipoTipado );
            }
            else
            {
                // Genera parte del comparador en referencia a la propiedad: valor del filtro y conversor de criterio de filtrado a búsqueda.
                var v_parteDelComparadorReferidaAlPrimerArgumento = GeneraComparador( p_criterio, v_valorDePropiedad );
                // For non-exact criteria, the comparer, the compiled converter, the property
                // access and the usage mode are all handed to FiltroDalrazo.
                var v_conversor = GeneraConversor( v_valorDePropiedad.Type );

                // Genera la parte indepdendiente del comparador a partir del criterio de filtrado
                var v_filtro = new FiltroDalrazo( p_criterio.Busqueda );

                v_comparacion = v_filtro.DameExpresion( v_valorDePropiedad, v_parteDelComparadorReferidaAlPrimerArgumento, v_conversor.Compile(), p_usoDeExpresion );
            }
            return v_comparacion;
        }

        /// <summary>
        /// Strings use current-culture ordering, ignoring case unless SensibleMayusculas is set.
        /// Any other type is looked up in comparadores, whose indexer throws KeyNotFoundException
        /// for types it does not list.
        /// </summary>
        private static Expression GeneraComparador( Criterio p_criterio, MemberExpression p_valorDePropiedad )
        {
            Expression v_parteDelComparadorReferidaAlPrimerArgumento;
            if (p_valorDePropiedad.Type == typeof( string ))
            {
                v_parteDelComparadorReferidaAlPrimerArgumento = Expression.Constant( p_criterio.SensibleMayusculas ? StringComparer.CurrentCulture : StringComparer.CurrentCultureIgnoreCase );
            }
            else
            {
                v_parteDelComparadorReferidaAlPrimerArgumento = Expression.Constant( comparadores[p_valorDePropiedad.Type] );
            }

            return v_parteDelComparadorReferidaAlPrimerArgumento;
        }

        /// <summary>
        /// Wraps the boxed converter from conversores in a typed lambda, string =&gt;
        /// (T)converter(s). For decimal this yields s =&gt; (decimal)decimal.Parse(s). Types that
        /// are not listed throw NotSupportedException.
        /// </summary>
        private static LambdaExpression GeneraConversor( Type p_tipoEsperadoParaResultado )
        {
            if (!conversores.TryGetValue( p_tipoEsperadoParaResultado, out var v_conversorEnDelegado )) throw new NotSupportedException();
            var v_parametroRepresentacionTexto = Expression.Parameter( typeof( string ) );
            var v_invocacionAlConversor = Expression.Invoke( Expression.Constant( v_conversorEnDelegado ), v_parametroRepresentacionTexto );
            var v_conversor = Expression.Lambda( Expression.Convert( v_invocacionAlConversor, p_tipoEsperadoParaResultado ), v_parametroRepresentacionTexto );
            return v_conversor;
        }

        /// <summary>
        /// An empty factor list yields the constant true, so a term with no factors matches every
        /// object.
        /// </summary>
        private static Expression GeneraY( IEnumerable<Expression> p_expresiones ) =>
            p_expresiones.Any() ? p_expresiones.Aggregate( ( a, b ) => Expression.AndAlso( a, b ) ) : Expression.Constant( true );

        /// <summary>
        /// With no terms the result is also true, so an empty condition accepts everything rather
        /// than nothing.
        /// </summary>
        private static Expression GeneraO( IEnumerable<Expression> p_expresiones ) =>
            p_expresiones.Any() ? p_expresiones.Aggregate( ( a, b ) => Expression.OrElse( a, b ) ) : Expression.Constant( true );

        /// <summary>
        /// The nullable parsers map null or empty text to null and otherwise parse it, throwing
        /// FormatException on malformed text. Numeric and date parsing follow the current culture.
        /// </summary>
        private static object ConvierteALogicoNullable( string p_busqueda )
        => string.IsNullOrEmpty( p_busqueda ) ? null : bool.Parse( p_busqueda );

        private static object ConvierteAEnteroNullable( string p_busqueda )
        => string.IsNullOrEmpty( p_busqueda ) ? null : (int?)int.Parse( p_busqueda );

        private static object ConvierteAFlotanteNullable( string p_busqueda )
        => string.IsNullOrEmpty( p_busqueda ) ? null : (float?)float.Parse( p_busqueda );

        private static object ConvierteADobleNullable( string p_busqueda )
        => string.IsNullOrEmpty( p_busqueda ) ? null : (double?)double.Parse( p_busqueda );

        private static object ConvierteADecimalNullable( string p_busqueda )
        => string.IsNullOrEmpty( p_busqueda ) ? null : (decimal?)decimal.Parse( p_busqueda );

        private static object ConvierteAFechaNullable( string p_busqueda )
        => string.IsNullOrEmpty( p_busqueda ) ? null : (DateTime?)DateTime.Parse( p_busqueda );

        /// <summary>
        /// Maps each supported property type to a parser from search text. Its keys decide which
        /// types both exact and non-exact criteria accept, and the non-nullable entries throw on
        /// empty text.
        /// </summary>
        private static readonly Dictionary<Type, Func<string, object>> conversores = new()
        {
            { typeof (string   ),                     p_busqueda => p_busqueda       },
            { typeof (bool     ),                     p_busqueda => bool.Parse     ( p_busqueda ) },
            { typeof (bool?    ),                     p_busqueda => ConvierteALogicoNullable(   p_busqueda ) },
            { typeof (int      ),                     p_busqueda => int.Parse      ( p_busqueda ) },
            { typeof (int?     ),                     ConvierteAEnteroNullable     },
            { typeof (float    ),                     p_busqueda => float.Parse    ( p_busqueda ) },
            { typeof (float?   ),                     ConvierteAFlotanteNullable   },
            { typeof (double   ),                     p_busqueda => double.Parse   ( p_busqueda ) },
            { typeof (double?  ),                     p_busqueda => ConvierteADobleNullable  ( p_busqueda ) },
            { typeof (decimal  ),                     p_busqueda => decimal.Parse  ( p_busqueda ) },
            { typeof (decimal? ),                     p_busqueda => ConvierteADecimalNullable( p_busqueda ) },
            { typeof (DateTime ),                     p_busqueda => DateTime.Parse ( p_busqueda ) },
            { typeof (DateTime?),                     ConvierteAFechaNullable },
        };

        /// <summary>
        /// Holds the default comparers for the non-string types. Strings are absent because
        /// GeneraComparador picks a culture comparer for them instead.
        /// </summary>
        private static readonly Dictionary<Type, IComparer> comparadores = new()
        {
            { typeof (bool     ),  Comparer<bool>      .Default },
            { typeof (bool?    ),  Comparer<bool?>     .Default },

            { typeof (int      ),  Comparer<int>       .Default },
            { typeof (int?     ),  Comparer<int?>      .Default },

            { typeof (float    ),  Comparer<float>     .Default },
            { typeof (float?   ),  Comparer<float?>    .Default },

            { typeof (double   ),  Comparer<double>    .Default },
            { typeof (double?  ),  Comparer<double?>   .Default },

            { typeof (decimal  ),  Comparer<decimal>   .Default },
            { typeof (decimal? ),  Comparer<decimal?>  .Default },

            { typeof (DateTime ),  Comparer<DateTime>  .Default },
            { typeof (DateTime?),  Comparer<DateTime?> .Default },
        };
    }
}
