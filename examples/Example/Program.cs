// Example: a caller builds a table's metadata, registers its choice column, parses the table and
// prints each column's formula-language type, the parser's error list and the capabilities as JSON.
using System;
using System.Collections.Generic;
using System.Text.Json;
using Microsoft.AppMagic.Authoring;
using Microsoft.AppMagic.Authoring.CdsService;
using Microsoft.AppMagic.Authoring.Importers.DataDescription;
using Microsoft.PowerFx.Core;
using Microsoft.PowerFx.Core.Entities;
using Microsoft.PowerFx.Dataverse.Parser.Importers.DataDescription;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Metadata;

// Wraps a plain string as a Label whose user-localized label holds it; every display name below is
// built this way.
static Label Text(string text) => new Label { UserLocalizedLabel = new LocalizedLabel { Label = text } };

// Builds one column of the account table. The name is used as logical, schema and display name,
// and the type name is the type code plus "Type" (Money gives "MoneyType"). Each call gets a new
// metadata id, and the column is valid for create, read and update.
static T Column<T>(string name, AttributeTypeCode type) where T : AttributeMetadata, new() => new T
{
    MetadataId = Guid.NewGuid(), LogicalName = name, SchemaName = name, EntityLogicalName = "account", DisplayName = Text(name),
    AttributeType = type, AttributeTypeName = new AttributeTypeDisplayName { Value = type + "Type" },
    IsValidForCreate = true, IsValidForRead = true, IsValidForUpdate = true,
};

// This is the column that PrimaryIdAttribute names below, so it is also flagged as the primary id.
var id = Column<AttributeMetadata>("accountid", AttributeTypeCode.Uniqueidentifier);
id.IsPrimaryId = true;
var name = Column<StringAttributeMetadata>("name", AttributeTypeCode.String);
var revenue = Column<MoneyAttributeMetadata>("revenue", AttributeTypeCode.Money);
// A picklist with its own option set of two values, 1 and 2; this column is registered as an
// option set before the table is parsed.
var industry = Column<EnumAttributeMetadata>("industrycode", AttributeTypeCode.Picklist);
industry.OptionSet = new OptionSetMetadata
{
    MetadataId = Guid.NewGuid(),
    Name = "account_industrycode",
    Options = { new OptionMetadata { Value = 1, Label = Text("Retail") }, new OptionMetadata { Value = 2, Label = Text("Banking") } },
};
// The lookup's only target is contact, the table that the many-to-one relationship below reaches
// through primarycontactid.
var contact = Column<LookupAttributeMetadata>("primarycontactid", AttributeTypeCode.Lookup);
contact.Targets = new[] { "contact" };

// Both primary attribute names refer to columns in Attributes.
var metadata = new CdsEntityMetadata
{
    LogicalName = "account", EntitySetName = "accounts", SchemaName = "Account", DisplayCollectionName = Text("Accounts"),
    PrimaryIdAttribute = "accountid", PrimaryNameAttribute = "name",
    Attributes = new AttributeMetadata[] { id, name, revenue, industry, contact },
    ManyToOneRelationships = new[]
    {
        new OneToManyRelationshipMetadata
        {
            SchemaName = "account_primary_contact", ReferencingEntity = "account", ReferencingAttribute = "primarycontactid",
            ReferencingEntityNavigationPropertyName = "primarycontactid", ReferencedEntity = "contact", ReferencedAttribute = "contactid",
            ReferencedEntityNavigationPropertyName = "account_primary_contact",
        },
    },
    OneToManyRelationships = new[]
    {
        new OneToManyRelationshipMetadata
        {
            SchemaName = "contact_customer_accounts", ReferencingEntity = "contact", ReferencingAttribute = "parentcustomerid",
            ReferencingEntityNavigationPropertyName = "parentcustomerid_account", ReferencedEntity = "account", ReferencedAttribute = "accountid",
            ReferencedEntityNavigationPropertyName = "contact_customer_accounts",
        },
    },
};

var document = new ExampleOptionSetDocument();
// The column name and option set handed back through the out parameters become the only entry of
// the dictionary passed to ParseTable.
CdsOptionSetRegisterer.TryRegisterParsedOptionSet(document, industry, "account", "ds", out var columnName, out var optionSet);
var optionSets = new Dictionary<string, IExternalOptionSet> { { columnName, optionSet } };
// Gives the lookup's target table a display name; ExampleDisplayNames is a dictionary, which lets
// the collection initializer fill it.
var options = new CdsTableOptions { TableDisplayNames = new ExampleDisplayNames { { "contact", "Contacts" } } };
var errors = new List<string>();

// Uses the same dataset name "ds" as the registration above, and passes the errors list whose
// count and entries are printed below.
var table = DataverseEntityDefinitionParser.ParseTable("ds", "Accounts", metadata, options, optionSets, errors, numberIsFloat: true);

foreach (var column in table.Columns)
{
    // Each column's type definition yields a runtime type whose DType is computed up to the schema
    // depth limit; only the DType is printed, not whether it was truncated.
    Console.WriteLine($"{column.Name}: {column.Type.GetRuntimeType().ComputeDType(TabularDataSourceConstants.MaxSchemaDepth).DType}");
}

Console.WriteLine($"errors: {errors.Count}");
errors.ForEach(Console.WriteLine);
Console.WriteLine(JsonSerializer.Serialize(table.ServiceCapabilities));

/// <summary>The caller's own registry of option sets.</summary>
internal sealed class ExampleOptionSetDocument : IExternalOptionSetDocument
{
    /// <summary>
    /// Builds a new record on each call from the invariant name, option set name, column name,
    /// entity name, global and boolean flags and the value-to-label map.
    /// </summary>
    public IExternalOptionSet RegisterOrRefreshOptionSet(string invariantName, string datasetName, string entityName, string columnName, string metadataId, string optionSetName, string optionSetMetadataId, string logicalName, string optionSetTypeName, Dictionary<int, string> optionSetValues, bool isGlobal, bool isBooleanValued, List<OptionSetInfoMapping> optionSetInfoMappings = null)
        => new ExampleOptionSet(invariantName, optionSetName, columnName, entityName, isGlobal, isBooleanValued, optionSetValues);
}

/// <summary>
/// Positional record: each constructor argument becomes a read-only property of the same name, and
/// IsBooleanValued reports IsBoolean.
/// </summary>
internal sealed record ExampleOptionSet(string InvariantName, string Name, string RelatedColumnInvariantName, string RelatedEntityName, bool IsGlobal, bool IsBoolean, IReadOnlyDictionary<int, string> Options) : ICdsOptionSetInfo
{
    public bool IsBooleanValued() => IsBoolean;
}

internal sealed class ExampleDisplayNames : Dictionary<string, string>, IDisplayNameProvider
{
}
