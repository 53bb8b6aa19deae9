/*
 * Holds one field criterion: the text to search for, the kind of match and whether letter case
 * matters. The three factory methods fix the match kind and default to case-sensitive matching,
 * while the condition parser builds instances directly from the options it reads. Being a record,
 * two criteria with equal values compare equal.
 */
#region Espacios de nombres utilizados
#endregion

namespace Dalrazo.Filtros;

/// <summary>
/// Representa un criterio para la formulación de filtros.
/// </summary>
/// <param name="Busqueda">Dato por buscar.</param>
/// <param name="Coincidencia">Si realiza una coincidencia total o parcial.</param>
/// <param name="SensibleMayusculas">Si la búsqueda es sensible a mayúsculas.</param>
public record Criterio(string Busqueda, TipoCoincidencia Coincidencia, bool SensibleMayusculas)
{
    /// <summary>
    /// Crea un criterio con los valores indicados con búsqueda exacta.
    /// </summary>
    /// <param name="p_busqueda">Criterio de búsqueda.</param>
    /// <param name="p_sensibleMayusculas">Si es sensible a mayúsculas o no.</param>
    /// <returns>Una instancia de <see cref="Criterio"/>.</returns>
    public static Criterio Exacta(string p_busqueda, bool p_sensibleMayusculas = true)
    {
        // Exacta("ana") yields Criterio("ana", Exacta, true).
        return new(p_busqueda, TipoCoincidencia.Exacta, p_sensibleMayusculas);
    }

    /// <summary>
    /// Crea un criterio con los valores indicados con búsqueda parcial.
    /// </summary>
    /// <param name="p_busqueda">Criterio de búsqueda.</param>
    /// <param name="p_sensibleMayusculas">Si es sensible a mayúsculas o no.</param>
    /// <returns>Una instancia de <see cref="Criterio"/>.</returns>
    public static Criterio Patron(string p_busqueda, bool p_sensibleMayusculas = true)
    {
        // Patron("ana", false) yields Criterio("ana", Patron, false).
        return new(p_busqueda, TipoCoincidencia.Patron, p_sensibleMayusculas);
    }

    /// <summary>
    /// Crea un criterio con los valores indicados con búsqueda condicional.
    /// </summary>
    /// <param name="p_busqueda">Criterio de búsqueda.</param>
    /// <param name="p_sensibleMayusculas">Si es sensible a mayúsculas o no.</param>
    /// <returns>Una instancia de <see cref="Criterio"/>.</returns>
    public static Criterio Condicion(string p_busqueda, bool p_sensibleMayusculas = true)
    {
        // Gives the same values as the 'condicion' option in the text syntax.
        return new(p_busqueda, TipoCoincidencia.Condicion, p_sensibleMayusculas);
    }
}
