namespace Dalrazo.Filtros
{
    /// <summary>
    /// Nodo nulo que siempre es cierto.
    /// Es el nodo resultante cuando la entrada del filtro era nula.
    /// </summary>
    public class NodoFiltroNulo : INodoFiltro
    {
        /// <summary>
        /// Entrada del visitante.
        /// </summary>
        /// <param name="p_visitante">Visitor.</param>
        public void Acepta(IVisitanteNodoFiltro p_visitante)
        {
            p_visitante.Visita(this);
        }

        /// <summary>
        /// Nodo comunmente usado.
        /// </summary>
        public static readonly NodoFiltroNulo Predeterminado = new NodoFiltroNulo();
    }
}
