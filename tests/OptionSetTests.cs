/*
 * Covers registering choice, multi-select and boolean columns into an OptionSetDocument through
 * CdsOptionSetRegisterer, and how ParseTable then types those columns from the registered sets.
 * Each registration hands back a column name and an option set, which the tests gather into the
 * dictionary passed to the parser. The document keeps the sets in call order, so each index used
 * in an assertion follows the order of the registration calls. The helpers build column metadata
 * with a fresh metadata id on each option set and either numbered options or true/false labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppMagic.Authoring;
using Microsoft.AppMagic.Authoring.Importers.DataDescription;
using Microsoft.AppMagic.Authoring.Importers.ServiceConfig;
using Microsoft.PowerFx.Core.Entities;
using Microsoft.Xrm.Sdk.Metadata;
using Xunit;
using static MetadataParser.Tests.Meta;

namespace MetadataParser.Tests
{
    public class OptionSetTests
    {
        /// <summary>
        /// Builds a choice column of any enum metadata type whose option set has the given name and
        /// one OptionMetadata per tuple. Each tuple's label, null included, goes through Label.
        /// </summary>
        private static T Choice<T>(string name, AttributeTypeCode type, string optionSetName, params (int Value, string Label)[] options)
            where T : EnumAttributeMetadata, new()
        {
            var column = Column<T>(name, type);
            column.OptionSet = new OptionSetMetadata { MetadataId = Guid.NewGuid(), Name = optionSetName };
            column.OptionSet.Options.AddRange(options.Select(o => new OptionMetadata { Value = o.Value, Label = Label(o.Label) }));
            return column;
        }

        /// <summary>
        /// A boolean column whose option set is named after the column plus "_set". With a null
        /// true label both options stay unset, which the fallback test below depends on, and the
        /// false label is then ignored.
        /// </summary>
        private static BooleanAttributeMetadata Boolean(string name, string trueLabel, string falseLabel)
        {
            var column = Column<BooleanAttributeMetadata>(name, AttributeTypeCode.Boolean);
            column.OptionSet = new BooleanOptionSetMetadata { MetadataId = Guid.NewGuid(), Name = name + "_set" };
            if (trueLabel != null)
            {
                column.OptionSet.TrueOption = new OptionMetadata { Value = 1, Label = Label(trueLabel) };
                column.OptionSet.FalseOption = new OptionMetadata { Value = 0, Label = Label(falseLabel) };
            }

            return column;
        }

        [Fact]
        public void RegisteredChoices_TypeTheParsedChoiceColumns()
        {
            var document = new OptionSetDocument();
            // Option 2 has no label, and the registered options below show "2" in its place.
            var industry = Choice<EnumAttributeMetadata>("industrycode", AttributeTypeCode.Picklist, "account_industrycode", (1, "Retail"), (2, null));
            // The multi-select column is typed Virtual, and its parsed type is a table of option
            // values.
            var tags = Choice<MultiSelectPicklistAttributeMetadata>("tags", AttributeTypeCode.Virtual, "account_tags", (7, "Red"));
            var active = Boolean("isactive", "Yes", "No");
            var optionSets = new Dictionary<string, IExternalOptionSet>();
            foreach (var column in new[] { industry, tags })
            {
                Assert.True(CdsOptionSetRegisterer.TryRegisterParsedOptionSet(document, column, "account", "ds", out var columnName, out var optionSet));
                optionSets.Add(columnName, optionSet);
            }

            Assert.True(CdsOptionSetRegisterer.TryRegisterParsedBooleanOptionSet(document, active, "account", "ds", out var booleanColumn, out var booleanSet));
            optionSets.Add(booleanColumn, booleanSet);
            // The extra State column is never registered, so it has no entry in optionSets and is
            // absent from the parsed columns.
            var table = ParserTests.Parse(Table(industry, tags, active, Choice<EnumAttributeMetadata>("unregistered", AttributeTypeCode.State, "x")), new List<string>(), optionSets: optionSets);

            // Registered[0] is industrycode, Registered[1] is tags and Registered[2] is the
            // boolean, matching the order of the registration calls above.
            var registered = document.Registered[0];
            Assert.Equal(("account_industrycode", "industrycode label", "industrycode", "account", "PicklistType"), (registered.InvariantName, registered.Name, registered.RelatedColumnInvariantName, registered.RelatedEntityName, registered.TypeName));
            // A missing label falls back to the option value written as text.
            Assert.Equal(new Dictionary<int, string> { { 1, "Retail" }, { 2, "2" } }, registered.Options);
            // The boolean options map 1 to the true label and 0 to the false label.
            Assert.Equal(new Dictionary<int, string> { { 1, "Yes" }, { 0, "No" } }, document.Registered[2].Options);
            Assert.True(document.Registered[2].IsBoolean);
            Assert.Equal(new[] { "accountid", "industrycode", "tags", "isactive" }, table.Columns.Select(c => c.Name));
            // Skip(1) passes over the primary key column. Each registered choice column becomes an
            // option set column.
            Assert.All(table.Columns.Skip(1), c => Assert.IsType<CdsOptionSetColumnDefinition>(c));
            Assert.Equal("L", ParserTests.TypeOf(table, "industrycode"));
            // The multi-select column is a table whose Value field holds the option set type,
            // where the single choice is the bare type.
            Assert.Equal("*[Value:L]", ParserTests.TypeOf(table, "tags"));
            var industryType = (CdsOptionSetTypeDefinition)table.Columns[1].Type;
            // Title carries the option set's invariant name, while DisplayName takes the
            // registered display name.
            Assert.Equal(("account_industrycode", "industrycode label", false), (industryType.Title, industryType.DisplayName, industryType.IsBoolean));
            Assert.True(((CdsOptionSetTypeDefinition)table.Columns[3].Type).IsBoolean);
            // With isHidden set, the choice column is left out and only the primary key remains.
            Assert.Equal(new[] { "accountid" }, ParserTests.Parse(Table(industry), new List<string>(), optionSets: optionSets, isHidden: true).Columns.Select(c => c.Name));
        }

        [Fact]
        public void BooleanRegistration_UsesTrueAndFalseWhenTheSetHasNoOptions()
        {
            var document = new OptionSetDocument();

            // Both labels are null, so the set has neither a true nor a false option.
            CdsOptionSetRegisterer.TryRegisterParsedBooleanOptionSet(document, Boolean("donotcall", null, null), "account", "ds", out _, out _);

            // Without options the boolean set falls back to the labels True and False, with 1 and
            // 0 as their values.
            Assert.Equal(new Dictionary<int, string> { { 1, "True" }, { 0, "False" } }, document.Registered.Single().Options);
        }

        [Fact]
        public void Registration_NamesGlobalAndUnnamedSets()
        {
            var document = new OptionSetDocument();
            var global = Choice<EnumAttributeMetadata>("category", AttributeTypeCode.Picklist, "cr_category");
            // A global set takes its own display name as Name, and its logical name equals its
            // invariant name.
            global.OptionSet.IsGlobal = true;
            global.OptionSet.DisplayName = Label("Category set");
            var globalWithoutLabel = Choice<EnumAttributeMetadata>("kind", AttributeTypeCode.Picklist, "cr_kind");
            globalWithoutLabel.OptionSet.IsGlobal = true;
            // With a blank set label and no column display name, the registered Name falls back to
            // the column's logical name, and IsGlobal comes out false even though the set is
            // global.
            globalWithoutLabel.OptionSet.DisplayName = Label(" ");
            globalWithoutLabel.DisplayName = null;
            // With a null option set name, the invariant name falls back to the column's metadata
            // id as a string.
            var unnamed = Choice<EnumAttributeMetadata>("statecode", AttributeTypeCode.State, null);

            foreach (var column in new[] { global, globalWithoutLabel, unnamed })
            {
                CdsOptionSetRegisterer.TryRegisterParsedOptionSet(document, column, "account", "ds", out _, out _);
            }

            Assert.Equal(("cr_category", "Category set", true, "cr_category"), (document.Registered[0].InvariantName, document.Registered[0].Name, document.Registered[0].IsGlobal, document.Registered[0].LogicalName));
            // The set's own metadata id is kept separately as OptionSetMetadataId.
            Assert.Equal(global.OptionSet.MetadataId.ToString(), document.Registered[0].OptionSetMetadataId);
            Assert.Equal(("kind", false), (document.Registered[1].Name, document.Registered[1].IsGlobal));
            Assert.Equal(unnamed.MetadataId.ToString(), document.Registered[2].InvariantName);
        }
    }
}
