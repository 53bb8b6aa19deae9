/*
 * Checks that ordering text is parsed into fields with directions, and that the result sorts
 * people the same way in memory, through a returned function, and in Entity Framework, through
 * Ordenar. Also checks value equality, the empty case and rejected text.
 */
using System;
using System.Linq;
using Xunit;

namespace Dalrazo.Filtros.Tests;

/// <summary>
/// Pruebas de la lectura de ordenaciones y de su aplicación en memoria y en Entity Framework.
/// </summary>
public class PruebasOrdenacion
{
    /// <summary>
    /// The lowercase field name "activo" still sorts by Activo. Sorting true first and then by age
    /// gives Bea 20, Ana 25, Carlos 40, and then the inactive alberto. Equality depends on the
    /// order of the fields.
    /// </summary>
    [Fact]
    public void Ordenacion_OrdenaEnMemoriaYEnEF()
    {
        var v_ordenacion = Ordenacion.Crea( "activo:desc,Edad:asc" );
        var v_esperados = new[] { "Bea", "Ana", "Carlos", "alberto" };

        Assert.Equal( v_esperados, v_ordenacion.DameFuncion<Persona>()( Persona.Lista() ).Select( p_persona => p_persona.Nombre ) );
        using var v_contexto = Contexto.Crea();
        Assert.Equal( v_esperados, v_ordenacion.Ordenar( v_contexto.Personas ).Select( p_persona => p_persona.Nombre ).ToArray() );
        Assert.Equal( Ordenacion.Crea( "activo:desc,Edad:asc" ), v_ordenacion );
        Assert.NotEqual( Ordenacion.Crea( "Edad:asc,activo:desc" ), v_ordenacion );
    }

    /// <summary>
    /// An empty ordering returns the very same query instance, with no sort added.
    /// </summary>
    [Fact]
    public void Ordenacion_Vacia_DejaLosElementos()
    {
        var v_elementos = Persona.Lista().AsQueryable();

        Assert.Same( v_elementos, Ordenacion.Crea( "" ).Ordenar( v_elementos ) );
    }

    /// <summary>
    /// Rejected: an unknown direction, a field with no direction, and an unclosed quote.
    /// </summary>
    [Theory]
    [InlineData( "Edad:arriba" )]
    [InlineData( "Edad" )]
    [InlineData( "'Edad:asc" )]
    public void Ordenacion_MalFormada_Lanza( string p_ordenacion )
    {
        Assert.ThrowsAny<Exception>( () => Ordenacion.Crea( p_ordenacion ) );
    }
}
