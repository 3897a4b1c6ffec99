/*
 * Describes an array column whose items are option set values. It is serialized with deftype
 * "CdsArrayOptionSet" and the option set type string, alongside the item metadata kept by the base
 * array definition.
 */
using System.Text.Json.Serialization;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    internal class CdsArrayOptionSetTypeDefinition : JsonArrayTypeDefinition
    {
        [JsonInclude]
        [JsonPropertyName("deftype")]
        public readonly string _defType = "CdsArrayOptionSet";

        public CdsArrayOptionSetTypeDefinition(ITypedDefinitionMetadata itemTypeMetadata, string optionSetType, TypeFlag flags = TypeFlag.None)
            : base(itemTypeMetadata, flags)
        {
            this.OptionSetType = optionSetType;
        }

        [JsonInclude]
        [JsonPropertyName("optionSetType")]
        public string OptionSetType { get; }
    }
}
