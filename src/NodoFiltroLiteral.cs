using System;

namespace Dalrazo.Filtros
{
    /// <summary>
    /// Nodo que representa el valor exacto.
    /// </summary>
    public class NodoFiltroLiteral : INodoFiltro
    {
        /// <summary>
        /// Texto de comparación exacto.
        /// </summary>
        public String Texto { get; private set; }

        /// <summary>
        /// Constructor del nodo literal.
        /// </summary>
        /// <param name="p_texto">Texto de comparación exacto.</param>
        public NodoFiltroLiteral(String p_texto)
        {
            Texto = p_texto;
        }

        /// <summary>
        /// Entrada del visitante.
        /// </summary>
        /// <param name="p_visitante">Visitante del filtro.</param>
        public void Acepta(IVisitanteNodoFiltro p_visitante)
        {
            p_visitante.Visita(this);
        }
    }
}
