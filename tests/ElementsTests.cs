/*
 * Builds small metadata objects by hand and asserts on their results. A shared helper makes one
 * account table with two key-flagged columns, a polymorphic owner column, an option-set column, an
 * attachments column and two navigations, which the first test probes for select, expand and keys.
 * Other tests cover property order per control, equality and cloning of polymorphic and expand
 * info, their debug JSON, and XSD datatype names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;
using Microsoft.AppMagic;
using Microsoft.AppMagic.Authoring;
using Microsoft.AppMagic.Authoring.DataToControls;
using Microsoft.AppMagic.Common;
using Microsoft.PowerFx.Core.Entities;
using Microsoft.PowerFx.Core.Types;
using Microsoft.PowerFx.Core.Utils;
using Xunit;

namespace MetadataParser.Tests
{
    public class ElementsTests
    {
        private sealed class DataSource : IExternalDataSource
        {
        }

        /// <summary>
        /// Polymorphic owner type with two target tables, both reached through the field name
        /// ownerid, under the parent _ownerid_value. It types the _ownerid_value column below, so
        /// expands naming that parent can be tested.
        /// </summary>
        private static readonly DType Owner = DType.CreatePolymorphicType(new PolymorphicInfo(new[] { "systemuser", "team" }, new[] { "ownerid", "ownerid" }, "_ownerid_value", false));

        private static TableMetadata Table()
        {
            var columns = new[]
            {
                new ColumnMetadata("accountid", DType.Guid, isKey: true),
                new ColumnMetadata("57dfb1b5-7d79-4046-a4da-fd831d5befe1-KeyId", DType.Guid, isKey: true),
                new ColumnMetadata("name", DType.String),
                new ColumnMetadata("_ownerid_value", Owner),
                new ColumnMetadata("industrycode", DType.CreateOptionSetValueType(null)),
                new ColumnMetadata("{Attachments}", DType.CreateAttachmentType(DType.EmptyTable)),
            };
            // One single-valued navigation and one built with isArray: true; the test below
            // expects only the first to be selectable.
            var navigations = new List<NavigationMetadata>
            {
                new NavigationMetadata("parentaccountid", "Parent", "account", new List<string> { "parentaccountid" }, DType.EmptyRecord, null, false),
                new NavigationMetadata("contacts", "Contacts", "contact", new List<string>(), DType.EmptyTable, null, true, isArray: true),
            };
            return new TableMetadata("account", "Accounts", null, false, columns, navigations, null);
        }

        [Fact]
        public void TableMetadata_ChecksSelectExpandAndKeyColumns()
        {
            var table = Table();

            // Expected per name: a plain column and the single navigation are selectable, while
            // the array navigation, the attachments column and a name not in the table are not.
            Assert.Equal(new[] { true, true, false, false, false }, new[] { "name", "parentaccountid", "contacts", "{Attachments}", "unknown" }.Select(table.CanIncludeSelect));
            Assert.True(table.CanIncludeExpand(new ExpandInfo("account", "parentaccountid", false)));
            Assert.True(table.CanIncludeExpand(new ExpandInfo("contact", "contacts", true)));
            // Expands that name the polymorphic parent are judged against the owner info: ownerid
            // to systemuser and owningteam to team pass, while createdby to team fails.
            Assert.True(table.CanIncludeExpand(new ExpandInfo("systemuser", "ownerid", false, "_ownerid_value")));
            Assert.True(table.CanIncludeExpand(new ExpandInfo("team", "owningteam", false, "_ownerid_value")));
            Assert.False(table.CanIncludeExpand(new ExpandInfo("team", "createdby", false, "_ownerid_value")));
            Assert.False(table.CanIncludeExpand(new ExpandInfo("x", "industrycode", false)));
            Assert.False(table.CanIncludeExpand(new ExpandInfo("x", "name", false)));
            Assert.False(table.CanIncludeExpand(new ExpandInfo("x", "unknown", false)));
            // Two columns are flagged isKey, yet only accountid is expected as a key column.
            Assert.Equal(new[] { "accountid" }, table.KeyColumns);
            Assert.Equal("name", table["name"].Name);
            Assert.Throws<KeyNotFoundException>(() => table["unknown"]);
            Assert.False(table.TryGetColumn("unknown", out _));
            Assert.False(new TableMetadata("t", "T", null, false, new ColumnMetadata[0], null, null).CanIncludeSelect("contacts"));
        }

        [Fact]
        public void DisplayFormat_OrdersPropertiesForEachControl()
        {
            var columns = new[] { "a", "b", "c" }.Select(n => new ColumnMetadata(n, DType.String)).ToArray();
            var schema = DType.CreateTable(columns.Select(c => new TypedName(c.Type, new DName(c.Name))).ToArray());
            // Of the list arguments, the one holding c leads for form and formViewer, and the one
            // holding b leads for gallery. The remaining schema fields follow in schema order,
            // giving b,a,c and c,a,b.
            var format = new DisplayFormatMetadata(columns, "a", null, null, new[] { "c" }, new[] { "b" }, new string[0]);

            string Order(string control) => string.Join(",", format.GetOrderedProperties(control, schema).Select(p => (string)p.Name));

            // Control names match case-sensitively: Gallery gets nothing, as do dataGrid and an
            // unknown control.
            Assert.Equal(("b,a,c", "c,a,b", "c,a,b", "", "", ""), (Order("gallery"), Order("form"), Order("formViewer"), Order("dataGrid"), Order("Gallery"), Order("other")));
            // With the explicit order c, x, c, a, the repeated c appears once and x is dropped as
            // not in the schema. b, which was not named, is added at the end.
            Assert.Equal("c,a,b", string.Join(",", format.GetOrderedProperties(new[] { "c", "x", "c", "a" }, schema).Select(p => (string)p.Name)));
            Assert.Equal("galleryTemplate", DataverseUtils.GetTemplateNameForControlName("gallery"));
        }

        [Fact]
        public void PolymorphicInfo_ExpandsEachTargetAndClonesItsExpands()
        {
            var info = new PolymorphicInfo(new[] { "systemuser", "team", "account" }, new[] { "ownerid", "ownerid", "parentid" }, "_ownerid_value", false);
            var source = new DataSource();
            ((ExpandInfo)info.TryGetExpandInfo("team")).UpdateEntityInfo(source, "accounts");
            var clone = (PolymorphicInfo)info.Clone();

            Assert.Equal(new[] { "owninguser", "owningteam", "parentid" }, info.Expands.Select(e => e.Name));
            Assert.All(info.Expands, e => Assert.Equal("_ownerid_value", e.PolymorphicParent));
            Assert.Null(info.TryGetExpandInfo("contact"));
            Assert.NotSame(info.TryGetExpandInfo("team"), clone.TryGetExpandInfo("team"));
            Assert.True(((ExpandInfo)info.TryGetExpandInfo("team")).Equals((ExpandInfo)clone.TryGetExpandInfo("team")));
            Assert.True(info.Equals(info));
            Assert.True(info.Equals(clone));
            Assert.True(new PolymorphicInfo(info.TargetTables, info.TargetFields, "_ownerid_value", false).Equals(new PolymorphicInfo(info.TargetTables, info.TargetFields, "_ownerid_value", false)));
            // Two fresh infos are equal, but info is not equal to a fresh one. The only difference
            // is the UpdateEntityInfo call, so that update counts toward equality.
            Assert.False(info.Equals(new PolymorphicInfo(info.TargetTables, info.TargetFields, "_ownerid_value", false)));
            Assert.False(info.Equals(new PolymorphicInfo(info.TargetTables, info.TargetFields, "other", false)));
            Assert.False(info.Equals(new PolymorphicInfo(info.TargetTables, new[] { "ownerid", "ownerid", "x" }, "_ownerid_value", false)));
            Assert.False(info.Equals(null));
            Assert.Equal("{\"name\":\"_ownerid_value\",\"tables\":\"systemuser,team,account\",\"fields\":\"ownerid,ownerid,parentid\"}", info.ToDebugString());
        }

        [Fact]
        public void ExpandInfo_ComparesNameTablePathAndSource()
        {
            var source = new DataSource();
            ExpandInfo Expand(string name, string path, IExternalDataSource dataSource = null)
            {
                var expand = new ExpandInfo("account", name, false);
                expand.UpdateEntityInfo(dataSource ?? source, path);
                return expand;
            }

            Assert.True(Expand("parentid", "contacts").Equals(Expand("parentid", "contacts")));
            Assert.False(Expand("parentid", "contacts").Equals(Expand("parentid", "leads")));
            // A different DataSource instance with the same path is unequal, so the source takes
            // part in equality by instance.
            Assert.False(Expand("parentid", "contacts").Equals(Expand("parentid", "contacts", new DataSource())));
            Assert.False(Expand("parentid", "contacts").Equals(Expand("other", "contacts")));
            Assert.False(Expand("parentid", "contacts").Equals(null));
            Assert.Equal("{\"name\":\"parentid\",\"identity\":\"account\",\"isTable\":false}", Expand("parentid", "contacts").ToDebugString());
        }

        [Fact]
        public void XsdNames_KnowTheirDatatypes()
        {
            Assert.True(XsdXNames.IsNumericDatatype(XsdXNames.LongDatatype));
            Assert.False(XsdXNames.IsNumericDatatype(XsdXNames.StringDatatype));
            Assert.True(XsdXNames.IsXsdDatatype(XsdXNames.AnyUriDatatype));
            // short is in the XSD namespace yet is not recognized, and string under another
            // namespace is refused, so both namespace and local name count.
            Assert.False(XsdXNames.IsXsdDatatype(XsdXNames.Namespace + "short"));
            Assert.False(XsdXNames.IsXsdDatatype(XName.Get("string", "urn:other")));
        }
    }
}
