using System;

namespace Dalrazo.Filtros
{
    /// <summary>
    /// Nodo que representa un rango inclusivo entre los limites textuales del tipo de dato con el cual se enlazará el filtro.
    /// </summary>
    public class NodoFiltroRango : INodoFiltro
    {
        /// <summary>
        /// Valor textual inferior.
        /// </summary>
        public String Desde { get; private set; }

        /// <summary>
        /// Valor textual superior.
        /// </summary>
        public String Hasta { get; private set; }

        /// <summary>
        /// Constructor de la clase de rango.
        /// </summary>
        /// <param name="p_desde">Límite textual inferior.</param>
        /// <param name="p_hasta">Límite textual superior.</param>
        public NodoFiltroRango(String p_desde, String p_hasta)
        {
            Desde = p_desde;
            Hasta = p_hasta;
        }

        /// <summary>
        /// Entrada del visitante.
        /// </summary>
        /// <param name="p_visitante">Visitante.</param>
        public void Acepta(IVisitanteNodoFiltro p_visitante)
        {
            p_visitante.Visita(this);
        }
    }
}
