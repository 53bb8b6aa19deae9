namespace Dalrazo.Filtros
{
    /// <summary>
    /// Nodo que representa una conjunción.
    /// </summary>
    public class NodoFiltroY : INodoFiltro
    {
        /// <summary>
        /// Nodo izquierdo de la conjunción.
        /// </summary>
        public INodoFiltro Primero { get; private set; }
        /// <summary>
        /// Nodo derecho de la conjunción.
        /// </summary>
        public INodoFiltro Segundo { get; private set; }

        /// <summary>
        /// Constructor de la clase conjunctiva.
        /// </summary>
        /// <param name="p_primero">Nodo izquierdo de la conjunción</param>
        /// <param name="p_segundo">Nodo derecho de la conjunción</param>
        public NodoFiltroY(INodoFiltro p_primero, INodoFiltro p_segundo)
        {
            Primero = p_primero;
            Segundo = p_segundo;
        }

        /// <summary>
        /// Entrada del visitante.
        /// </summary>
        /// <param name="p_visitante"></param>
        public void Acepta(IVisitanteNodoFiltro p_visitante)
        {
            p_visitante.Visita(this);
        }
    }
}
