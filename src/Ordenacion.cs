/*
 * Parses text such as "nombre:asc,'otro campo':desc" into an ordered array of Orden criteria, then
 * applies them to sequences. Crea is the only way to build an instance; parsing walks one pinned
 * char pointer, which DameOrdenaciones, DameOrdenacion and DameNombre each advance by ref.
 * DameFuncion compiles delegates for IEnumerable, and Ordenar keeps expression trees for
 * IQueryable. Both resolve names through GeneraExpressionMiembro and chain the first criterion
 * with OrderBy or OrderByDescending and the rest with ThenBy or ThenByDescending. Equality is by
 * value over the criteria.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;

namespace Dalrazo.Filtros
{
    public class Ordenacion
    {
        public Orden[] Criterios { get; }

        private Ordenacion(Orden[] p_criterios)
        {
            this.Criterios = p_criterios;
        }

        /// <summary>
        /// Null or empty text gives an instance with no criteria, and malformed text throws
        /// Exception.
        /// </summary>
        public static Ordenacion Crea(string p_orden)
        {
            Orden[] v_ordenes = DameOrdenaciones(p_orden);
            return new Ordenacion(v_ordenes);
        }

        /// <summary>
        /// The property lookup ignores case, so "fecha" finds a property named Fecha. A name with
        /// no public instance property throws Exception naming the property and the type.
        /// </summary>
        public static Expression GeneraExpressionMiembro<TObjeto>(ParameterExpression p_parametro, string p_nombre)
        {
            var v_tipo = typeof(TObjeto);
            var v_propInfo = v_tipo.GetProperty(p_nombre, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
                ?? throw new Exception(string.Format("No existe la propiedad pública {0} para ordenar {1}", p_nombre, v_tipo.Name));
            // GetGetMethod with no arguments returns only a public getter.
            var v_getMethod = v_propInfo.GetGetMethod()!;
            var v_expressionMethod = Expression.Property(p_parametro, v_getMethod);
            return v_expressionMethod;
        }

        /// <summary>
        /// The reflection and compilation run once per call here. The returned function reuses them
        /// and sorts lazily on each enumeration, and with no criteria it returns its input
        /// unchanged.
        /// </summary>
        public Func<IEnumerable<TObjeto>, IEnumerable<TObjeto>> DameFuncion<TObjeto>()
        {
            if (Criterios.Length == 0) return (p_enumerable) => p_enumerable;
            var v_criterios =
                Criterios.Select(p_criterio =>
                {
                    var v_parameter = Expression.Parameter(typeof(TObjeto));
                    Expression v_member = GeneraExpressionMiembro<TObjeto>(v_parameter, p_criterio.Nombre);
                    // Boxing to object gives every key selector the same Func<TObjeto, object>
                    // type. Keys are then compared by the default object comparer, so the values
                    // of one property must be comparable with each other.
                    UnaryExpression v_asObject = Expression.Convert(v_member, typeof(object));
                    var v_propertyAccess = Expression.Lambda<Func<TObjeto, object>>(v_asObject, v_parameter);
                    return (p_criterio.Nombre, p_criterio.Tipo, v_propertyAccess.Compile());
                }).ToArray();
            // For "Nombre:asc,Edad:desc" this runs OrderBy on Nombre and then ThenByDescending on
            // Edad. The name stored in each tuple is ignored.
            return (p_enumerable) =>
            {
                var (_, v_tipo, v_expresion) = v_criterios[0];
                var v_ordenado = v_tipo switch
                {
                    TipoOrdenacion.Asc => p_enumerable.OrderBy(v_expresion),
                    TipoOrdenacion.Desc => p_enumerable.OrderByDescending(v_expresion),
                    _ => throw new NotSupportedException(),
                };
                for (int i = 1; i < v_criterios.Length; i++)
                {
                    var (_, v_tipo2, v_expresion2) = v_criterios[i];
                    v_ordenado = v_tipo2 switch
                    {
                        TipoOrdenacion.Asc => v_ordenado.ThenBy(v_expresion2),
                        TipoOrdenacion.Desc => v_ordenado.ThenByDescending(v_expresion2),
                        _ => throw new NotSupportedException(),
                    };
                }
                return v_ordenado;
            };
        }

        /// <summary>
        /// The lambdas stay uncompiled expression trees so the query provider receives them as part
        /// of the query. With no criteria the query is returned untouched.
        /// </summary>
        public IQueryable<TObjeto> Ordenar<TObjeto>(IQueryable<TObjeto> p_elementos)
        {
            if (Criterios.Length == 0) return p_elementos;
            var v_criterios =
                Criterios.Select<Orden,(string, TipoOrdenacion, Expression<Func<TObjeto, object>>)>(p_criterio =>
                {
                    ParameterExpression v_parameter = Expression.Parameter(typeof(TObjeto));
                    Expression v_member = GeneraExpressionMiembro<TObjeto>(v_parameter, p_criterio.Nombre);
                    UnaryExpression v_asObject = Expression.Convert(v_member, typeof(object));
                    var v_expression = Expression.Lambda<Func<TObjeto, object>>(v_asObject, v_parameter);
                    return (p_criterio.Nombre, p_criterio.Tipo, v_expression);
                }).ToArray();
            var (_, v_tipo, v_expresion) = v_criterios[0];
            var v_ordenado = v_tipo switch
            {
                TipoOrdenacion.Asc => p_elementos.OrderBy(v_expresion),
                TipoOrdenacion.Desc => p_elementos.OrderByDescending(v_expresion),
                _ => throw new NotSupportedException(),
            };
            for (int i = 1; i < v_criterios.Length; i++)
            {
                var (_, v_tipo2, v_expresion2) = v_criterios[i];
                v_ordenado = v_tipo2 switch
                {
                    TipoOrdenacion.Asc => v_ordenado.ThenBy(v_expresion2),
                    TipoOrdenacion.Desc => v_ordenado.ThenByDescending(v_expresion2),
                    _ => throw new NotSupportedException(),
                };
            }
            return v_ordenado;
        }

        /// <summary>
        /// For example, "a:asc,b:desc" yields two criteria. Parsing goes on only while a comma
        /// follows a criterion, so spaces around commas are not accepted.
        /// </summary>
        private static unsafe Orden[] DameOrdenaciones(string p_ordenacion)
        {   // El formato esperado es LISTA                             ::= ORDEN [ ',' ORDEN ]
            //                        Donde ORDEN     ::= NOMBRE ':' TIPO
            //                                Y TIPO  ::= 'asc' | 'desc'
            if (string.IsNullOrEmpty(p_ordenacion)) return Array.Empty<Orden>();
            var v_ordenes = new List<Orden>();
            // A pinned string ends with a '\0' char, which is what lets every loop below stop at
            // the end of the text.
            fixed (char* v_p = p_ordenacion)
            {
                char* p = v_p;
                v_ordenes.Add(DameOrdenacion(ref p));
                while (*p == ',')
                {
                    p++;
                    v_ordenes.Add(DameOrdenacion(ref p));
                }
            }
            var v_result = v_ordenes.ToArray();
            return v_result;
        }

        /// <summary>
        /// Accepts either a name in single quotes, which may hold any character except a quote, or
        /// a bare name that starts with a letter. For "'Mi campo':asc" it returns "Mi campo" and
        /// leaves p on ':'. Anything else returns an empty string without moving p.
        /// </summary>
        private static unsafe string DameNombre(ref char* p)
        {
            var v_campo = new System.Text.StringBuilder();
            if (*p == '\'')
            {
                p++; // salta ' de inicio
                while (*p != 0 && *p != '\'')
                {
                    v_campo.Append(*p);
                    p++;
                }
                // An opening quote with no closing quote before the end of the text throws.
                if (*p != '\'') throw new Exception(string.Format("Se espera ''' que finalice el nombre delimitado '{0}'", v_campo.ToString()));
                p++; // salta ' de fin
            }
            else if (char.IsLetter(*p))
            {
                v_campo.Append(*p);
                p++;
                while ((char.IsLetterOrDigit(*p) || *p == '_' || *p == '\\' || *p == '.') || *p == '-')
                {
                    v_campo.Append(*p);
                    p++;
                }
            }
            return v_campo.ToString();
        }

        /// <summary>
        /// The direction is read with DameNombre, so a quoted 'asc' is accepted too. The comparison
        /// is ordinal and case-sensitive, so "ASC" throws. An empty field name, as in ":asc", is
        /// accepted here and only fails later in GeneraExpressionMiembro.
        /// </summary>
        private static unsafe Orden DameOrdenacion(ref char* p)
        {
            var v_campo = Ordenacion.DameNombre(ref p);
            if (*p != ':') throw new Exception(string.Format("Se espera ':' después del campo de ordenación {0}", v_campo));
            p++;
            var v_ordenacion = Ordenacion.DameNombre(ref p);
            TipoOrdenacion v_sentido;
            if (string.Equals(v_ordenacion, "asc")) v_sentido = TipoOrdenacion.Asc;
            else if (string.Equals(v_ordenacion, "desc")) v_sentido = TipoOrdenacion.Desc;
            else throw new Exception(string.Format("Se debe indicar 'asc' o 'desc' en para ordenar por {0}", v_campo));
            var v_resultado = new Orden(v_campo, v_sentido);
            return v_resultado;
        }

        /// <summary>
        /// Two instances are equal when they are the same runtime type and hold the same criteria
        /// in the same order, each compared with its own Equals.
        /// </summary>
        public override bool Equals(object? p_otraOrdenacion)
        {   // Igualdad en valor
            if (p_otraOrdenacion == null || this.GetType() != p_otraOrdenacion.GetType())
                return false;
            else
            {
                var v_otraOrdenacion = (Ordenacion)p_otraOrdenacion;
                return Enumerable.SequenceEqual(this.Criterios, v_otraOrdenacion.Criterios);
            }
        }

        /// <summary>
        /// Equal instances always have the same number of criteria, so the hash agrees with Equals.
        /// Any two orderings with the same count share a hash.
        /// </summary>
        public override int GetHashCode() => Criterios.Length;
    }
}
