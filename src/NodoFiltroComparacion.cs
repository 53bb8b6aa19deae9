using System;

namespace Dalrazo.Filtros
{
    /// <summary>
    /// Nodo que representa la comparación del valor de un campo con un patrón.
    /// </summary>
    public class NodoFiltroComparacion : INodoFiltro
    {
        /// <summary>
        /// Operador aplicado en la comparación.
        /// </summary>
        public NodoFiltroOperador Operador { get; private set; }

        /// <summary>
        /// Expresión a evaluar.
        /// </summary>
        public String Texto { get; private set; }

        /// <summary>
        /// Constructor de la clase de comparación.
        /// </summary>
        /// <param name="p_operador"></param>
        /// <param name="p_texto"></param>
        public NodoFiltroComparacion(NodoFiltroOperador p_operador, String p_texto)
        {
            Operador = p_operador;
            Texto = p_texto;
        }

        /// <summary>
        /// Entrada del visitante.
        /// </summary>
        /// <param name="p_visitante">Visitante del filtro compilado.</param>
        public void Acepta(IVisitanteNodoFiltro p_visitante)
        {
            p_visitante.Visita(this);
        }
    }
}
