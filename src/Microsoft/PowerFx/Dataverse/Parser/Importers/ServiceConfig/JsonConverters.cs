using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AppMagic.Authoring.Importers.ServiceConfig;

namespace Microsoft.PowerFx.Dataverse.Parser.Importers.ServiceConfig.JsonConverters
{
    /// <summary>
    /// Writes a value of an abstract type as the concrete type it has, with that type's members.
    /// Reading is not supported.
    /// </summary>
    internal class AbstractTypeConverter<T> : JsonConverter<T>
    {
        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            throw new NotSupportedException();
        }

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            JsonSerializer.Serialize(writer, value, value.GetType(), options);
        }
    }

    internal sealed class IJsonDataTypeDefinitionConverter : AbstractTypeConverter<IJsonDataTypeDefinition>
    {
    }

    /// <summary>
    /// Writes a WADL data type by its name.
    /// </summary>
    internal sealed class WadlTypeJsonConverter : JsonConverter<WadlDType>
    {
        public override WadlDType Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            throw new NotSupportedException();
        }

        public override void Write(Utf8JsonWriter writer, WadlDType value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString());
        }
    }

    /// <summary>
    /// Writes a string that already holds JSON as that JSON, not as a quoted string.
    /// </summary>
    internal sealed class LiteralJsonStringConverter : JsonConverter<string>
    {
        public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            throw new NotSupportedException();
        }

        public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
        {
            writer.WriteRawValue(value);
        }
    }

    /// <summary>
    /// Writes the child capabilities of a complex column under "properties".
    /// </summary>
    internal sealed class ComplexColumnCapabiltiesConverter : JsonConverter<ComplexColumnCapabilties>
    {
        public override ComplexColumnCapabilties Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            throw new NotSupportedException();
        }

        public override void Write(Utf8JsonWriter writer, ComplexColumnCapabilties value, JsonSerializerOptions options)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("properties");
            JsonSerializer.Serialize(writer, value._childColumnsCapabilities, options);
            writer.WriteEndObject();
        }
    }
}
