using System;

namespace Dalrazo.Filtros
{
    /// <summary>
    /// Nodo que representa una expresión que representa la coparación de patrones con Oracle Like.
    /// </summary>
    public class NodoFiltroPatron : INodoFiltro
    {
        /// <summary>
        /// Patrón compatible con Oracle Like.
        /// </summary>
        public String Texto { get; private set; }

        /// <summary>
        /// Constructor del nodo de patrón o Like.
        /// </summary>
        /// <param name="p_texto"></param>
        public NodoFiltroPatron(String p_texto)
        {
            Texto = p_texto;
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
