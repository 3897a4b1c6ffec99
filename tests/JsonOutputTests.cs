/*
 * Checks how the type definitions, column capabilities and object display format serialize through
 * System.Text.Json. Each result is compared either as an exact JSON string or by single properties
 * read back with JsonDocument. The exact-string assertions fix both the property names and their
 * order, so renaming or reordering a serialized member breaks them. Nested definitions are written
 * inside wrapper objects, such as an inlined type under "type" and an array's element under
 * "items".
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using Microsoft.AppMagic.Authoring.Importers.DataDescription;
using Microsoft.AppMagic.Authoring.Importers.ServiceConfig;
using Microsoft.PowerFx.Dataverse.Parser.Importers.ServiceConfig;
using Xunit;
using static MetadataParser.Tests.TypeTests;

namespace MetadataParser.Tests
{
    public class JsonOutputTests
    {
        /// <summary>
        /// The declared type is the interface, yet the expected strings carry each concrete
        /// definition's own members and a deftype value.
        /// </summary>
        private static string Json(IJsonDataTypeDefinition definition) => JsonSerializer.Serialize(definition);

        [Fact]
        public void TypeDefinitions_WriteTheirDeftypeAndAttributedMembers()
        {
            // A single-target lookup with a referential-constraint string. The expected JSON
            // embeds that string as a raw object rather than a quoted string, and leaves out
            // targetFields and the false isArray flag.
            var lookup = new CdsNavigationTypeDefinition("parentid", new[] { "account" }, new List<string> { "accountid" }, false, TypeFlag.None, "{\"_parentid_value\":{\"referencedProperty\":\"accountid\"}}", "parentid", "contact", "contact_account");
            // A two-target lookup with null references. Its expected JSON carries isArray and
            // targetFields but neither referentialConstraints nor referencingFieldName.
            var polymorphic = new CdsNavigationTypeDefinition("_customerid_value", new[] { "account", "contact" }, new List<string> { "a", "c" }, true, TypeFlag.None, null, null, null, null);
            var optionSet = new CdsOptionSetTypeDefinition("ds", "account_kind", "Kind", false, "", new OptionSetInfo("account_kind", "Kind", "kind", "account", false, false, new Dictionary<int, string> { { 1, "A" } }, null, null, null), "PicklistType", TypeFlag.None);
            var array = new CdsArrayOptionSetTypeDefinition(new InlinedType(optionSet), "PicklistType");

            Assert.Equal("{\"dtype\":\"Image\",\"deftype\":\"Base64TType\"}", Json(new Base64TTypeDefinition(MediaKind.Image, TypeFlag.None)));
            Assert.Equal("{\"targets\":[\"account\"],\"referentialConstraints\":{\"_parentid_value\":{\"referencedProperty\":\"accountid\"}},\"referencingFieldName\":\"parentid\",\"deftype\":\"CdsNavigation\"}", Json(lookup));
            Assert.Equal("{\"isArray\":true,\"targetFields\":[\"a\",\"c\"],\"targets\":[\"account\",\"contact\"],\"deftype\":\"CdsNavigation\"}", Json(polymorphic));
            // The option set is checked property by property, so extra members or their order do
            // not affect this assertion. Integer option keys become JSON property names, hence the
            // lookup by "1".
            var optionSetJson = JsonDocument.Parse(Json(optionSet)).RootElement;
            Assert.Equal(("account_kind", "PicklistType", "ds", "A", "CdsOptionSet"), (optionSetJson.GetProperty("name").GetString(), optionSetJson.GetProperty("optionSetType").GetString(), optionSetJson.GetProperty("boundDataSet").GetString(), optionSetJson.GetProperty("optionValues").GetProperty("1").GetString(), optionSetJson.GetProperty("deftype").GetString()));
            var arrayJson = JsonDocument.Parse(Json(array)).RootElement;
            // The array wraps its element as items.type, so the element's deftype is read two
            // levels down.
            Assert.Equal(("CdsArrayOptionSet", "CdsOptionSet"), (arrayJson.GetProperty("deftype").GetString(), arrayJson.GetProperty("items").GetProperty("type").GetProperty("deftype").GetString()));
            // An object writes each property with its order index and a doubly nested type, plus
            // additionalProperties false. The string's MinLength and MaxLength appear as null
            // rather than being left out.
            Assert.Equal("{\"properties\":{\"x\":{\"order\":0,\"type\":{\"type\":{\"MinLength\":null,\"MaxLength\":null,\"dtype\":\"String\"}}}},\"additionalProperties\":false}", Json(Object(("x", Text()))));
        }

        [Fact]
        public void ColumnCapabilities_WriteTheirChildrenUnderProperties()
        {
            // A leaf definition whose null isChoice is left out of its capabilities object in the
            // expected JSON.
            var leaf = new ColumnCapabilities(new ColumnCapabilitiesDefinition(new[] { "eq" }, "alias", null));
            var complex = new ComplexColumnCapabilties();
            complex.AddColumnCapability("city", leaf);
            // The root sets only isChoice, so its capabilities object holds just that field, while
            // the children nest under properties.
            var root = new ColumnCapabilities(new ColumnCapabilitiesDefinition(null, null, false));
            root.AddColumnCapability("address", complex);

            // Serialized as the base type ColumnCapabilitiesBase, yet both the nested properties
            // and the capabilities objects still appear.
            Assert.Equal(
                "{\"properties\":{\"address\":{\"properties\":{\"city\":{\"capabilities\":{\"filterFunctions\":[\"eq\"],\"queryAlias\":\"alias\"}}}}},\"capabilities\":{\"isChoice\":false}}",
                JsonSerializer.Serialize<ColumnCapabilitiesBase>(root));
            // With a null definition nothing is written, not even an empty capabilities object.
            Assert.Equal("{}", JsonSerializer.Serialize(new ColumnCapabilities(null)));
            // Adding a second child under a name already used throws ArgumentException instead of
            // replacing the first child.
            Assert.Throws<ArgumentException>(() => complex.AddColumnCapability("city", leaf));
        }

        [Fact]
        public void ObjectDisplayFormat_WritesOnlyPresentValuesAndCannotBeRead()
        {
            // In the expected JSON both nulls and the empty string array are absent, while the
            // empty thumbnail string is kept.
            var format = new ObjectDisplayFormat("name", null, "", new[] { "name", "city" }, new string[0], null);

            Assert.Equal("{\"titleProperty\":\"name\",\"thumbnailProperty\":\"\",\"propertiesDisplayOrder\":[\"name\",\"city\"]}", JsonSerializer.Serialize(format));
            // A null display format yields null rather than an empty format object.
            Assert.Null(ObjectDisplayFormat.FromCdsDisplayFormat(null));
            // Reading is rejected with NotSupportedException, so this type only goes one way
            // through JSON.
            Assert.Throws<NotSupportedException>(() => JsonSerializer.Deserialize<ObjectDisplayFormat>("{}"));
        }
    }
}
