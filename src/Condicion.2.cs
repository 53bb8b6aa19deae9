/*
 * Parses a compact condition syntax into an array of terms and turns them into filters for a given
 * record type. Crea pins the input string and walks it with one shared char pointer passed by ref
 * through DameTermino, DameFactor, DameNombre and DameTexto, each of which consumes its part and
 * leaves the pointer on the next unread character. The terminating null of the pinned string marks
 * the end of input. Para, DamePredicado, DameExpresion and Filtrar all hand the terms to
 * Condicion<TObjeto>, which builds the predicate or expression.
 */
#region Espacios de nombres utilizados
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
#endregion

namespace Dalrazo.Filtros;

/// <summary>
/// Representa una condición.
/// </summary>
/// <param name="Terminos">Los términos de la condición.</param>
public record Condicion(Termino[] Terminos)
{
    /// <summary>
    /// Crea una nueva condición a partir del texto indicado.
    /// </summary>
    /// <param name="p_condicion">El texto a partir del que se crea la condicion.</param>
    /// <returns>Una <see cref="Condicion"/>.</returns>
    public static unsafe Condicion Crea(string p_condicion)
    {
        // Null or empty input yields a condition with no terms and skips parsing altogether.
        if (string.IsNullOrEmpty(p_condicion))
            return new(Array.Empty<Termino>());

        // Lista de términos
        var terminos = new List<Termino>();
        Condicion condicion;
        // A pointer fixed on a string addresses a null-terminated buffer, so every parser stops at
        // '\0' instead of tracking a length; all pointer work must stay inside this block.
        fixed (char* caracter = p_condicion)
        {
            char* p = caracter;
            // A leading '(' selects the list-of-terms syntax; any other first character makes the
            // whole input the text of a single term, so "ana" becomes one term built from "ana".
            if (*p == '(')
            {
                terminos.Add(DameTermino(ref p));
                // Terms are separated by a bare comma with no spaces allowed; the loop stops at
                // the first other character and nothing after it is examined.
                while (*p == ',')
                {
                    ++p;
                    terminos.Add(DameTermino(ref p));
                }
            }
            else
            {
                string texto = DameTexto(ref p);
                terminos.Add(new(texto));
            }
            condicion = new(terminos.ToArray());
        }
        return condicion;
    }

    /// <summary>
    /// Crea una instancia de la <see cref="Condicion"/> que actualmente se expresa en
    /// formato string, con la que se podrán crear expresiones LINQ emitidas por la clase
    /// para los objetos de tipo indicado.
    /// </summary>
    /// <typeparam name="TObjeto">El tipo de objetos a filtrar.</typeparam>
    /// <returns>Condición creada.</returns>
    public Condicion<TObjeto> Para<TObjeto>()
    {
        // Each call builds a new typed condition from the same Terminos.
        return new(Terminos);
    }

    /// <summary>
    /// Obtiene el predicado equivalente a la condición para los objetos indicados.
    /// </summary>
    /// <typeparam name="TObjeto">El tipo de objetos a ser filtrados.</typeparam>
    /// <param name="p_usoDeExpresion">Indica si emitir expresiones que serán traducidas
    /// para su uso por SQL o si emitirlas para uso local en colecciones en memoria.</param>
    /// <returns>Un <see cref="Func{,}"/>.</returns>
    public Func<TObjeto, bool> DamePredicado<TObjeto>(FiltroDalrazo.UsoDeExpresion p_usoDeExpresion = FiltroDalrazo.UsoDeExpresion.EvaluacionLocal)
    {
        var condicionT = Para<TObjeto>();
        return condicionT.DamePredicado(p_usoDeExpresion);
    }

    /// <summary>
    /// Obtiene la expresión equivalente a la condición para los objetos indicados.
    /// </summary>
    /// <typeparam name="TObjeto">El tipo de objetos a ser filtrados.</typeparam>
    /// <param name="p_usoDeExpresion">Indica si emitir expresiones que serán traducidas
    /// para su uso por SQL o si emitirlas para uso local en colecciones en memoria.</param>
    /// <returns>Una <see cref="Expression{}"/>.</returns>
    public Expression<Func<TObjeto, bool>> DameExpresion<TObjeto>(FiltroDalrazo.UsoDeExpresion p_usoDeExpresion = FiltroDalrazo.UsoDeExpresion.EvaluacionLocal)
    {
        var condicionT = Para<TObjeto>();
        return condicionT.DameExpresion(p_usoDeExpresion);
    }
    
    /// <summary>
    /// Filtra la colección indicada y retorna aquellos objetos que cumplan con la condición representada
    /// por la instancia actual.
    /// </summary>
    /// <typeparam name="TObjeto">El tipo de objetos sobre los cuales filtrar la colección.</typeparam>
    /// <param name="p_elementos">La colección a analizar para aplicar el filtro.</param>
    /// <param name="p_usoDeExpresion">Indica si emitir expresiones que serán traducidas
    /// para su uso por SQL o si emitirlas para uso local en colecciones en memoria.</param>
    /// <returns>La colección de elementos filtrados.</returns>
    public IQueryable<TObjeto> Filtrar<TObjeto>(IQueryable<TObjeto> p_elementos, FiltroDalrazo.UsoDeExpresion p_usoDeExpresion = FiltroDalrazo.UsoDeExpresion.EvaluacionLocal)
    {
        // Defaults to local evaluation even here, so a caller whose query is translated to SQL
        // passes the other usage value.
        return p_elementos.Where(DameExpresion<TObjeto>(p_usoDeExpresion));
    }

