using Microsoft.PowerFx.Core.App;
using Microsoft.PowerFx.Core.Types;
using System;
using System.Linq;
using System.Text.Json.Serialization;
using System.Collections.Generic;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    /// <summary>
    /// Type definition for Cds entities.
    /// These are of the form '![id:s, text:s, number:n]' where the underlying column datatype is defined seperately.
    /// </summary>
    internal sealed class CdsEntityTypeDefinition : JsonDataTypeDefinition
    {
        [JsonInclude]
        [JsonPropertyName("deftype")]
        public readonly string _defType = "CdsEntity";

        // Table Logical Name eg. msdyn_account.
        [JsonInclude]
        [JsonPropertyName("tableName")]
        public readonly string _tableLogicalName;

        /// <summary>
        /// Serialized as "entitySetName" next to the table logical name; both are stored exactly as
        /// given.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("entitySetName")]
        public readonly string _entitySetName;
        
        // Column name to metadata map consisting of column names and column metadata
        [JsonInclude]
        [JsonPropertyName("properties")]
        public readonly IDictionary<string, JsonObjectPropertyDefinition> _properties;

        [JsonInclude]
        [JsonPropertyName("primaryKeyColumns")]
        public readonly List<string> _primaryKeyColumns;

        /// <summary>
        /// Omitted from the JSON when null, so tables without a primary name column produce no
        /// "primaryNameColumn" key.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("primaryNameColumn")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public readonly string _primaryNameColumn;

        /// <summary>
        /// The collections are kept by reference, so later changes by the caller show up here and
        /// in a runtime type not yet built.
        /// </summary>
        public CdsEntityTypeDefinition(
            string tableLogicalName,
            string entitySetName,
            IDictionary<string, JsonObjectPropertyDefinition> properties,
            List<string> primaryKeyColumns,
            string primaryNameColumn,
            TypeFlag flags = TypeFlag.None)
            : base(default, flags)
        {
            _tableLogicalName = tableLogicalName;
            _entitySetName = entitySetName;
            _properties = properties;
            _primaryKeyColumns = primaryKeyColumns;
            _primaryNameColumn = primaryNameColumn;
        }

        [JsonIgnore]
        public override DKind DKind => DKind.CdsEntity;

        // This is only called once per data source, per version of data source.
        // Not using IKeyedSingleton for performance reasons.
        private RuntimeRecordType _runtimeType = null;

        public bool IsPropertyDefined(string name)
        {
            // Matches using the comparer of the dictionary that was passed in, so case sensitivity
            // depends on the caller.
            return _properties.ContainsKey(name);
        }

        public override IServiceRuntimeDataType GetRuntimeType()
        {
            // Not checking for thread safety since this is called while creating a version of data source
            // which is already done in a thread safe manner.
            if (_runtimeType == null)
            {
                // With extended metadata supported, hidden columns are left out of the runtime
                // record; otherwise every column is included, hidden or not.
                var columnTypes = this._properties.Where(kvp => !this.SupportsExtendedMetadata || !kvp.Value.IsHidden).ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Type.TypeDefinition);
                // The result is cached, so column changes after the first call do not reach the
                // runtime type.
                _runtimeType = RuntimeRecordType.CreateFromColumns(columnTypes);
            }
            return _runtimeType;
        }
    }
}
