namespace Dalrazo.Filtros
{
    /// <summary>
    /// Nodo que representa una disyunción.
    /// </summary>
    public class NodoFiltroO : INodoFiltro
    {
        /// <summary>
        /// Nodo izquierdo de la disyunción.
        /// </summary>
        public INodoFiltro Primero { get; private set; }
        /// <summary>
        /// Nodo derecho de la disyunción.
        /// </summary>
        public INodoFiltro Segundo { get; private set; }

        /// <summary>
        /// Constructor de la clase disyuntiva.
        /// </summary>
        /// <param name="p_primero">Nodo izquierdo de la disyunción.</param>
        /// <param name="p_segundo">Nodo derecho de la disyunción.</param>
        public NodoFiltroO(INodoFiltro p_primero, INodoFiltro p_segundo)
        {
            Primero = p_primero;
            Segundo = p_segundo;
        }

        /// <summary>
        /// Entrada del visitante.
        /// </summary>
        /// <param name="p_visitante">Visitor.</param>
        public void Acepta(IVisitanteNodoFiltro p_visitante)
        {
            p_visitante.Visita(this);
        }
    }
}
