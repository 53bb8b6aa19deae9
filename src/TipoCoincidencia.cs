/*
 * Enumerations for match kind, filter comparison operators and sort direction, each member with a
 * fixed integer value.
 */
namespace Dalrazo.Filtros
{
    public enum TipoCoincidencia
    {
        Patron = 0,
        Exacta = 1,
        Condicion = 2,
    }

    public enum NodoFiltroOperador
    {
        Mayor = 0,
        MayorIgual = 1,
        Menor = 2,
        MenorIgual = 3,
        Distinto = 4,
    }

    public enum TipoOrdenacion
    {
        Asc = 0,
        Desc = 1
    }
}
