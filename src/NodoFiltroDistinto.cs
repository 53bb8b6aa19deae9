namespace Dalrazo.Filtros
{
    /// <summary>
    /// Nodo negativo que obliga a que la valor del campo no sea el patrón referenciado.
    /// </summary>
    public class NodoFiltroDistinto : INodoFiltro
    {
        /// <summary>
        /// Nodo que representa la expresión a negar.
        /// </summary>
        public INodoFiltro Valor { get; private set; }

        /// <summary>
        /// Constructor de la clase del nodo de diferida.
        /// </summary>
        /// <param name="p_valor">Nodo de filtrado causante de la diferida.</param>
        public NodoFiltroDistinto(INodoFiltro p_valor)
        {
            Valor = p_valor;
        }

        /// <summary>
        /// Entrada para el visitante.
        /// </summary>
        /// <param name="p_visitante"></param>
        public void Acepta(IVisitanteNodoFiltro p_visitante)
        {
            p_visitante.Visita(this);
        }
    }
}
