/*
 * Pairs a field name with a TipoOrdenacion as one positional record.
 */
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;

namespace Dalrazo.Filtros
{
    /// <summary>
    /// Generated equality compares Nombre and Tipo; the constructor checks neither value.
    /// </summary>
    public record Orden(string Nombre, TipoOrdenacion Tipo)
    { }
}
