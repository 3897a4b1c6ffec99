/*
 * Holds a parsed table and, while it is constructed, derives its row type from the columns. Each
 * column becomes a property keyed by its name, with its array index as order, its type wrapped in
 * a CdsObjectPropertyType, its hidden flag and its display name. The row type takes its names and
 * read-only state from the context and its key from the primary key column. GetRuntimeType wraps
 * the row's runtime type in a table type.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppMagic.Authoring.CdsService;
using Microsoft.AppMagic.Authoring.Importers.ServiceConfig;
using Microsoft.PowerFx.Dataverse.Parser.Importers.ServiceConfig;
using Microsoft.Xrm.Sdk.Metadata;

namespace Microsoft.AppMagic.Authoring.Importers.DataDescription
{
    /// <summary>
    /// A parsed table: its names, columns, capabilities and display format. Its row type is a
    /// CdsEntityTypeDefinition built from the columns, in their order.
    /// </summary>
    internal sealed class CdsTableDefinition
    {
        public CdsTableDefinition(
            string datasetName,
            CdsTableDefinitionContext context,
            CdsColumnDefinition[] columns,
            ServiceCapabilities serviceCapabilities,
            ObjectDisplayFormat displayFormat,
            bool isHidden,
            string primaryNameColumn,
            string primaryKeyColumn,
            SecurityPrivilegeDefinition privileges,
            string iconUrl,
            CommonDataSourceLicense[] licenses,
            bool hasDataProvider)
        {
            DatasetName = datasetName;
            Context = context;
            Columns = columns;
            ServiceCapabilities = serviceCapabilities;
            DisplayFormat = displayFormat;
            IsHidden = isHidden;
            PrimaryNameColumn = primaryNameColumn;
            PrimaryKeyColumn = primaryKeyColumn;
            Privileges = privileges;
            IconUrl = iconUrl;
            Licenses = licenses;
            HasDataProvider = hasDataProvider;

            // The Select index pairs each column with its position, so columns accountid, name and
            // revenue get orders 0, 1 and 2. ToDictionary throws on a repeated or null column
            // name, so names must be unique and set.
            var properties = columns
                .Select((column, order) => (column, order))
                .ToDictionary(
                    c => c.column.Name,
                    c => new JsonObjectPropertyDefinition(c.order, new CdsObjectPropertyType(c.column.Type), c.column.Type.IsHidden, c.column.DisplayName));
            // The key list always has exactly one entry, the primary key column. The row type is
            // flagged read-only only when the context says so.
            EntityType = new CdsEntityTypeDefinition(context.LogicalName, context.EntitySetName, properties, new List<string> { primaryKeyColumn }, primaryNameColumn, context.IsReadOnly ? TypeFlag.ReadOnly : TypeFlag.None);
        }

        public string DatasetName { get; }

        public CdsTableDefinitionContext Context { get; }

        public CdsColumnDefinition[] Columns { get; }

        public ServiceCapabilities ServiceCapabilities { get; }

        public ObjectDisplayFormat DisplayFormat { get; }

        public bool IsHidden { get; }

        public string PrimaryNameColumn { get; }

        public string PrimaryKeyColumn { get; }

        public SecurityPrivilegeDefinition Privileges { get; }

        public string IconUrl { get; }

        public CommonDataSourceLicense[] Licenses { get; }

        public bool HasDataProvider { get; }

        /// <summary>
        /// The row type of the table.
        /// </summary>
        public CdsEntityTypeDefinition EntityType { get; }

        /// <summary>
        /// The table type over the row type.
        /// </summary>
        public IServiceRuntimeDataType GetRuntimeType()
        {
            // The cast requires the row type's runtime type to be a RuntimeRecordType; anything
            // else throws InvalidCastException.
            return new RuntimeTableType((RuntimeRecordType)EntityType.GetRuntimeType());
        }
    }

    /// <summary>
    /// The privileges the service reports for a table.
    /// </summary>
    internal sealed class SecurityPrivilegeDefinition
    {
        public SecurityPrivilegeDefinition(SecurityPrivilegeMetadata[] privileges)
        {
            Privileges = privileges;
        }

        public SecurityPrivilegeMetadata[] Privileges { get; }
    }
}
