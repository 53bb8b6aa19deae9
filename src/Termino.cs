/*
 * Holds one AND-group of property/criterion factors as an array.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Dalrazo.Filtros
{
    public class Termino
    {
        public ( string Propiedad, Criterio Criterio )[] Factores { get; init; }

        /// <summary>
        /// The single-value form stores one factor with a null property name and a criterion built
        /// by Criterio.Exacta.
        /// </summary>
        public Termino( string p_valor ) => Factores = new[] { ( (string)null, Criterio.Exacta( p_valor, true ) ) };

        public Termino( IEnumerable<(string, Criterio)> p_factores ) => Factores = p_factores.ToArray();
    }
}
