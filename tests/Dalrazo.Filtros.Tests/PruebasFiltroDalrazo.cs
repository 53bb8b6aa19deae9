/*
 * Checks filter text evaluated against a single value: comma lists, ranges, comparison operators,
 * quoting, a custom comparer and converter, parse errors, the printed form of a filter, and the
 * LIKE-style pattern matcher with its % and _ wildcards and backslash escapes.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Dalrazo.Filtros.Tests;

/// <summary>
/// Pruebas de los filtros de texto sobre un valor, de su impresión y de la comparación de patrones.
/// </summary>
public class PruebasFiltroDalrazo
{
    /// <summary>
    /// Ranges include their inner values ("CD" lies within CC..CG). A "&lt;&gt;" item overrides a
    /// pattern that matches, and "--B" excludes B even though B..C covers it. The default
    /// comparison ignores case. Quotes keep a comma literal, and an empty filter passes any value.
    /// </summary>
    [Theory]
    [InlineData( "B", "A, B, C", true )]
    [InlineData( "CD", "CC..CG", true )]
    [InlineData( "BB", "B%, <> BB", false )]
    [InlineData( "b", "--a", true )]
    [InlineData( "B", "A, --B, B..C", false )]
    [InlineData( "abc", "A%", true )]
    [InlineData( "ana", "ANA", true )]
    [InlineData( "x", "<x", false )]
    [InlineData( "a,b", "'a,b'", true )]
    [InlineData( "x", "", true )]
    public void Cumple_EvaluaElTexto( string p_valor, string p_filtro, bool p_esperado )
    {
        Assert.Equal( p_esperado, FiltroDalrazo.Cumple( p_valor, p_filtro ) );
    }

    [Fact]
    public void Cumple_ConComparadorYConversor()
    {
        // With int.Parse and an int comparer, 7 falls inside 5..10 and passes, while 15 matches
        // neither item. An ordinal comparer makes "ana" fail against "ANA".
        var v_filtro = new FiltroDalrazo( "5..10, >20" );

        Assert.IsType<NodoFiltroO>( v_filtro.Nodo );
        Assert.True( v_filtro.Cumple( 7, Comparer<int>.Default, int.Parse ) );
        Assert.False( v_filtro.Cumple( 15, Comparer<int>.Default, int.Parse ) );
        Assert.False( FiltroDalrazo.Cumple( "ana", "ANA", StringComparer.Ordinal ) );
    }

    /// <summary>
    /// Rejected cases: an open-ended range, an unclosed quote, an operator with no operand, and
    /// items split by spaces or left empty.
    /// </summary>
    [Theory]
    [InlineData( "A.." )]
    [InlineData( "'abc" )]
    [InlineData( "< " )]
    [InlineData( "A B, ,C" )]
    public void FiltroMalFormado_Lanza( string p_filtro )
    {
        Assert.ThrowsAny<Exception>( () => new FiltroDalrazo( p_filtro ) );
    }

    [Fact]
    public void ToString_ImprimeElFiltro()
    {
        // In the printed form, "<>" items are moved to the end and joined with "y". All other
        // items are joined with "o", ranges print as "->", and the space after an operator is
        // dropped.
        Assert.Equal( "A o B o CC -> CG o >=5 y <>BB", new FiltroDalrazo( "A, B, CC..CG, <> BB, >=5" ).ToString() );
    }

    /// <summary>
    /// The whole text must match, so "ab" fails on "abc". "%bc" on "abcbc" needs a retry after the
    /// first "bc". A backslash makes % or itself literal, the pattern "A%" ignores case, and null
    /// text fails even against "%".
    /// </summary>
    [Theory]
    [InlineData( "ABC", "a%", true )]
    [InlineData( "abc", "a_c", true )]
    [InlineData( "ac", "a_c", false )]
    [InlineData( "abcbc", "%bc", true )]
    [InlineData( "a%c", "a\\%c", true )]
    [InlineData( "abc", "a\\%c", false )]
    [InlineData( "a%b", "%\\%b", true )]
    [InlineData( "_bb%ca%", "%b\\%%", true )]
    [InlineData( "a\\c", "a\\\\c", true )]
    [InlineData( "abc", "ab", false )]
    [InlineData( null, "%", false )]
    public void OracleLike_ComparaPatrones( string p_texto, string p_patron, bool p_esperado )
    {
        Assert.Equal( p_esperado, p_texto.OracleLike( p_patron ) );
    }
}
