using System;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace Dalrazo.Filtros.Tests;

/// <summary>
/// Persona de las pruebas, en memoria y en la base de datos.
/// </summary>
public class Persona
{
    public int Id { get; set; }
    public string Nombre { get; set; }
    public int Edad { get; set; }
    public bool Activo { get; set; }
    public int? Nota { get; set; }
    public DateTime Alta { get; set; }
    public decimal Saldo { get; set; }

    /// <summary>
    /// Las personas de cada prueba, en el orden de su identificador.
    /// </summary>
    public static Persona[] Lista() => new Persona[]
    {
        new() { Id = 1, Nombre = "Ana",     Edad = 25, Activo = true,  Nota = 5,    Alta = new(2020, 3, 1),   Saldo = 5.5m },
        new() { Id = 2, Nombre = "alberto", Edad = 31, Activo = false, Nota = null, Alta = new(2018, 5, 10),  Saldo = 12m },
        new() { Id = 3, Nombre = "Bea",     Edad = 20, Activo = true,  Nota = 9,    Alta = new(2021, 7, 15),  Saldo = 7.25m },
        new() { Id = 4, Nombre = "Carlos",  Edad = 40, Activo = true,  Nota = 7,    Alta = new(2019, 11, 30), Saldo = 3m },
    };
}

/// <summary>
/// Contexto de Entity Framework sobre una base SQLite en memoria que contiene <see cref="Persona.Lista"/>.
/// </summary>
public class Contexto : DbContext
{
    private readonly SqliteConnection conexion;

    public DbSet<Persona> Personas => Set<Persona>();

    private Contexto( SqliteConnection p_conexion ) : base( new DbContextOptionsBuilder<Contexto>().UseSqlite( p_conexion ).Options )
    {
        conexion = p_conexion;
    }

    public static Contexto Crea()
    {
        var v_conexion = new SqliteConnection( "Data Source=:memory:" );
        v_conexion.Open();
        var v_contexto = new Contexto( v_conexion );
        v_contexto.Database.EnsureCreated();
        v_contexto.Personas.AddRange( Persona.Lista() );
        v_contexto.SaveChanges();
        return v_contexto;
    }

    public override void Dispose()
    {
        base.Dispose();
        conexion.Dispose();
    }
}
