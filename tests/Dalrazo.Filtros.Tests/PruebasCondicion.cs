/*
 * Checks that condition text is parsed into terms made of field factors, and that the result
 * filters people in three ways: as a compiled predicate, as an expression tree and as a query
 * filter run locally or through Entity Framework on SQLite. Terms are joined with "or" and the
 * factors inside a term with "and". Each case builds its data fresh from Persona.Lista, so the
 * cases never share state.
 */
using System.Linq;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Xunit;
using static Dalrazo.Filtros.FiltroDalrazo;

namespace Dalrazo.Filtros.Tests;

/// <summary>
/// Pruebas de la lectura de condiciones y de su uso como predicado, expresión y filtro de consultas.
/// </summary>
public class PruebasCondicion
{
    /// <summary>
    /// Turns the people into an array of their names so that the assertions also check the order,
    /// not just which people are present.
    /// </summary>
    private static string[] Nombres( System.Collections.Generic.IEnumerable<Persona> p_personas ) => p_personas.Select( p_persona => p_persona.Nombre ).ToArray();

    [Fact]
    public void Crea_LeeTerminosFactoresYOpciones()
    {
        // The field name may be quoted, as with 'Activo'. A bare quoted value becomes an exact
        // criterion. With ('true',patron,exacta) the later option wins. no_sensible becomes the
        // false second argument of Criterio.Patron.
        var v_condicion = Condicion.Crea( "(Nombre:('A%',patron,no_sensible),Edad:'30'),('Activo':('true',patron,exacta))" );

        Assert.Equal( 2, v_condicion.Terminos.Length );
        Assert.Equal( new[] { ("Nombre", Criterio.Patron( "A%", false )), ("Edad", Criterio.Exacta( "30" )) }, v_condicion.Terminos[0].Factores );
        Assert.Equal( ("Activo", Criterio.Exacta( "true" )), Assert.Single( v_condicion.Terminos[1].Factores ) );
    }

    /// <summary>
    /// Each case is rejected: an unclosed parenthesis, a factor outside any parenthesis, a missing
    /// colon, an empty field name, unclosed quotes, an option written in capitals ("Patron") and an
    /// unfinished option list.
    /// </summary>
    [Theory]
    [InlineData( "(Nombre:'Ana'" )]
    [InlineData( "(Nombre:'Ana'),Edad:'30'" )]
    [InlineData( "(Nombre'Ana')" )]
    [InlineData( "(:'Ana')" )]
    [InlineData( "('Nombre" )]
    [InlineData( "(Nombre:('Ana)" )]
    [InlineData( "(Nombre:('Ana',Patron))" )]
    [InlineData( "(Nombre:('Ana',patron'" )]
    public void Crea_TextoMalFormado_LanzaCondicionException( string p_condicion )
    {
        Assert.Throws<CondicionException>( () => Condicion.Crea( p_condicion ) );
    }

    /// <summary>
    /// Worked cases against the four people. '20..30' includes its lower end: Bea, aged 20, passes.
    /// Ana passes at 25. '&lt;&gt;25' together with Activo true leaves Bea and Carlos. '&lt;=7' on
    /// Nota keeps alberto even though his Nota is null. The pattern 'a%' matches "Ana" without
    /// no_sensible. An empty condition keeps everyone.
    /// </summary>
    [Theory]
    [InlineData( "(Nombre:'Ana')", "Ana" )]
    [InlineData( "(Nombre:('a%',patron))", "Ana,alberto" )]
    [InlineData( "(Nombre:('ana',condicion,no_sensible))", "Ana" )]
    [InlineData( "(Nombre:('ana',condicion))", "" )]
    [InlineData( "(Edad:('20..30',condicion))", "Ana,Bea" )]
    [InlineData( "(Edad:('<25, >35',condicion))", "Bea,Carlos" )]
    [InlineData( "(Edad:('<>25',condicion),Activo:'true')", "Bea,Carlos" )]
    [InlineData( "(Nota:('<=7',condicion))", "Ana,alberto,Carlos" )]
    [InlineData( "(Nombre:'Bea'),(Edad:'40')", "Bea,Carlos" )]
    [InlineData( "", "Ana,alberto,Bea,Carlos" )]
    public void Para_DamePredicado_FiltraEnMemoria( string p_condicion, string p_esperados )
    {
        var v_predicado = Condicion.Crea( p_condicion ).Para<Persona>().DamePredicado();

        Assert.Equal( p_esperados, string.Join( ",", Nombres( Persona.Lista().Where( v_predicado ) ) ) );
    }

