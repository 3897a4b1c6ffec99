using System.Collections.Generic;
using System.Linq;
using Microsoft.AppMagic.Authoring.Importers.DataDescription;
using Microsoft.AppMagic.Authoring.Importers.ServiceConfig;
using Microsoft.PowerFx.Core.Entities;
using Microsoft.PowerFx.Dataverse.Parser.Importers.DataDescription;
using Microsoft.Xrm.Sdk.Metadata;
using Xunit;
using static MetadataParser.Tests.Meta;

namespace MetadataParser.Tests
{
    public class ParserTests
    {
        private static CdsTableDefinition Parse(Microsoft.AppMagic.Authoring.CdsService.CdsEntityMetadata table, List<string> errors, CdsTableOptions options = null, IDictionary<string, IExternalOptionSet> optionSets = null, bool numberIsFloat = true)
        {
            return DataverseEntityDefinitionParser.ParseTable("ds", "Accounts", table, options ?? Options(), optionSets ?? new Dictionary<string, IExternalOptionSet>(), errors, numberIsFloat);
        }

        private static string TypeOf(CdsTableDefinition table, string column) =>
            table.Columns.Single(c => c.Name == column).Type.GetRuntimeType().ComputeDType(2).DType.ToString();

        [Fact]
        public void ParseTable_TypesColumnsAndKeepsTableNames()
        {
            var name = Column<StringAttributeMetadata>("name", AttributeTypeCode.String);
            name.MaxLength = 100;
            var count = Column<IntegerAttributeMetadata>("count", AttributeTypeCode.Integer);
            var contact = Column<LookupAttributeMetadata>("primarycontactid", AttributeTypeCode.Lookup);
            contact.Targets = new[] { "contact" };
            var metadata = Table(name, count, contact);
            metadata.ManyToOneRelationships = new[] { ManyToOne("primarycontactid", "contact", "primarycontact") };
            var errors = new List<string>();

            var table = Parse(metadata, errors, Options(("contact", "Contacts")));

            Assert.Empty(errors);
            Assert.Equal("Accounts", table.Context.DisplayName);
            Assert.Equal("accounts", table.Context.EntitySetName);
            Assert.Equal("accountid", table.PrimaryKeyColumn);
            Assert.Equal(new[] { "accountid", "name", "count", "primarycontact" }, table.Columns.Select(c => c.Name));
            Assert.Equal("s", TypeOf(table, "name"));
            Assert.Equal("n", TypeOf(table, "count"));
            Assert.Equal(CdsColumnType.Lookup, table.Columns.Single(c => c.Name == "primarycontact").ColumnType);
            Assert.Equal("*[accountid:g, name:s, count:n, primarycontact:!<contact>]", table.GetRuntimeType().ComputeDType(2).DType.ToString());
        }
    }
}
