using System.Text.Json.Serialization;
using Microsoft.PowerFx.Core.Types;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    /// <summary>
    /// Describes a JSON array: a table whose rows hold one item each, in a column named "Value".
    /// </summary>
    internal class JsonArrayTypeDefinition : JsonDataTypeDefinition
    {
        public JsonArrayTypeDefinition(ITypedDefinitionMetadata itemTypeMetadata, TypeFlag flags = TypeFlag.None)
            : base(null, flags)
        {
            ItemTypeMetadata = itemTypeMetadata;
        }

        [JsonInclude]
        [JsonPropertyName("items")]
        public ITypedDefinitionMetadata ItemTypeMetadata { get; }

        [JsonIgnore]
        public override DKind DKind => DKind.Table;

        public override IServiceRuntimeDataType GetRuntimeType()
        {
            return RuntimeTableType.CreateTableOfValues(ItemTypeMetadata.TypeDefinition);
        }
    }
}
