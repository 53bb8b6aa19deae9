/*
 * Serializes a condition to JSON in one direction only, since Read always throws
 * NotSupportedException. Write emits an array with one object per term, and each factor is keyed
 * by its property name and holds BUSQUEDA, COINCIDENCIA and SEN_MAYUS.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Dalrazo.Filtros
{
    public class ConversorDeCondicion : JsonConverter<Condicion>
    {
        /// <summary>
        /// Shared instance: the converter has no fields, so one instance can serve every set of
        /// serializer options.
        /// </summary>
        public static readonly ConversorDeCondicion Predeterminado = new();

        public override Condicion Read( ref Utf8JsonReader p_lector, Type p_tipoOrigen, JsonSerializerOptions p_opciones ) => throw new NotSupportedException();

        public override void Write( Utf8JsonWriter p_escritor, Condicion p_condicion, JsonSerializerOptions p_opciones )
        {
            p_escritor.WriteStartArray();
            foreach (var v_termino in p_condicion.Terminos)
            {
                p_escritor.WriteStartObject();
                foreach (var (v_propiedad, v_criterio) in v_termino.Factores)
                {
                    // Factors within one term that share a property name produce duplicate JSON
                    // keys, because each factor is written as it comes.
                    p_escritor.WritePropertyName( v_propiedad );
                    p_escritor.WriteStartObject();

                    p_escritor.WritePropertyName( "BUSQUEDA" );
                    p_escritor.WriteStringValue( v_criterio.Busqueda );

                    p_escritor.WritePropertyName( "COINCIDENCIA" );
                    // Coincidence types map to fixed uppercase codes, so Exacta writes "EXACTA".
                    // Any value without a mapping aborts the write with NotSupportedException.
                    var v_codigo = v_criterio.Coincidencia switch
                    {
                        TipoCoincidencia.Patron    => "PATRON",
                        TipoCoincidencia.Exacta    => "EXACTA",
                        TipoCoincidencia.Condicion => "CONDICION",
                        _ => throw new NotSupportedException()
                    };
                    p_escritor.WriteStringValue( v_codigo );

                    p_escritor.WritePropertyName( "SEN_MAYUS" );
                    p_escritor.WriteBooleanValue( v_criterio.SensibleMayusculas );
                    p_escritor.WriteEndObject();
                }
                p_escritor.WriteEndObject();
            }
            p_escritor.WriteEndArray();
        }
    }
}