    #region Utilidades
    /// <summary>
    /// Parses '(' factor {',' factor} ')' and leaves p after the closing parenthesis;
    /// "(nombre:('ana',patron,no_sensible),edad:'30')" gives ("nombre", Criterio("ana", Patron,
    /// false)) and ("edad", Criterio("30", Exacta, true)).
    /// </summary>
    private static unsafe Termino DameTermino(ref char* p)
    {
        if (*p != '(')
            throw new CondicionException("Se esperaba '(' para iniciar un nuevo criterio.");

        ++p;

        var factores = new List<(string, Criterio)>();

        // Primer factor
        var factor = DameFactor(ref p);
        factores.Add(factor);

        // Los demás
        while (*p == ',')
        {
            ++p;
            factor = DameFactor(ref p);
            factores.Add(factor);
        }

        if (*p != ')')
            throw new CondicionException("Se esperaba ')' después del último criterio.");
        ++p;

        Termino termino = new(factores);
        return termino;
    }

    /// <summary>
    /// Reads name ':' search and returns the name paired with its criterion; without options the
    /// criterion is exact and case sensitive.
    /// </summary>
    private static unsafe (string, Criterio) DameFactor(ref char* p)
    {
        string nombre = DameNombre(ref p), busqueda;
        TipoCoincidencia coincidencia = TipoCoincidencia.Exacta;
        bool sensibleMayusculas = true;

        // An empty name means the character at p was neither a quote nor a letter.
        if (string.IsNullOrEmpty(nombre))
            throw new CondicionException($"Se esperaba un filtro.");

        if (*p != ':')
            throw new CondicionException($"Se esperaba ':' después del nombre del filtro ('{nombre}').");
        ++p;

        // busqueda := '(' texto valor ')'
        if (*p == '(')
        {
            ++p;

            // The search text comes first, then any number of comma-separated options; each option
            // overwrites the earlier setting of its kind, so ('x',patron,exacta) ends as exact,
            // while patron,no_sensible sets both kinds.
            busqueda = DameTexto(ref p);

            while (*p == ',')
            {
                ++p;

                // valor := 'exacta' | 'patron' | 'condicion' | 'sensible' | 'no_sensible'
                string nombreOpcion = DameNombre(ref p);
                // string.Equals compares ordinally and case sensitively, so "Patron" or "EXACTA"
                // fall through to the exception.
                if (string.Equals(nombreOpcion, "exacta"))
                    coincidencia = TipoCoincidencia.Exacta;
                else if (string.Equals(nombreOpcion, "patron"))
                    coincidencia = TipoCoincidencia.Patron;
                else if (string.Equals(nombreOpcion, "condicion"))
                    coincidencia = TipoCoincidencia.Condicion;
                else if (string.Equals(nombreOpcion, "sensible"))
                    sensibleMayusculas = true;
                else if (string.Equals(nombreOpcion, "no_sensible"))
                    sensibleMayusculas = false;
                else
                    throw new CondicionException($"Se esperaba 'exacta', 'patron', 'condicion', 'sensible' o 'no_sensible', pero se obtuvo '{nombreOpcion}'.");
            }
            if (*p != ')')
                throw new CondicionException($"Se esperaba ')' en el criterio {nombre}.");
            ++p;
        }
        else
        {
            // Without parentheses the search text is read directly and the defaults stay.
            busqueda = DameTexto(ref p);
        }

        // Retornar
        return (nombre, new(busqueda, coincidencia, sensibleMayusculas));
    }

    /// <summary>
    /// Reads either a quoted name taken verbatim up to the next quote, or a name that starts with a
    /// letter and continues with letters, digits, '_', '\\', '.' or '-'; any other first character
    /// returns an empty string without moving p.
    /// </summary>
    private static unsafe string DameNombre(ref char* p)
    {
        StringBuilder buffer = new();
        if (*p == '\'')
        {
            ++p;
            while (*p != '\0' && *p != '\'')
            {
                buffer.Append(*p);
                ++p;
            }
            if (*p != '\'')
                throw new CondicionException($"Se esperaba ''' como final del nombre delimitado '{buffer.ToString()}'.");
            ++p;
        }
        else if (char.IsLetter(*p))
        {
            buffer.Append(*p);
            ++p;
            while (*p != '\0' && (char.IsLetterOrDigit(*p) || *p == '_' || *p == '\\' || *p == '.' || *p == '-'))
            {
                buffer.Append(*p);
                ++p;
            }
        }

        return buffer.ToString();
    }

    /// <summary>
    /// A quoted text runs to the next quote, with no way to include a quote inside it; an unquoted
    /// text takes every remaining character up to the terminating null, leaving p there.
    /// </summary>
    private static unsafe string DameTexto(ref char* p)
    {
        StringBuilder buffer = new();
        if (*p == '\'')
        {
            ++p;
            while (*p != '\0' && *p != '\'')
            {
                buffer.Append(*p);
                ++p;
            }
            if (*p != '\'')
                throw new CondicionException("Se esperaba \"'\" al final de un texto delimitado.");
            ++p;
        }
        else while (*p != '\0')
        {
            buffer.Append(*p);
            ++p;
        }
        string resultado = buffer.ToString();
        return resultado;
    }
    #endregion
}
