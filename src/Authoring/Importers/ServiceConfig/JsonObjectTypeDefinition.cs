/*
 * Describes an object type whose runtime form is a record with one column per property.
 * GetPropertyTypes unwraps each property's type metadata to its definition. GetRuntimeType builds
 * a record type from those pairs on its first call and returns that same instance afterward. Each
 * property definition keeps its order, type, hidden flag and display name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using Microsoft.PowerFx.Core.Types;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    /// <summary>
    /// Describes a JSON object: a record with one column per property.
    /// </summary>
    internal class JsonObjectTypeDefinition : JsonDataTypeDefinition
    {
        // Built once, so a property whose type is this object refers back to the same record type.
        private RuntimeRecordType _runtimeType;

        /// <summary>
        /// The dictionary is kept by reference, and the runtime type is cached on first use, so
        /// properties added to the dictionary later do not appear in that type.
        /// </summary>
        public JsonObjectTypeDefinition(
            IDictionary<string, JsonObjectPropertyDefinition> properties,
            string title,
            string description,
            string[] requiredProperties,
            string defaultValue,
            TypeFlag flags,
            bool supportsExtendedMetadata,
            bool additionalProperties)
            : base(null, flags, supportsExtendedMetadata)
        {
            Properties = properties;
            Title = title;
            Description = description;
            RequiredProperties = requiredProperties;
            DefaultValue = defaultValue;
            AdditionalProperties = additionalProperties;
        }

        [JsonInclude]
        [JsonPropertyName("properties")]
        public IDictionary<string, JsonObjectPropertyDefinition> Properties { get; }

        [JsonPropertyName("title")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Title { get; }

        [JsonPropertyName("description")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Description { get; }

        [JsonPropertyName("required")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string[] RequiredProperties { get; }

        [JsonPropertyName("default")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string DefaultValue { get; }

        /// <summary>
        /// Has no ignore condition, so it is written even when false.
        /// </summary>
        [JsonPropertyName("additionalProperties")]
        public bool AdditionalProperties { get; }

        [JsonIgnore]
        public override DKind DKind => DKind.Record;

        /// <summary>
        /// Each property's name with its type definition, in the order the properties were given.
        /// </summary>
        internal IEnumerable<KeyValuePair<string, IJsonDataTypeDefinition>> GetPropertyTypes()
        {
            // Reads each property's Type.TypeDefinition when the sequence is enumerated, so a
            // property with a null Type throws NullReferenceException then.
            return Properties.Select(kvp => new KeyValuePair<string, IJsonDataTypeDefinition>(kvp.Key, kvp.Value.Type.TypeDefinition));
        }

        public override IServiceRuntimeDataType GetRuntimeType()
        {
            // Built only on the first call; later calls return the same record type instance.
            if (_runtimeType == null)
            {
                _runtimeType = RuntimeRecordType.CreateFromColumns(GetPropertyTypes());
            }

            return _runtimeType;
        }
    }

    /// <summary>
    /// One property of an object definition.
    /// </summary>
    internal sealed class JsonObjectPropertyDefinition
    {
        public JsonObjectPropertyDefinition(int order, ITypedDefinitionMetadata type, bool? isHidden = null, string displayName = null)
        {
            Order = order;
            Type = type;
            // A null or false argument both give false; only true marks the property hidden.
            IsHidden = isHidden == true;
            DisplayName = displayName;
        }

        [JsonPropertyName("order")]
        public int Order { get; }

        [JsonPropertyName("type")]
        public ITypedDefinitionMetadata Type { get; }

        /// <summary>
        /// False is the default, so isHidden is written only for a hidden property.
        /// </summary>
        [JsonPropertyName("isHidden")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public bool IsHidden { get; }

        [JsonPropertyName("displayName")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string DisplayName { get; }
    }
}
