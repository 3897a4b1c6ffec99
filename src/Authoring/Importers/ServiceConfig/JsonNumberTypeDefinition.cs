/*
 * Describes number and decimal primitives with optional bounds. The number type takes its WADL
 * data type from the caller, so one class serves for Number or Currency, while the decimal type
 * always uses Decimal. Both pass no allowed values to the base and leave unset bounds out of the
 * JSON.
 */
using System.Text.Json.Serialization;
using System.Xml.Linq;
using Microsoft.PowerFx.Core.App;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    /// <summary>
    /// Describes a JSON number (or currency) with optional bounds.
    /// </summary>
    internal sealed class JsonNumberTypeDefinition : JsonPrimitiveTypeDefinition
    {
        /// <summary>
        /// The XName goes to the base as the XSD data type, and the WADL type passed here decides
        /// the kind the base reports.
        /// </summary>
        public JsonNumberTypeDefinition(
            XName format,
            WadlDType wadlDType,
            DataFormat? dataFormat = null,
            double? minimum = null,
            double? maximum = null,
            string defaultValue = null,
            TypeFlag flags = TypeFlag.None)
            : base(JsonPrimitiveType.Number, format, wadlDType, dataFormat, defaultValue, flags, null)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        [JsonPropertyName("minimum")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public double? Minimum { get; }

        [JsonPropertyName("maximum")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public double? Maximum { get; }
    }

    /// <summary>
    /// Describes a JSON decimal with optional bounds.
    /// </summary>
    internal sealed class JsonDecimalTypeDefinition : JsonPrimitiveTypeDefinition
    {
        /// <summary>
        /// The bounds are decimal rather than double, so they keep the exact values of the decimal
        /// type.
        /// </summary>
        public JsonDecimalTypeDefinition(
            XName format,
            DataFormat? dataFormat = null,
            decimal? minimum = null,
            decimal? maximum = null,
            string defaultValue = null,
            TypeFlag flags = TypeFlag.None)
            : base(JsonPrimitiveType.Decimal, format, WadlDType.Decimal, dataFormat, defaultValue, flags, null)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        [JsonPropertyName("minimum")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public decimal? Minimum { get; }

        [JsonPropertyName("maximum")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public decimal? Maximum { get; }
    }
}