    /// <summary>
    /// The pattern has to reach SQL as LIKE. OrderBy Id fixes the row order, so the database and
    /// in-memory results can be compared in sequence. Only Ana (25) and alberto (31) match A% and
    /// are over 20.
    /// </summary>
    [Fact]
    public void Filtrar_EnEFTraduceElPatronALikeYEnLocalDaLoMismo()
    {
        var v_condicion = Condicion.Crea( "(Nombre:('A%',patron),Edad:('>20',condicion))" );
        using var v_contexto = Contexto.Crea();

        var v_consulta = v_condicion.Filtrar( v_contexto.Personas, UsoDeExpresion.EvaluacionEF ).OrderBy( p_persona => p_persona.Id );

        Assert.Contains( "LIKE", v_consulta.ToQueryString() );
        Assert.Equal( new[] { "Ana", "alberto" }, Nombres( v_consulta ) );
        Assert.Equal( new[] { "Ana", "alberto" }, Nombres( v_condicion.Filtrar( Persona.Lista().AsQueryable() ) ) );
    }

    /// <summary>
    /// Ana (2020-03-01) and Carlos (2019-11-30) fall inside the date range, while alberto (2018)
    /// and Bea (2021) do not. For Saldo &gt;6, alberto (12) and Bea (7.25) pass, and Ana (5.5) and
    /// Carlos (3) fail.
    /// </summary>
    [Fact]
    public void Condicion_SobreFechasYDecimales()
    {
        var v_rangoDeFechas = Condicion.Crea( "(Alta:('2019-06-01..2020-12-31',condicion))" );

        Assert.Equal( new[] { "Ana", "Carlos" }, Nombres( Persona.Lista().Where( v_rangoDeFechas.DamePredicado<Persona>() ) ) );
        Assert.Equal( new[] { "alberto", "Bea" }, Nombres( Persona.Lista().Where( Condicion.Crea( "(Saldo:('>6',condicion))" ).DamePredicado<Persona>() ) ) );

        using var v_contexto = Contexto.Crea();
        var v_consulta = v_rangoDeFechas.Filtrar( v_contexto.Personas, UsoDeExpresion.EvaluacionEF ).OrderBy( p_persona => p_persona.Id );
        Assert.Equal( new[] { "Ana", "Carlos" }, Nombres( v_consulta ) );
    }

    /// <summary>
    /// The first term matches only alberto, since Ana's age of 25 fails &gt;30. The second term
    /// adds Bea. Equal expression text shows that parsing builds the same tree as the constructor.
    /// </summary>
    [Fact]
    public void CondicionConstruidaEnCodigo_FiltraComoLaLeida()
    {
        var v_construida = new Condicion( new[]
        {
            new Termino( new[] { ("Nombre", Criterio.Patron( "A%" )), ("Edad", Criterio.Condicion( ">30" )) } ),
            new Termino( new[] { ("Nombre", Criterio.Exacta( "Bea" )) } ),
        } );
        var v_leida = Condicion.Crea( "(Nombre:('A%',patron),Edad:('>30',condicion)),(Nombre:'Bea')" );

        Assert.Equal( new[] { "alberto", "Bea" }, Nombres( Persona.Lista().Where( v_construida.DamePredicado<Persona>() ) ) );
        Assert.Equal( v_leida.DameExpresion<Persona>().ToString(), v_construida.DameExpresion<Persona>().ToString() );
    }

    /// <summary>
    /// A condition is written as an array with one object per term, keyed by field, with BUSQUEDA,
    /// COINCIDENCIA and SEN_MAYUS. An ordering is written as an array of NOMBRE/TIPO pairs.
    /// </summary>
    [Fact]
    public void Conversores_EscribenCondicionYOrdenacionEnJson()
    {
        var v_opciones = new JsonSerializerOptions { Converters = { ConversorDeCondicion.Predeterminado, ConversorDeOrdenacion.Predeterminado } };

        Assert.Equal(
            "[{\"Nombre\":{\"BUSQUEDA\":\"A%\",\"COINCIDENCIA\":\"PATRON\",\"SEN_MAYUS\":false},\"Edad\":{\"BUSQUEDA\":\"30\",\"COINCIDENCIA\":\"EXACTA\",\"SEN_MAYUS\":true}},"
            + "{\"Edad\":{\"BUSQUEDA\":\"1..2\",\"COINCIDENCIA\":\"CONDICION\",\"SEN_MAYUS\":true}}]",
            JsonSerializer.Serialize( Condicion.Crea( "(Nombre:('A%',patron,no_sensible),Edad:'30'),(Edad:('1..2',condicion))" ), v_opciones ) );
        Assert.Equal(
            "[{\"NOMBRE\":\"Edad\",\"TIPO\":\"DESC\"},{\"NOMBRE\":\"Nombre\",\"TIPO\":\"ASC\"}]",
            JsonSerializer.Serialize( Ordenacion.Crea( "Edad:desc,Nombre:asc" ), v_opciones ) );
    }
}
