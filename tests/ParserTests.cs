/*
 * Drives DataverseEntityDefinitionParser.ParseTable and ParseServiceCapabilities over metadata
 * built with the shared helpers. The tests check the resulting column list, column types,
 * relationship navigations, error messages and capability JSON. Column types are compared through
 * TypeOf, which renders a column's runtime type as its compact DType string. Bad columns and
 * relationships are reported into the errors list and skipped, while a column the parser cannot
 * type ends the parse with a ParseException. One test flips the static PFxV1Semantics switch, and
 * with parallel runs disabled for the assembly, no other test runs while it is changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.AppMagic.Authoring.CdsService;
using Microsoft.AppMagic.Authoring.Importers;
using Microsoft.AppMagic.Authoring.Importers.DataDescription;
using Microsoft.AppMagic.Authoring.Importers.ServiceConfig;
using Microsoft.PowerFx.Core.Entities;
using Microsoft.PowerFx.Core.UtilityDataStructures;
using Microsoft.PowerFx.Dataverse.Parser.Importers.DataDescription;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Metadata;
using Xunit;
using DateTimeBehavior = Microsoft.Xrm.Sdk.Metadata.DateTimeBehavior;
using DateTimeFormat = Microsoft.Xrm.Sdk.Metadata.DateTimeFormat;
using static MetadataParser.Tests.Meta;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MetadataParser.Tests
{
    public class ParserTests
    {
        /// <summary>
        /// Parses under the data set name "ds" and the display name "Accounts", filling in default
        /// options and an empty option set map when none are passed. The caller's errors list
        /// receives the messages the tests assert on.
        /// </summary>
        internal static CdsTableDefinition Parse(CdsEntityMetadata table, List<string> errors, CdsTableOptions options = null, IDictionary<string, IExternalOptionSet> optionSets = null, bool numberIsFloat = true, BidirectionalDictionary<string, string> columnDisplayNames = null, bool isHidden = false, CdsFeatureFlags flags = null)
        {
            return DataverseEntityDefinitionParser.ParseTable("ds", "Accounts", table, options ?? Options(), optionSets ?? new Dictionary<string, IExternalOptionSet>(), errors, numberIsFloat, columnDisplayNames, isHidden, flags);
        }

        /// <summary>
        /// Single throws when the column is absent, so a column the parser dropped fails here
        /// rather than at a later assertion.
        /// </summary>
        internal static string TypeOf(CdsTableDefinition table, string column) =>
            table.Columns.Single(c => c.Name == column).Type.GetRuntimeType().ComputeDType(2).DType.ToString();

        /// <summary>
        /// Applies a setter to a metadata object and returns the same object, so that properties
        /// can be set inside an expression.
        /// </summary>
        private static T With<T>(T column, Action<T> set)
        {
            set(column);
            return column;
        }

        [Fact]
        public void ParseTable_TypesColumnsAndKeepsTableNames()
        {
            // MaxLength 100 is carried over to the column's string type definition.
            var name = With(Column<StringAttributeMetadata>("name", AttributeTypeCode.String), c => c.MaxLength = 100);
            var count = Column<IntegerAttributeMetadata>("count", AttributeTypeCode.Integer);
            var contact = With(Column<LookupAttributeMetadata>("primarycontactid", AttributeTypeCode.Lookup), c => c.Targets = new[] { "contact" });
            var metadata = Table(name, count, contact);
            // The lookup is paired with this many-to-one relationship, and the resulting column is
            // named primarycontact, the relationship's navigation name, not primarycontactid.
            metadata.ManyToOneRelationships = new[] { ManyToOne("primarycontactid", "contact", "primarycontact") };
            metadata.Privileges = new[] { new SecurityPrivilegeMetadata() };
            metadata.DataProviderId = Guid.NewGuid();
            var options = Options(("contact", "Contacts"));
            options.DisplayFormat = new CdsDisplayFormat { PropertiesDisplayOrder = new[] { "name" } };
            var errors = new List<string>();

            // On success the errors list stays empty, which the next line asserts.
            var table = Parse(metadata, errors, options);

            Assert.Empty(errors);
            // The logical, entity set and schema names come from the metadata built by Table,
            // while DisplayName is the "Accounts" passed by Parse.
            Assert.Equal(("account", "Accounts", "accounts", "Account"), (table.Context.LogicalName, table.Context.DisplayName, table.Context.EntitySetName, table.Context.SchemaName));
            Assert.Equal(("accountid", "name"), (table.PrimaryKeyColumn, table.PrimaryNameColumn));
            Assert.Single(table.Privileges.Privileges);
            // Setting DataProviderId makes HasDataProvider true.
            Assert.True(table.HasDataProvider);
            Assert.Equal(new[] { "name" }, table.DisplayFormat.PropertiesDisplayOrder);
            Assert.Equal(100, ((JsonStringTypeDefinition)table.Columns.Single(c => c.Name == "name").Type).MaxLength);
            Assert.Equal(CdsColumnType.Lookup, table.Columns.Single(c => c.Name == "primarycontact").ColumnType);
            // The table type lists the primary key first, then the columns in metadata order, with
            // the lookup rendered as a required reference to contact.
            Assert.Equal("*[accountid:g, name:s, count:n, primarycontact:!<contact>]", table.GetRuntimeType().ComputeDType(2).DType.ToString());
        }

        [Theory]
        [InlineData(true, "n", "n", "n", "$")]
        [InlineData(false, "w", "w", "w", "w")]
        public void ParseTable_TypesNumbersAsFloatOrDecimal(bool numberIsFloat, string integer, string bigint, string decimalType, string money)
        {
            var custom = With(Column<BigIntAttributeMetadata>("custombig", AttributeTypeCode.BigInt), c => c.IsCustomAttribute = true);
            var metadata = Table(
                Column<IntegerAttributeMetadata>("int", AttributeTypeCode.Integer),
                Column<BigIntAttributeMetadata>("big", AttributeTypeCode.BigInt),
                custom,
                Column<DecimalAttributeMetadata>("dec", AttributeTypeCode.Decimal),
                Column<DoubleAttributeMetadata>("dbl", AttributeTypeCode.Double),
                Column<MoneyAttributeMetadata>("money", AttributeTypeCode.Money));

            var table = Parse(metadata, new List<string>(), numberIsFloat: numberIsFloat);

            Assert.Equal(integer, TypeOf(table, "int"));
            Assert.Equal(bigint, TypeOf(table, "big"));
            Assert.Equal(decimalType, TypeOf(table, "dec"));
            Assert.Equal("n", TypeOf(table, "dbl"));
            Assert.Equal(money, TypeOf(table, "money"));
            // A custom big int is dropped only when numbers are floats.
            Assert.Equal(!numberIsFloat, table.Columns.Any(c => c.Name == "custombig"));
        }

        [Fact]
        public void ParseTable_TypesMoneyAsNumberUnderPFxV1Semantics()
        {
            // The switch is static, so the finally block resets it to keep later tests on the
            // default semantics.
            WadlExtensions.PFxV1Semantics = true;
            try
            {
                var table = Parse(Table(Column<MoneyAttributeMetadata>("money", AttributeTypeCode.Money)), new List<string>());

                // Under the switch, money parses to a JsonNumberTypeDefinition whose DType is
                // Number.
                Assert.Equal(WadlDType.Number, ((JsonNumberTypeDefinition)table.Columns.Single(c => c.Name == "money").Type).DType);
            }
            finally
            {
                WadlExtensions.PFxV1Semantics = false;
            }
        }

        [Fact]
        public void ParseTable_TypesStringsDatesAndOtherPrimitives()
        {
            // Local helper that builds a date column with a format and an optional behavior.
            DateTimeAttributeMetadata Date(string name, DateTimeFormat format, DateTimeBehavior? behavior) =>
                With(Column<DateTimeAttributeMetadata>(name, AttributeTypeCode.DateTime), c => { c.Format = format; c.DateTimeBehavior = behavior; });
            // An image column whose AttributeOf points at a companion id column.
            var image = Column<ImageAttributeMetadata>("entityimage", AttributeTypeCode.Virtual, "ImageType");
            image.AttributeOf = "entityimageid";
            var metadata = Table(
                With(Column<StringAttributeMetadata>("email", AttributeTypeCode.String), c => c.Format = StringFormat.Email),
                With(Column<StringAttributeMetadata>("site", AttributeTypeCode.String), c => c.Format = StringFormat.Url),
                Column<MemoAttributeMetadata>("notes", AttributeTypeCode.Memo),
                Date("local", DateTimeFormat.DateAndTime, DateTimeBehavior.UserLocal),
                Date("independent", DateTimeFormat.DateAndTime, DateTimeBehavior.TimeZoneIndependent),
                Date("dateonly", DateTimeFormat.DateOnly, null),
                Date("noformat", DateTimeFormat.DateAndTime, null),
                Column<EntityNameAttributeMetadata>("activitytypecode", AttributeTypeCode.EntityName),
                Column<EntityNameAttributeMetadata>("othertypecode", AttributeTypeCode.EntityName),
                image,
                Column<AttributeMetadata>("managed", AttributeTypeCode.ManagedProperty));

            var table = Parse(metadata, new List<string>());

            // noformat, othertypecode and managed are missing from the expected list: a
            // date-and-time column without a behavior, an entity name column other than
            // activitytypecode, and a managed property column. UserLocal and TimeZoneIndependent
            // yield different date types, and the Url format turns a string into a hyperlink.
            Assert.Equal(
                new[] { "accountid:g", "email:s", "site:h", "notes:s", "local:d", "independent:Z", "dateonly:D", "activitytypecode:s", "entityimage:i" },
                table.Columns.Select(c => c.Name + ":" + TypeOf(table, c.Name)));
            // The string format is also kept on the column as text.
            Assert.Equal("Email", table.Columns.Single(c => c.Name == "email").Format);
            // Neither column sets a MaxLength, so these are the lengths the parser supplies for a
            // string column and for a memo column.
            Assert.Equal((4000L, 1048576L), (((JsonStringTypeDefinition)table.Columns.Single(c => c.Name == "email").Type).MaxLength, ((JsonStringTypeDefinition)table.Columns.Single(c => c.Name == "notes").Type).MaxLength));
            // activitytypecode is kept, but marked hidden.
            Assert.True(table.Columns.Single(c => c.Name == "activitytypecode").Type.IsHidden);
        }

        [Fact]
        public void ParseTable_NamesPolymorphicLookupsAndTheActivityOwner()
        {
            // ApplicationRequired makes the lookup required.
            var customer = With(Column<LookupAttributeMetadata>("customerid", AttributeTypeCode.Customer), c => { c.Targets = new[] { "account", "contact" }; c.RequiredLevel = new AttributeRequiredLevelManagedProperty { Value = AttributeRequiredLevel.ApplicationRequired }; });
            var owner = With(Column<LookupAttributeMetadata>("ownerid", AttributeTypeCode.Owner), c => c.Targets = new[] { "systemuser", "team" });
            var metadata = Table(customer, owner);
            // On an activity table the owner lookup is accepted without any ManyToOne entry and
            // without an error, and both of its targets are named ownerid.
            metadata.IsActivity = true;
            metadata.ManyToOneRelationships = new[] { ManyToOne("customerid", "account", "customerid_account"), ManyToOne("customerid", "contact", "customerid_contact") };
            var errors = new List<string>();

            var table = Parse(metadata, errors);

            Assert.Empty(errors);
            // A polymorphic lookup column is named _<attribute>_value, and its type lists one
            // navigation name per target, in target order.
            Assert.Equal("L(customerid_account,customerid_contact)", TypeOf(table, "_customerid_value"));
            Assert.Equal("L(ownerid,ownerid)", TypeOf(table, "_ownerid_value"));
            Assert.True(table.Columns.Single(c => c.Name == "_customerid_value").Type.IsRequired);
            // With no required level set, the owner lookup is optional.
            Assert.False(table.Columns.Single(c => c.Name == "_ownerid_value").Type.IsRequired);
        }

        [Fact]
        public void ParseTable_AddsOneToManyAndManyToManyNavigations()
        {
            var metadata = Table();
            // The first relationship yields a navigation named by
            // ReferencedEntityNavigationPropertyName. The second has no attribute or navigation
            // names, and it produces no error message.
            metadata.OneToManyRelationships = new[]
            {
                new OneToManyRelationshipMetadata { SchemaName = "contact_accounts", ReferencingEntity = "contact", ReferencingAttribute = "parentcustomerid", ReferencingEntityNavigationPropertyName = "parentcustomerid_account", ReferencedEntity = "account", ReferencedAttribute = "accountid", ReferencedEntityNavigationPropertyName = "contact_customer_accounts" },
                new OneToManyRelationshipMetadata { SchemaName = "unnamed", ReferencingEntity = "task", ReferencedEntity = "account" },
            };
            // Builds an account-to-other many-to-many relationship whose navigation names derive
            // from the schema name; for example, account_leads gives account_leads_nav and
            // account_leads_back.
            ManyToManyRelationshipMetadata ManyToMany(string schema, string other) => new ManyToManyRelationshipMetadata
            {
                SchemaName = schema,
                Entity1LogicalName = "account", Entity1IntersectAttribute = "accountid", Entity1NavigationPropertyName = schema + "_nav",
                Entity2LogicalName = other, Entity2IntersectAttribute = other + "id", Entity2NavigationPropertyName = schema + "_back",
            };
            // account_tags is reported as having an invalid target and left out, and the empty
            // "broken" relationship is reported as invalid metadata.
            metadata.ManyToManyRelationships = new[] { ManyToMany("account_leads", "lead"), ManyToMany("account_tags", "tag"), new ManyToManyRelationshipMetadata { SchemaName = "broken" } };
            var columnDisplayNames = new BidirectionalDictionary<string, string>();
            // A navigation's display name comes from this map when it has an entry.
            columnDisplayNames.TryAdd("account_leads_nav", "Leads");
            var errors = new List<string>();

            var table = Parse(metadata, errors, Options(("contact", "Contacts")), columnDisplayNames: columnDisplayNames);

            var contacts = table.Columns.Single(c => c.Name == "contact_customer_accounts");
            // The one-to-many navigation takes the referencing table's display name from the
            // options and is typed as a table of contact.
            Assert.Equal(("Contacts", CdsColumnType.Navigation, "*<contact>"), (contacts.DisplayName, contacts.ColumnType, TypeOf(table, contacts.Name)));
            // The constraint is keyed by the referenced attribute in _x_value form and names the
            // referencing attribute.
            Assert.Equal("{\"_accountid_value\":{\"referencedProperty\":\"parentcustomerid\"}}", ((CdsNavigationTypeDefinition)contacts.Type).References);
            Assert.Equal(("Leads", "*<lead>"), (table.Columns.Single(c => c.Name == "account_leads_nav").DisplayName, TypeOf(table, "account_leads_nav")));
            Assert.DoesNotContain(table.Columns, c => c.Name == "account_tags_nav");
            // Only the two many-to-many problems are reported, in relationship order.
            Assert.Equal(new[] { "ManyToMany relationship account_tags has invalid target entity tag", "ManyToMany relationship broken has invalid metadata." }, errors);
        }

        [Fact]
        public void ParseTable_AddsAttachmentsAndFileColumnsUnderTheirFlags()
        {
            var file = Column<FileAttributeMetadata>("contract", AttributeTypeCode.Virtual, "FileType");
            var fileName = With(Column<StringAttributeMetadata>("contract_name", AttributeTypeCode.String), c => c.AttributeOf = "contract");
            var image = Column<ImageAttributeMetadata>("photo", AttributeTypeCode.Virtual, "ImageType");
            var imageFull = With(Column<BigIntAttributeMetadata>("photo_timestamp", AttributeTypeCode.BigInt), c => c.AttributeOf = "photo");
            // photo_timestamp is tied to photo through AttributeOf, and with the flags on it
            // becomes photo's full-image column. contract_name is tied to contract the same way,
            // as its file name column.
            var metadata = Table(file, fileName, image, Column<BigIntAttributeMetadata>("versionnumber", AttributeTypeCode.BigInt), imageFull);
            metadata.HasNotes = true;
            // A notes-enabled table with an annotation relationship gets an {Attachments} column
            // when the flags are on.
            metadata.OneToManyRelationships = new[] { new OneToManyRelationshipMetadata { ReferencingEntity = "annotation", ReferencingEntityNavigationPropertyName = "objectid_account" } };

            // The same metadata is parsed twice, once with both flags on and once with none, to
            // compare.
            var withFlags = Parse(metadata, new List<string>(), flags: new CdsFeatureFlags(true, true));
            var withoutFlags = Parse(metadata, new List<string>());

            // The attachment type is a table of records with an id, link, name and value.
            Assert.Equal("Attachment*[Id:s, AbsoluteUri:h, DisplayName:s, Value:h]", TypeOf(withFlags, "{Attachments}"));
            Assert.Equal("File![FileName:s, Value:h]", TypeOf(withFlags, "contract"));
            Assert.Equal("contract_name", ((FileTypeDefinition)withFlags.Columns.Single(c => c.Name == "contract").Type).FileNameColumn);
            Assert.Equal("LargeImage![Value:i, Full:i]", TypeOf(withFlags, "photo"));
            Assert.Equal("photo_timestamp", ((LargeImageTypeDefinition)withFlags.Columns.Single(c => c.Name == "photo").Type).FullImageColumn);
            // Without the flags the file column is dropped, and the image stays a plain image
            // type.
            Assert.DoesNotContain(withoutFlags.Columns, c => c.Name == "contract");
            Assert.Equal("i", TypeOf(withoutFlags, "photo"));

            // Without the annotation relationship no attachments column appears, even with notes
            // on. Without a companion column, FullImageColumn stays null.
            var withoutCompanions = Table(image);
            withoutCompanions.HasNotes = true;
            var bare = Parse(withoutCompanions, new List<string>(), flags: new CdsFeatureFlags(true, true));
            Assert.DoesNotContain(bare.Columns, c => c.Name == "{Attachments}");
            Assert.Null(((LargeImageTypeDefinition)bare.Columns.Single(c => c.Name == "photo").Type).FullImageColumn);
        }

        [Fact]
        public void ParseTable_ReportsBadColumnsAndSkipsThem()
        {
            LookupAttributeMetadata Lookup(string name, params string[] targets) => With(Column<LookupAttributeMetadata>(name, AttributeTypeCode.Lookup), c => c.Targets = targets);
            var sameName = Lookup("samename", "systemuser");
            sameName.DisplayName = Label("samename_nav");
            // Each lookup tries one failure: no relationship, a relationship without a navigation
            // name, an unknown target, a navigation name equal to an existing column's name, and
            // no targets. The string column samename_nav comes last.
            var metadata = Table(Lookup("norelation", "contact"), Lookup("invalid", "contact"), Lookup("unknowntarget", "lead"), sameName, Lookup("notargets"), Column<StringAttributeMetadata>("samename_nav", AttributeTypeCode.String));
            var invalid = ManyToOne("invalid", "contact", "invalid_nav");
            // Clearing this navigation name is what makes the relationship invalid metadata.
            invalid.ReferencedEntityNavigationPropertyName = null;
            metadata.ManyToOneRelationships = new[] { invalid, ManyToOne("unknowntarget", "lead", "lead_nav"), ManyToOne("samename", "systemuser", "samename_nav"), ManyToOne("notargets", "contact", "notargets_nav") };
            var errors = new List<string>();

            var table = Parse(metadata, errors);

            // Only the samename lookup survives, under its navigation name. The later string
            // column of that name is rejected as a duplicate, and notargets is dropped without any
            // message.
            Assert.Equal(new[] { "accountid", "samename_nav" }, table.Columns.Select(c => c.Name));
            Assert.Equal(CdsColumnType.Lookup, table.Columns[1].ColumnType);
            // The messages appear in column order, and their exact wording is part of the asserted
            // behaviour. The samename message is reported even though that column is kept.
            Assert.Equal(
                new[]
                {
                    "Lookup column with logicalName 'norelation' should have its relationship metadata defined in the ManyToOneRelationships object, but is missing.",
                    "Relationship account_invalid_contact has invalid metadata.",
                    "ManyToOne relationship account_unknowntarget_lead for lookup attribute unknowntarget has invalid target entity lead",
                    "Allowing lookup attribute samename with displayName samename_nav from entity account with same logical and display name.",
                    "There was already a column with key 'samename_nav' in definition",
                },
                errors);
        }

        [Fact]
        public void ParseTable_EndsInParseExceptionForColumnsItCannotType()
        {
            // With no attribute type the column cannot be typed, and the message carries
            // StringType rather than the column name.
            var untyped = Column<AttributeMetadata>("untyped", AttributeTypeCode.String);
            untyped.AttributeType = null;
            // A plain AttributeMetadata typed Customer with type name CustomerType is not a
            // supported primitive.
            var unsupported = Column<AttributeMetadata>("unsupported", AttributeTypeCode.Customer, "CustomerType");

            var noType = Assert.Throws<ParseException>(() => Parse(Table(untyped), new List<string>()));
            var wrongType = Assert.Throws<ParseException>(() => Parse(Table(unsupported), new List<string>()));

            Assert.Equal("Could not find type for column StringType", noType.Message);
            // The outer exception names the column and wraps an inner exception that names the
            // unsupported type.
            Assert.Equal("Failed to parse column 'unsupported'", wrongType.Message);
            Assert.Equal("Unsupported Primitive Xrm type 'CustomerType' for column 'unsupported'", wrongType.InnerException.Message);
        }

        [Fact]
        public void ParseServiceCapabilities_ListsRequiredAndUnsortableColumnsAsJson()
        {
            // SystemRequired puts name in the required list, after the primary key.
            var name = With(Column<StringAttributeMetadata>("name", AttributeTypeCode.String), c => c.RequiredLevel = new AttributeRequiredLevelManagedProperty { Value = AttributeRequiredLevel.SystemRequired });
            // The lookup and multi-select columns end up unsortable, and the lookup and image
            // columns end up non-filterable, as the JSON checks below list.
            var metadata = Table(name, Column<LookupAttributeMetadata>("parentid", AttributeTypeCode.Lookup), Column<MultiSelectPicklistAttributeMetadata>("tags", AttributeTypeCode.Virtual), Column<ImageAttributeMetadata>("photo", AttributeTypeCode.Virtual));
            metadata.IsOfflineInMobileClient = new BooleanManagedProperty { Value = true };

            var capabilities = DataverseEntityDefinitionParser.ParseServiceCapabilities(metadata);

            Assert.True(capabilities.IsOfflineInMobileClient);
            // Without the managed property set, offline support is false.
            Assert.False(DataverseEntityDefinitionParser.ParseServiceCapabilities(Table()).IsOfflineInMobileClient);
            var json = JsonDocument.Parse(JsonSerializer.Serialize(capabilities)).RootElement;
            Assert.Equal("[\"accountid\",\"name\"]", json.GetProperty(MetadataConstants.FilterRestrictions).GetProperty("requiredProperties").GetRawText());
            Assert.Equal("[\"parentid\",\"tags\"]", json.GetProperty(MetadataConstants.SortRestrictions).GetProperty("unsortableProperties").GetRawText());
            Assert.Equal("[\"parentid\",\"photo\"]", json.GetProperty(MetadataConstants.FilterRestrictions).GetProperty("nonFilterableProperties").GetRawText());
            Assert.True(json.GetProperty(MetadataConstants.SelectionRestriction).GetProperty("selectable").GetBoolean());
            // The filter functions are written in the same order as
            // CdsCapabilities.FilterFunctionSupport.
            Assert.Equal(CdsCapabilities.FilterFunctionSupport, json.GetProperty(MetadataConstants.FilterFunctions).EnumerateArray().Select(e => e.GetString()));
            Assert.Equal(CdsCapabilities.FilterFunctionSupport.Length, json.GetProperty(MetadataConstants.FilterFunctionSupport).GetArrayLength());
            Assert.True(json.GetProperty(MetadataConstants.IsOnlyServerPagable).GetBoolean());
            Assert.True(json.GetProperty(MetadataConstants.SupportsRecordPermission).GetBoolean());
            // The OData version option is written as the integer 4.
            Assert.Equal(4, json.GetProperty(MetadataConstants.ODataversionOption).GetInt32());
            // The group and server paging restrictions are absent from the JSON altogether.
            Assert.False(json.TryGetProperty(MetadataConstants.GroupRestriction, out _));
            Assert.False(json.TryGetProperty(MetadataConstants.ServerPagingOptions, out _));
        }
    }
}
