/*
 * Holds a parsed table's columns as read-only values set once in their constructors. The base
 * class keeps the names, type definition, restrictions, column kind, calculated and logical flags,
 * type code and format. The choice-column subclass fixes the kind to None and the format to null.
 * The restrictions class stores four flags, three of them in the negative sense, so true means the
 * operation is not allowed.
 */
using Microsoft.AppMagic.Authoring.Importers.ServiceConfig;
using Microsoft.Xrm.Sdk.Metadata;

namespace Microsoft.AppMagic.Authoring.Importers.DataDescription
{
    /// <summary>
    /// One column of a parsed table: its names, its type definition and how it may be changed.
    /// </summary>
    internal class CdsColumnDefinition
    {
        /// <summary>
        /// Each argument is stored as given with no checks, so any reference may be null and
        /// AttributeTypeCode may have no value.
        /// </summary>
        public CdsColumnDefinition(
            string name,
            string displayName,
            IJsonDataTypeDefinition type,
            ColumnModificationRestrictions modificationRestriction,
            CdsColumnType columnType,
            bool isCalculated,
            AttributeTypeCode? attributeTypeCode,
            string logicalName,
            string schemaName,
            string format,
            bool isLogical)
        {
            Name = name;
            DisplayName = displayName;
            Type = type;
            ModificationRestriction = modificationRestriction;
            ColumnType = columnType;
            IsCalculated = isCalculated;
            AttributeTypeCode = attributeTypeCode;
            LogicalName = logicalName;
            SchemaName = schemaName;
            Format = format;
            IsLogical = isLogical;
        }

        public string Name { get; }

        public string DisplayName { get; }

        public IJsonDataTypeDefinition Type { get; }

        public ColumnModificationRestrictions ModificationRestriction { get; }

        public CdsColumnType ColumnType { get; }

        public bool IsCalculated { get; }

        public AttributeTypeCode? AttributeTypeCode { get; }

        public string LogicalName { get; }

        public string SchemaName { get; }

        public string Format { get; }

        public bool IsLogical { get; }
    }

    /// <summary>
    /// A choice column: picklist, state, status, boolean or multi-select.
    /// </summary>
    internal sealed class CdsOptionSetColumnDefinition : CdsColumnDefinition
    {
        /// <summary>
        /// Forwards to the base with CdsColumnType.None and a null format, so a choice column never
        /// carries a format string.
        /// </summary>
        public CdsOptionSetColumnDefinition(
            string name,
            string displayName,
            IJsonDataTypeDefinition type,
            ColumnModificationRestrictions modificationRestriction,
            bool isCalculated,
            AttributeTypeCode? attributeTypeCode,
            string logicalName,
            string schemaName,
            bool isLogical)
            : base(name, displayName, type, modificationRestriction, CdsColumnType.None, isCalculated, attributeTypeCode, logicalName, schemaName, null, isLogical)
        {
        }
    }

    /// <summary>
    /// Which operations may not touch a column.
    /// </summary>
    internal sealed class ColumnModificationRestrictions
    {
        /// <summary>
        /// IsKey marks a key column; for the other three, true forbids create, update or read, the
        /// opposite sense of the metadata's IsValidFor flags.
        /// </summary>
        public ColumnModificationRestrictions(bool isKey, bool isInvalidForCreate, bool isInvalidForUpdate, bool isInvalidForRead)
        {
            IsKey = isKey;
            IsInvalidForCreate = isInvalidForCreate;
            IsInvalidForUpdate = isInvalidForUpdate;
            IsInvalidForRead = isInvalidForRead;
        }

        public bool IsKey { get; }

        public bool IsInvalidForCreate { get; }

        public bool IsInvalidForUpdate { get; }

        public bool IsInvalidForRead { get; }
    }
}
