/*
 * Serializes an Ordenacion to JSON as an array with one object per criterion, in criterion order,
 * each holding NOMBRE and TIPO as "ASC" or "DESC". Reading is not supported, and the shared static
 * instance can be reused.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Dalrazo.Filtros
{
    public class ConversorDeOrdenacion : JsonConverter<Ordenacion>
    {
        public static readonly ConversorDeOrdenacion Predeterminado = new ConversorDeOrdenacion();

        /// <summary>
        /// Deserialization always throws NotSupportedException, so this converter only works for
        /// writing.
        /// </summary>
        public override Ordenacion Read(ref Utf8JsonReader p_lector, Type p_tipoOrigen, JsonSerializerOptions p_opciones) => throw new NotSupportedException();

        public override void Write(Utf8JsonWriter p_escritor, Ordenacion p_orden, JsonSerializerOptions p_opciones)
        {
            p_escritor.WriteStartArray();
            for (int i = 0; i < p_orden.Criterios.Length; i++)
            {
                var v_criterio = p_orden.Criterios[i];
                p_escritor.WriteStartObject();
                p_escritor.WritePropertyName("NOMBRE");
                p_escritor.WriteStringValue(v_criterio.Nombre);
                p_escritor.WritePropertyName("TIPO");
                // For example, the criterion ("Fecha", Desc) is written as
                // {"NOMBRE":"Fecha","TIPO":"DESC"}. Any other enum value throws after the object
                // has been opened.
                var v_sentido = (v_criterio.Tipo switch
                {
                    TipoOrdenacion.Asc => "ASC",
                    TipoOrdenacion.Desc => "DESC",
                    _ => throw new NotSupportedException(),
                });
                p_escritor.WriteStringValue(v_sentido);
                p_escritor.WriteEndObject();
            }
            p_escritor.WriteEndArray();
        }
    }
}
