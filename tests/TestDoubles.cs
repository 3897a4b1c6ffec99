/*
 * Test doubles and builders for the parser tests. OptionSetDocument records each option set
 * registration as an OptionSetInfo and returns it, and DisplayNames is a plain dictionary that
 * acts as a display name provider. Meta builds columns, many-to-one relationships, account tables
 * and table options with defaults that a test can then override property by property.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppMagic.Authoring;
using Microsoft.AppMagic.Authoring.CdsService;
using Microsoft.AppMagic.Authoring.Importers.DataDescription;
using Microsoft.PowerFx.Core;
using Microsoft.PowerFx.Core.Entities;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Metadata;

namespace MetadataParser.Tests
{
    /// <summary>
    /// The caller's option set registry: it keeps every call it is given.
    /// </summary>
    internal sealed class OptionSetDocument : IExternalOptionSetDocument
    {
        /// <summary>
        /// Keeps registrations in call order; repeated calls with the same names are all kept as
        /// separate entries.
        /// </summary>
        public readonly List<OptionSetInfo> Registered = new List<OptionSetInfo>();

        /// <summary>
        /// The record's positional order differs from the parameter order, so columnName lands in
        /// RelatedColumnInvariantName and entityName in RelatedEntityName.
        /// </summary>
        public IExternalOptionSet RegisterOrRefreshOptionSet(string invariantName, string datasetName, string entityName, string columnName, string metadataId, string optionSetName, string optionSetMetadataId, string logicalName, string optionSetTypeName, Dictionary<int, string> optionSetValues, bool isGlobal, bool isBooleanValued, List<OptionSetInfoMapping> optionSetInfoMappings = null)
        {
            var info = new OptionSetInfo(invariantName, optionSetName, columnName, entityName, isGlobal, isBooleanValued, optionSetValues, optionSetMetadataId, logicalName, optionSetTypeName);
            Registered.Add(info);
            return info;
        }
    }

    /// <summary>
    /// As a positional record it compares every field for equality, and the Options dictionary
    /// compares by reference.
    /// </summary>
    internal sealed record OptionSetInfo(string InvariantName, string Name, string RelatedColumnInvariantName, string RelatedEntityName, bool IsGlobal, bool IsBoolean, IReadOnlyDictionary<int, string> Options, string OptionSetMetadataId, string LogicalName, string TypeName) : ICdsOptionSetInfo
    {
        /// <summary>
        /// Exposes the IsBoolean property through the method form the interface declares.
        /// </summary>
        public bool IsBooleanValued() => IsBoolean;
    }

    /// <summary>
    /// Maps a table logical name to its display name, as Options fills it.
    /// </summary>
    internal sealed class DisplayNames : Dictionary<string, string>, IDisplayNameProvider
    {
    }

    /// <summary>
    /// Builders for the metadata a caller hands the parser.
    /// </summary>
    internal static class Meta
    {
        /// <summary>
        /// A null text still yields a Label object, just with a null UserLocalizedLabel.
        /// </summary>
        public static Label Label(string text) => new Label { UserLocalizedLabel = text == null ? null : new LocalizedLabel { Label = text } };

        /// <summary>
        /// The logical and schema names are the same, the table is always account, and all three
        /// valid-for flags are true. The type name defaults to the type code plus "Type", so Money
        /// gives MoneyType. Each call draws a new MetadataId.
        /// </summary>
        public static T Column<T>(string logicalName, AttributeTypeCode type, string typeName = null)
            where T : AttributeMetadata, new()
        {
            return new T
            {
                MetadataId = Guid.NewGuid(),
                LogicalName = logicalName,
                SchemaName = logicalName,
                EntityLogicalName = "account",
                DisplayName = Label(logicalName + " label"),
                AttributeType = type,
                AttributeTypeName = new AttributeTypeDisplayName { Value = typeName ?? type + "Type" },
                IsValidForCreate = true,
                IsValidForRead = true,
                IsValidForUpdate = true,
            };
        }

        /// <summary>
        /// Describes a lookup from account to the target table. For example, customerid to contact
        /// gives the schema name account_customerid_contact and the referenced attribute contactid.
        /// A null navigation still gives the referenced navigation name "account_".
        /// </summary>
        public static OneToManyRelationshipMetadata ManyToOne(string attribute, string target, string navigation) => new OneToManyRelationshipMetadata
        {
            SchemaName = "account_" + attribute + "_" + target,
            ReferencingAttribute = attribute,
            ReferencingEntity = "account",
            ReferencingEntityNavigationPropertyName = navigation,
            ReferencedEntity = target,
            ReferencedAttribute = target + "id",
            ReferencedEntityNavigationPropertyName = "account_" + navigation,
        };

        /// <summary>
        /// Always puts a primary accountid Uniqueidentifier column first, ahead of the given
        /// attributes. PrimaryNameAttribute is "name" even when no such column is passed in.
        /// </summary>
        public static CdsEntityMetadata Table(params AttributeMetadata[] attributes)
        {
            var id = Column<AttributeMetadata>("accountid", AttributeTypeCode.Uniqueidentifier);
            id.IsPrimaryId = true;
            var all = new List<AttributeMetadata> { id };
            all.AddRange(attributes);
            return new CdsEntityMetadata
            {
                LogicalName = "account",
                EntitySetName = "accounts",
                SchemaName = "Account",
                DisplayCollectionName = Label("Accounts"),
                PrimaryIdAttribute = "accountid",
                PrimaryNameAttribute = "name",
                Attributes = all.ToArray(),
            };
        }

        /// <summary>
        /// A repeated table name overwrites the earlier display name through the indexer instead of
        /// throwing.
        /// </summary>
        public static CdsTableOptions Options(params (string Table, string DisplayName)[] tables)
        {
            var names = new DisplayNames();
            foreach (var (table, displayName) in tables)
            {
                names[table] = displayName;
            }

            return new CdsTableOptions { TableDisplayNames = names };
        }
    }
}
