/*
 * Carries an object type's display hints (title, subtitle and thumbnail property names, three
 * property ordering lists and control layout templates) and turns them into JSON through a custom
 * converter that writes only the populated members. FromCdsDisplayFormat builds an instance from a
 * CdsDisplayFormat and carries over only its three ordering arrays. The converter is write-only,
 * so instances come from the constructor or FromCdsDisplayFormat, and deserializing this type
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AppMagic.Authoring.CdsService;
using Microsoft.PowerFx.Dataverse.Parser.Document;
using Microsoft.PowerFx.Dataverse.Parser.InternalUtility;

namespace Microsoft.AppMagic.Authoring.Importers.DataDescription
{
    /// <summary>
    /// Every System.Text.Json serialization of this type goes through ObjectDisplayFormatConverter,
    /// so member attributes such as JsonIgnore on Templates do not shape the output; the converter
    /// itself never writes Templates.
    /// </summary>
    [JsonConverter(typeof(ObjectDisplayFormatConverter))]
    internal sealed class ObjectDisplayFormat
    {
        public string TitleProperty { get; }

        public string SubtitleProperty { get; }

        public string ThumbnailProperty { get; }

        public string[] PropertiesDisplayOrder { get; }

        public string[] PropertiesCompactDisplayOrder { get; }

        public string[] PropertiesTabularDisplayOrder { get; }

        [JsonIgnore]
        public IDictionary<string, IEnumerable<IExternalControlLayoutOption>> Templates { get; }

        /// <summary>
        /// Keeps the given arrays and dictionary by reference; any of them may be null, and the
        /// last three are null when omitted.
        /// </summary>
        internal ObjectDisplayFormat(
            string titleProperty,
            string subtitleProperty,
            string thumbnailProperty,
            string[] propertiesDisplayOrder,
            string[] propertiesCompactDisplayOrder = default(string[]),
            string[] propertiesTabularDisplayOrder = default(string[]),
            IDictionary<string, IEnumerable<IExternalControlLayoutOption>> templates = default(IDictionary<string, IEnumerable<IExternalControlLayoutOption>>))
        {
            TitleProperty = titleProperty;
            SubtitleProperty = subtitleProperty;
            ThumbnailProperty = thumbnailProperty;
            PropertiesDisplayOrder = propertiesDisplayOrder;
            PropertiesCompactDisplayOrder = propertiesCompactDisplayOrder;
            PropertiesTabularDisplayOrder = propertiesTabularDisplayOrder;
            Templates = templates;
        }

        /// <summary>
        /// A null input gives null, not an empty format. The title, subtitle, thumbnail and
        /// templates stay null, so only non-empty ordering arrays reach the JSON; for example
        /// PropertiesDisplayOrder ["a","b"] alone becomes {"propertiesDisplayOrder":["a","b"]}.
        /// </summary>
        public static ObjectDisplayFormat FromCdsDisplayFormat(CdsDisplayFormat displayFormat)
        {
            if (displayFormat == null)
            {
                return null;
            }

            return new ObjectDisplayFormat(
                titleProperty: default,
                subtitleProperty: default,
                thumbnailProperty: default,
                propertiesDisplayOrder: displayFormat.PropertiesDisplayOrder,
                propertiesCompactDisplayOrder: displayFormat.PropertiesCompactDisplayOrder,
                propertiesTabularDisplayOrder: displayFormat.PropertiesTabularDisplayOrder,
                templates: default);
        }
    }

    internal class ObjectDisplayFormatConverter : JsonConverter<ObjectDisplayFormat>
    {
        /// <summary>
        /// Reading is not supported, so any attempt to deserialize this type throws
        /// NotSupportedException.
        /// </summary>
        public override ObjectDisplayFormat Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This writes out DisplayFormat in the form:
        ///       x-ms-displayFormat: {
        ///           titleProperty: "Full Name",
        ///           subtitleProperty: "Job Title",
        ///           thumbnailProperty: "Profile Picture",
        ///           propertiesDisplayOrder: [
        ///               "firstName",
        ///               "lastName"
        ///           ]
        ///       }
        /// </summary>
        public override void Write(Utf8JsonWriter writer, ObjectDisplayFormat value, JsonSerializerOptions options)
        {
            // The key names written below match the DisplayFormat constants in MetadataConstants;
            // an instance with nothing populated is written as {}.
            writer.WriteStartObject();

            if (value.TitleProperty != null)
            {
                writer.WriteString("titleProperty", value.TitleProperty);
            }

            if (value.SubtitleProperty != null)
            {
                writer.WriteString("subtitleProperty", value.SubtitleProperty);
            }

            if (value.ThumbnailProperty != null)
            {
                writer.WriteString("thumbnailProperty", value.ThumbnailProperty);
            }

            // Null and empty arrays are both skipped, so they produce the same JSON.
            if (value.PropertiesDisplayOrder != null && value.PropertiesDisplayOrder.Length > 0)
            {
                writer.WritePropertyName("propertiesDisplayOrder");
                // Uses the caller's options, so their encoder settings apply to the array
                // elements.
                JsonSerializer.Serialize(writer, value.PropertiesDisplayOrder, options);
            }

            if (value.PropertiesCompactDisplayOrder != null && value.PropertiesCompactDisplayOrder.Length > 0)
            {
                writer.WritePropertyName("propertiesCompactDisplayOrder");
                JsonSerializer.Serialize(writer, value.PropertiesCompactDisplayOrder, options);
            }

            if (value.PropertiesTabularDisplayOrder != null && value.PropertiesTabularDisplayOrder.Length > 0)
            {
                writer.WritePropertyName("propertiesTabularDisplayOrder");
                JsonSerializer.Serialize(writer, value.PropertiesTabularDisplayOrder, options);
            }

            writer.WriteEndObject();
        }
    }
}
