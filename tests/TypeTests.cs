/*
 * Checks how WADL data types and JSON type definitions become Power Fx DTypes, comparing the
 * ComputeDType output as schema strings. Definitions are built directly, turned into runtime types
 * with GetRuntimeType, and computed at a chosen depth. The tests cover the PFxV1Semantics switch,
 * depth cut-offs with their truncation flag, lazy loading of a self-referencing record, row types
 * of parsed tables, and navigation types. PFxV1Semantics is a shared static, so the test that
 * changes it restores it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppMagic.Authoring.Importers.ServiceConfig;
using Microsoft.PowerFx.Core.Types;
using Microsoft.PowerFx.Core.Utils;
using Microsoft.Xrm.Sdk.Metadata;
using Xunit;
using DateTimeBehavior = Microsoft.AppMagic.Authoring.Importers.ServiceConfig.DateTimeBehavior;
using DateTimeFormat = Microsoft.AppMagic.Authoring.Importers.ServiceConfig.DateTimeFormat;
using static MetadataParser.Tests.Meta;

namespace MetadataParser.Tests
{
    public class TypeTests
    {
        /// <summary>
        /// Each property gets its argument index as its position and is wrapped in an InlinedType.
        /// The remaining constructor arguments are null, TypeFlag.None or false.
        /// </summary>
        internal static JsonObjectTypeDefinition Object(params (string Name, IJsonDataTypeDefinition Type)[] properties) =>
            new JsonObjectTypeDefinition(properties.Select((p, i) => (p, i)).ToDictionary(x => x.p.Name, x => new JsonObjectPropertyDefinition(x.i, new InlinedType(x.p.Type))), null, null, null, null, TypeFlag.None, false, false);

        internal static JsonStringTypeDefinition Text() => new JsonStringTypeDefinition(null, WadlDType.String);

        /// <summary>
        /// Reduces a definition to its DType schema string, computed at depth 5 unless another
        /// depth is given.
        /// </summary>
        private static string Schema(IJsonDataTypeDefinition definition, int depth = 5) => definition.GetRuntimeType().ComputeDType(depth).DType.ToString();

        [Fact]
        public void WadlTypes_AgreeAsKindTypeAndSchema()
        {
            // Runs the checks under both settings. The finally block puts the static back to false
            // even when an assertion fails, so other tests see the default.
            foreach (var pfxV1 in new[] { false, true })
            {
                WadlExtensions.PFxV1Semantics = pfxV1;
                try
                {
                    // For every WADL type, the kind, the DType and the schema string must agree
                    // with one another.
                    foreach (var wadl in Enum.GetValues<WadlDType>())
                    {
                        Assert.Equal(wadl.ToDKind(), wadl.ToDType().Kind);
                        Assert.Equal(wadl.ToDType().ToString(), wadl.ToDTypeSchema());
                    }

                    // Hyperlink and Currency are expected to give different schema strings under
                    // each setting.
                    Assert.Equal(pfxV1 ? ("s", "n") : ("h", "$"), (WadlDType.Hyperlink.ToDTypeSchema(), WadlDType.Currency.ToDTypeSchema()));
                }
                finally
                {
                    WadlExtensions.PFxV1Semantics = false;
                }
            }

            // These checks run after the flag is back to false.
            Assert.Equal(("i", "m", "o"), (WadlDType.ImageUrl.ToDTypeSchema(), WadlDType.MediaUrl.ToDTypeSchema(), WadlDType.BlobUrl.ToDTypeSchema()));
        }

        [Fact]
        public void PrimitiveDefinitions_ComputeTheTypeOfTheirDataType()
        {
            // The joined string below holds one schema per definition, space-separated and in this
            // order, so reordering this list means updating that string.
            var definitions = new IJsonDataTypeDefinition[]
            {
                new JsonNumberTypeDefinition(null, WadlDType.Currency),
                new JsonDecimalTypeDefinition(null),
                new JsonGuidTypeDefinition(),
                new JsonDateStringTypeDefinition(),
                new JsonDateTimeStringTypeDefinition(DateTimeFormat.Iso8601Datetime, DateTimeBehavior.NoTimeZone),
                new JsonDateTimeStringTypeDefinition(DateTimeFormat.Iso8601ExtendedUtc, DateTimeBehavior.UserLocal),
                new JsonUriTypeDefinition(),
                new JsonUriTypeDefinition(MediaKind.Image),
                new JsonUriTypeDefinition(MediaKind.Audio),
                new Base64TTypeDefinition(null, TypeFlag.None),
                new Base64TTypeDefinition(MediaKind.Document, TypeFlag.None),
                new Base64TTypeDefinition(MediaKind.None, TypeFlag.None),
                new BlobTTypeDefinition(WadlDType.Blob),
                new JsonUntypedObjectTypeDefinition(),
            };

            Assert.Equal("$ w g D Z d h i m o m i o O", string.Join(" ", definitions.Select(d => Schema(d))));
        }

        [Fact]
        public void ObjectsAndArrays_AreCutAtTheDepthAndMarkedTruncated()
        {
            // Two nested record levels. Depth 2 keeps field x, depth 1 keeps inner but leaves it
            // empty, and depth 0 leaves the outer record empty. Each cut sets IsTruncated.
            var outer = Object(("inner", Object(("x", Text()))));
            var array = new JsonArrayTypeDefinition(new InlinedType(Object(("x", Text()))));

            DTypeInfo At(IJsonDataTypeDefinition definition, int depth) => definition.GetRuntimeType().ComputeDType(depth);

            Assert.Equal(("![inner:![x:s]]", false), (At(outer, 2).DType.ToString(), At(outer, 2).IsTruncated));
            Assert.Equal(("![inner:![]]", true), (At(outer, 1).DType.ToString(), At(outer, 1).IsTruncated));
            Assert.Equal(("![]", true), (At(outer, 0).DType.ToString(), At(outer, 0).IsTruncated));
            // An empty record has nothing to cut, so even depth 0 does not report truncation.
            Assert.False(At(Object(), 0).IsTruncated);
            // The array's row record appears under a Value field. At depth 0 that row is dropped
            // and the result is marked truncated.
            Assert.Equal(("*[Value:![x:s]]", false), (At(array, 2).DType.ToString(), At(array, 2).IsTruncated));
            Assert.Equal(("*[]", true), (At(array, 0).DType.ToString(), At(array, 0).IsTruncated));
        }

        [Fact]
        public void LazyTypes_ResolveASelfReferenceOneLevelAtATime()
        {
            // The cycle is closed by hand. The self property is added after the record exists and
            // points at an InlinedType whose definition is then set to that same record.
            var self = new InlinedType(null);
            var record = Object(("name", Text()), ("self", null));
            record.Properties["self"] = new JsonObjectPropertyDefinition(1, self);
            self.TypeDefinition = record;
            var runtime = record.GetRuntimeType();

            // Eager computation at depth 2 unrolls the cycle twice and ends in an empty, truncated
            // record. Lazy computation gives a record whose fields are resolved only when read.
            var eager = runtime.ComputeDType(2);
            var lazy = runtime.ComputeDType(2, useLazyLoading: true).DType;
            // Even at depth 0, a lazily computed table of the self type still exposes a single row
            // field that is a record.
            var lazyTable = new JsonArrayTypeDefinition(self).GetRuntimeType().ComputeDType(0, useLazyLoading: true).DType;

            Assert.Equal(("![name:s, self:![name:s, self:![]]]", true), (eager.DType.ToString(), eager.IsTruncated));
            Assert.Equal(DKind.Record, lazy.Kind);
            var fields = lazy.GetNames(DPath.Root).ToArray();
            Assert.Equal(new[] { "name", "self" }, fields.Select(f => (string)f.Name));
            Assert.Equal(DKind.Record, fields[1].Type.Kind);
            // Reading through the lazy self field reaches the next level, whose first field
            // reports the same schema as name.
            Assert.Equal("s", fields[1].Type.GetNames(DPath.Root).First().Type.ToString());
            Assert.Equal(DKind.Table, lazyTable.Kind);
            Assert.Equal(DKind.Record, lazyTable.GetNames(DPath.Root).Single().Type.Kind);
        }

        [Fact]
        public void TableDefinition_TypesItsRowsAndLeavesHiddenColumnsOutWithExtendedMetadata()
        {
            // Parsed twice so that only the second result gets SupportsExtendedMetadata.
            var metadata = Table(Column<EntityNameAttributeMetadata>("activitytypecode", AttributeTypeCode.EntityName));
            var plain = ParserTests.Parse(metadata, new List<string>());
            var extended = ParserTests.Parse(metadata, new List<string>());
            extended.EntityType.SupportsExtendedMetadata = true;

            // Without extended metadata both columns appear in the row type. With it, the
            // EntityName column is left out.
            Assert.Equal("*[accountid:g, activitytypecode:s]", plain.GetRuntimeType().ComputeDType(2).DType.ToString());
            Assert.Equal("*[accountid:g]", extended.GetRuntimeType().ComputeDType(2).DType.ToString());
            Assert.Equal(DKind.CdsEntity, plain.EntityType.DKind);
        }

        [Fact]
        public void Navigations_KeepTheirExpandOrPolymorphicType()
        {
            // A single target gives an ExpandTable. Two targets give a PolymorphicExpandTable
            // whose PolymorphicInfo keeps the field list in the order given.
            var single = new CdsNavigationTypeDefinition("contacts", new[] { "contact" }, new List<string> { "contactid" }, true, TypeFlag.None, null, null, null, null);
            var polymorphic = new CdsNavigationTypeDefinition("_customerid_value", new[] { "account", "contact" }, new List<string> { "a", "c" }, false, TypeFlag.None, null, null, null, null);

            Assert.Equal((DKind.ExpandTable, "*<contact>"), (single.DKind, Schema(single)));
            Assert.Equal(DKind.PolymorphicExpandTable, polymorphic.DKind);
            Assert.Equal(new[] { "a", "c" }, polymorphic.GetRuntimeType().ComputeDType(5).DType.PolymorphicInfo.TargetFields);
        }
    }
}
