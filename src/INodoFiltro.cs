namespace Dalrazo.Filtros
{
    /**
     * El filtro está compuesto por nodos del tipo:
     *   AND: and
     *   OR: or
     *   comparación: op1 operador op2
     */

    public interface INodoFiltro
    {
        void Acepta(IVisitanteNodoFiltro p_visitante);
    }

    public interface IVisitanteNodoFiltro
    {
        void Visita(NodoFiltroLiteral p_nodo);
        void Visita(NodoFiltroNulo p_nodo);
        void Visita(NodoFiltroComparacion p_nodo);
        void Visita(NodoFiltroPatron p_nodo);
        void Visita(NodoFiltroO p_nodo);
        void Visita(NodoFiltroY p_nodo);
        void Visita(NodoFiltroDistinto p_nodo);
        void Visita(NodoFiltroRango p_nodo);
    }
}
