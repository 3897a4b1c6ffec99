using System.Text.Json.Serialization;
using Microsoft.AppMagic.Common;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    /// <summary>
    /// Describes a date and time written as a string. A value with no time zone has the
    /// DateTimeNoTimeZone data type.
    /// </summary>
    internal sealed class JsonDateTimeStringTypeDefinition : JsonPrimitiveTypeDefinition
    {
        public JsonDateTimeStringTypeDefinition(DateTimeFormat format, DateTimeBehavior behavior, TypeFlag flags = TypeFlag.None)
            : base(JsonPrimitiveType.String, XsdXNames.DateTimeDatatype, behavior == DateTimeBehavior.NoTimeZone ? WadlDType.DateTimeNoTimeZone : WadlDType.DateTime, null, null, flags, null)
        {
            Format = format;
            Behavior = behavior;
        }

        [JsonIgnore]
        public DateTimeFormat Format { get; }

        [JsonIgnore]
        public DateTimeBehavior Behavior { get; }
    }

    /// <summary>
    /// Describes a date with no time, written as a string.
    /// </summary>
    internal sealed class JsonDateStringTypeDefinition : JsonPrimitiveTypeDefinition
    {
        public JsonDateStringTypeDefinition(TypeFlag flags = TypeFlag.None)
            : base(JsonPrimitiveType.String, XsdXNames.DateDatatype, WadlDType.Date, null, null, flags, null)
        {
        }
    }

    /// <summary>
    /// Describes a unique identifier written as a string.
    /// </summary>
    internal sealed class JsonGuidTypeDefinition : JsonPrimitiveTypeDefinition
    {
        public JsonGuidTypeDefinition(TypeFlag flags = TypeFlag.None)
            : base(JsonPrimitiveType.String, null, WadlDType.Guid, null, null, flags, null)
        {
        }
    }
}
