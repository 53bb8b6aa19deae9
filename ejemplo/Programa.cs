/*
 * Ejemplo de uso: filtra y ordena una pequeña lista de personas con la condición y la ordenación
 * que recibe como argumentos, e imprime cada persona que cumple la condición en su propia línea.
 */
#region Espacios de nombres utilizados
using System;
using System.Linq;
#endregion

namespace Dalrazo.Filtros.Ejemplo;

/// <summary>
/// Persona de la lista del ejemplo.
/// </summary>
/// <param name="Nombre">Nombre de la persona.</param>
/// <param name="Edad">Edad en años.</param>
/// <param name="Activo">Si la persona está activa.</param>
public record Persona(string Nombre, int Edad, bool Activo);

/// <summary>
/// Programa del ejemplo.
/// </summary>
public static class Programa
{
    /// <summary>
    /// Filtra y ordena la lista de personas.
    /// </summary>
    /// <param name="p_argumentos">La condición y la ordenación, en ese orden.</param>
    /// <returns>0 si la condición es válida, 1 si no.</returns>
    public static int Main(string[] p_argumentos)
    {
        var v_personas = new Persona[]
        {
            new("Ana", 25, true),
            new("alberto", 31, false),
            new("Bea", 20, true),
            new("Carlos", 40, true),
            new("Diana", 35, false),
        }.AsQueryable();

        try
        {
            var v_filtradas = Condicion.Crea(p_argumentos.ElementAtOrDefault(0)).Filtrar(v_personas);
            var v_ordenadas = Ordenacion.Crea(p_argumentos.ElementAtOrDefault(1)).Ordenar(v_filtradas);
            foreach (var v_persona in v_ordenadas)
                Console.WriteLine(v_persona);
            return 0;
        }
        catch (CondicionException v_error)
        {
            Console.Error.WriteLine(v_error.Message);
            return 1;
        }
    }
}
