/*
 * Describes a Dataverse attachment column as file-format data. It is serialized with its item
 * metadata and the annotation navigation property name. At runtime it becomes an attachment table
 * built from the item's object definition.
 */
using Microsoft.PowerFx.Core.App;
using Microsoft.PowerFx.Core.Types;
using System.Text.Json.Serialization;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    internal class CdsAttachmentTypeDefinition : JsonDataTypeDefinition
    {
        [JsonInclude]
        [JsonPropertyName("deftype")]
        public readonly string _defType = "CdsAttachment";

        public CdsAttachmentTypeDefinition(ITypedDefinitionMetadata itemTypeMetadata, string annotationNavigationPropertyName)
            : base(DataFormat.File)
        {
            ItemTypeMetadata = itemTypeMetadata;
            AnnotationNavigationPropertyName = annotationNavigationPropertyName;
        }

        [JsonIgnore]
        public override DKind DKind => DKind.File;

        [JsonInclude]
        [JsonPropertyName("items")]
        public ITypedDefinitionMetadata ItemTypeMetadata { get; }

        [JsonInclude]
        [JsonPropertyName("annotationNavigationPropertyName")]
        public string AnnotationNavigationPropertyName { get; }

        public override IServiceRuntimeDataType GetRuntimeType()
        {
            // The item definition is cast with "as", so an item that is not a
            // JsonObjectTypeDefinition reaches createAttachmentTableOfValues as null.
            return RuntimeAttachmentTableType.createAttachmentTableOfValues(ItemTypeMetadata.TypeDefinition as JsonObjectTypeDefinition);
        }
    }
}
