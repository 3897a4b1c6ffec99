/*
 * Describes columns whose value is a file or a large image. The shared base stores the kind, the
 * item type metadata and where the content lives: connector, data source, table, primary key
 * columns and size limit. Each sealed type adds the name of its file-name or full-image column.
 * The runtime type is built from the item's object properties and tagged with the kind.
 */
using System.Text.Json.Serialization;
using Microsoft.PowerFx.Core.App;
using Microsoft.PowerFx.Core.Types;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    /// <summary>
    /// Base of the file and large-image column types: a record of the item's properties that is
    /// typed as a file or a large image, with where its content is kept.
    /// </summary>
    internal abstract class ComplexColumnTypeDefinitionBase : JsonDataTypeDefinition
    {
        /// <summary>
        /// Only dataFormat and flags go to the base; a file passes DataFormat.File and a large
        /// image passes null.
        /// </summary>
        protected ComplexColumnTypeDefinitionBase(DKind kind, DataFormat? dataFormat, ITypedDefinitionMetadata itemTypeMetadata, TypeFlag flags, string connector, string dataSourceName, string tableName, string[] primaryKeyColumns, int maxSizeInKB)
            : base(dataFormat, flags)
        {
            DKind = kind;
            ItemTypeMetadata = itemTypeMetadata;
            Connector = connector;
            DataSourceName = dataSourceName;
            TableName = tableName;
            PrimaryKeyColumns = primaryKeyColumns;
            MaxSizeInKB = maxSizeInKB;
        }

        /// <summary>
        /// The kind is fixed by each subclass's constructor and is not written to JSON.
        /// </summary>
        [JsonIgnore]
        public override DKind DKind { get; }

        [JsonPropertyName("items")]
        public ITypedDefinitionMetadata ItemTypeMetadata { get; }

        [JsonPropertyName("connector")]
        public string Connector { get; }

        [JsonPropertyName("dataSourceName")]
        public string DataSourceName { get; }

        [JsonPropertyName("tableName")]
        public string TableName { get; }

        [JsonPropertyName("primaryKeyColumns")]
        public string[] PrimaryKeyColumns { get; }

        [JsonPropertyName("maxSizeInKB")]
        public int MaxSizeInKB { get; }

        /// <summary>
        /// The item type must be a JsonObjectTypeDefinition, or the cast throws
        /// InvalidCastException. Its properties, paired with their type definitions, become the
        /// columns of a complex type of this kind.
        /// </summary>
        public override IServiceRuntimeDataType GetRuntimeType()
        {
            return RuntimeComplexType.CreateFromColumns(((JsonObjectTypeDefinition)ItemTypeMetadata.TypeDefinition).GetPropertyTypes(), DKind);
        }
    }

    internal sealed class FileTypeDefinition : ComplexColumnTypeDefinitionBase
    {
        public FileTypeDefinition(ITypedDefinitionMetadata itemTypeMetadata, TypeFlag flags, string connector, string dataSourceName, string tableName, string[] primaryKeyColumns, string fileNameColumn, int maxSizeInKB)
            : base(DKind.File, DataFormat.File, itemTypeMetadata, flags, connector, dataSourceName, tableName, primaryKeyColumns, maxSizeInKB)
        {
            FileNameColumn = fileNameColumn;
        }

        [JsonPropertyName("fileNameColumn")]
        public string FileNameColumn { get; }
    }

    internal sealed class LargeImageTypeDefinition : ComplexColumnTypeDefinitionBase
    {
        public LargeImageTypeDefinition(ITypedDefinitionMetadata itemTypeMetadata, TypeFlag flags, string connector, string dataSourceName, string tableName, string[] primaryKeyColumns, string fullImageColumn, int maxSizeInKB)
            : base(DKind.LargeImage, null, itemTypeMetadata, flags, connector, dataSourceName, tableName, primaryKeyColumns, maxSizeInKB)
        {
            FullImageColumn = fullImageColumn;
        }

        [JsonPropertyName("fullImageColumn")]
        public string FullImageColumn { get; }
    }
}
