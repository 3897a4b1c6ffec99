/*
 * Describes a lookup navigation from one table to one or more target tables. The number of targets
 * decides everything: the constructor builds either a plain expand type or a polymorphic type, and
 * DKind, the serialized target fields and GetRuntimeType follow the same split. Targets must
 * therefore hold at least one entry.
 */
using Microsoft.PowerFx.Core.App;
using Microsoft.PowerFx.Core.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using Microsoft.PowerFx.Dataverse.Parser.Importers.ServiceConfig.JsonConverters;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    /// <summary>
    /// Json definition of basic data source navigations and expanded tables
    /// </summary>
    internal class CdsNavigationTypeDefinition : JsonDataTypeDefinition
    {
        [JsonInclude]
        [JsonPropertyName("deftype")]
        public readonly string _defType = "CdsNavigation";

        /// <summary>
        /// Don't use this, this exists only for import.
        /// public because JsonIgnore doesn't work if this is internal.
        /// </summary>
        [JsonIgnore]
        public DType DType { get; }

        /// <summary>
        /// One target gives ExpandTable; more give PolymorphicExpandTable. For example, targets
        /// ["account", "contact"] count as polymorphic.
        /// </summary>
        [JsonIgnore]
        public override DKind DKind => TargetTableNames.Length == 1 ? DKind.ExpandTable : DKind.PolymorphicExpandTable;

        [JsonPropertyName("isArray")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public bool IsArray { get; }

        [JsonIgnore]
        public string PropertyName { get; }

        /// <summary>
        /// Field names are written only for polymorphic navigations. With a single target this
        /// returns null, and WhenWritingNull leaves it out.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("targetFields")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public List<string> WritableTargetFieldNames => TargetTableNames.Length > 1 ? TargetFieldNames : null;

        [JsonIgnore]
        public List<string> TargetFieldNames { get; }

        [JsonInclude]
        [JsonPropertyName("targets")]
        public string[] TargetTableNames { get; }

        /// <summary>
        /// The constraints text is written through LiteralJsonStringConverter and omitted when
        /// null.
        /// </summary>
        [JsonPropertyName("referentialConstraints")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(LiteralJsonStringConverter))]
        public string References { get; }

        [JsonIgnore]
        public string ReferencingTableName { get; }

        [JsonIgnore]
        public string SchemaName { get; }

        /// <summary>
        /// For a string, WhenWritingDefault omits the property when it is null.
        /// </summary>
        [JsonPropertyName("referencingFieldName")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string ReferencingFieldName { get; }

        /// <summary>
        /// targets must hold at least one entry; with more than one, fieldNames must
        /// be non-null and align index by index with the tables.
        /// </summary>
        public CdsNavigationTypeDefinition(
            string propertyName,
            string[] targets,
            List<string> fieldNames,
            bool array,
            TypeFlag flags,
            string constraints,
            string referencingFieldName,
            string referencingTableName,
            string schemaName)
            : base(default, flags)
        {
            this.PropertyName = propertyName;
            this.IsArray = array;
            this.TargetTableNames = targets;
            this.TargetFieldNames = fieldNames;
            this.References = constraints;
            this.ReferencingFieldName = referencingFieldName;
            this.ReferencingTableName = referencingTableName;
            this.SchemaName = schemaName;

            // Single tables are not polymorphic
            if (this.TargetTableNames.Length > 1)
            {
                // PolymorphicInfo pairs tables and field names by index, creating one expand per
                // table. A null fieldNames list makes ToArray throw here.
                this.DType = DType.CreatePolymorphicType(new PolymorphicInfo(this.TargetTableNames, this.TargetFieldNames.ToArray(), propertyName, array));
            }
            else
            {
                // The single-target case reads targets[0], so an empty targets array throws here.
                this.DType = DType.CreateExpandType(new ExpandInfo(targets[0], propertyName, array));
            }
        }

        /// <summary>
        /// The runtime type follows the same one-target versus many-target split as the
        /// constructor, wrapping the DType built there.
        /// </summary>
        public override IServiceRuntimeDataType GetRuntimeType()
        {
            if (this.TargetTableNames.Length > 1)
            {
                return new RuntimePolymorphicLookupType(this.PropertyName, this.DType);
            }

            return new RuntimeNavigationDataEntityType(this.PropertyName, this.DType);
        }
    }
}
