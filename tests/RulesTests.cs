/*
 * Tests the rules the parser applies to Xrm SDK attribute and relationship metadata: whether a
 * column counts as required, read-only, visible or calculated, and how the navigation helpers
 * validate relationships, map them and build referential constraint JSON. Each test builds columns
 * through the Meta builders, which start every column as a readable, creatable and updatable
 * string on the account table. It then changes one property per case, so each assertion isolates a
 * single rule.
 */
using System.Linq;
using Microsoft.AppMagic.Authoring.Importers.DataDescription;
using Microsoft.Xrm.Sdk.Metadata;
using Xunit;
using static MetadataParser.Tests.Meta;

namespace MetadataParser.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// Each call returns a fresh instance from Column, so a case that mutates its column never
        /// leaks into another case.
        /// </summary>
        private static AttributeMetadata Attribute(string name = "name") => Column<AttributeMetadata>(name, AttributeTypeCode.String);

        [Fact]
        public void IsRequired_FollowsRequiredLevelPrimaryIdAndOwnerOrCustomerType()
        {
            // Wraps the level in the managed property object that RequiredLevel holds, rather than
            // assigning the enum directly.
            AttributeMetadata WithLevel(AttributeRequiredLevel level)
            {
                var attribute = Attribute();
                attribute.RequiredLevel = new AttributeRequiredLevelManagedProperty { Value = level };
                return attribute;
            }

            var primaryId = Attribute();
            primaryId.IsPrimaryId = true;

            // A column with no RequiredLevel counts as optional. The primary id and the Owner and
            // Customer typed columns below are expected to be required even though none of them
            // sets a level.
            Assert.False(Attribute().IsRequired());
            Assert.False(WithLevel(AttributeRequiredLevel.None).IsRequired());
            Assert.True(WithLevel(AttributeRequiredLevel.ApplicationRequired).IsRequired());
            Assert.True(WithLevel(AttributeRequiredLevel.SystemRequired).IsRequired());
            Assert.True(primaryId.IsRequired());
            Assert.True(Column<AttributeMetadata>("ownerid", AttributeTypeCode.Owner).IsRequired());
            Assert.True(Column<AttributeMetadata>("customerid", AttributeTypeCode.Customer).IsRequired());
        }

        [Fact]
        public void IsReadOnly_FollowsSourceBaseCurrencyNameAndCreateUpdateFlags()
        {
            // SourceType is a plain int here, and the cases below expect 1 and 2 to make a column
            // read-only while 3 does not.
            AttributeMetadata WithSource(int source)
            {
                var attribute = Attribute();
                attribute.SourceType = source;
                return attribute;
            }

            // The base-currency flag alone decides this case: the plain revenue column below has
            // the same Money type without the flag and stays writable.
            var baseCurrency = Column<MoneyAttributeMetadata>("revenue_base", AttributeTypeCode.Money);
            baseCurrency.IsBaseCurrency = true;
            var createOnly = Attribute();
            createOnly.IsValidForUpdate = false;
            // Create is off and update is null, so neither write path is open and the column is
            // expected to be read-only. createOnly loses only update and still counts as writable.
            var neither = Attribute();
            neither.IsValidForCreate = false;
            neither.IsValidForUpdate = null;

            Assert.False(Attribute().IsReadOnly());
            Assert.True(WithSource(1).IsReadOnly());
            Assert.True(WithSource(2).IsReadOnly());
            Assert.False(WithSource(3).IsReadOnly());
            Assert.True(baseCurrency.IsReadOnly());
            Assert.False(Column<MoneyAttributeMetadata>("revenue", AttributeTypeCode.Money).IsReadOnly());
            // createdon is read-only by its name alone, even though Column sets all of its create
            // and update flags to true.
            Assert.True(Attribute("createdon").IsReadOnly());
            Assert.False(createOnly.IsReadOnly());
            Assert.True(neither.IsReadOnly());
        }

        [Fact]
        public void IsVisible_HidesLogicalOfReadDeprecatedAndDuplicateCheckColumns()
        {
            // Marks a column as logical and sets its type display name, the two properties the
            // logical-column cases vary.
            AttributeMetadata Logical(string name, string typeName = "StringType")
            {
                var attribute = Attribute(name);
                attribute.IsLogical = true;
                attribute.AttributeTypeName = new AttributeTypeDisplayName { Value = typeName };
                return attribute;
            }

            // On the owner table, the primary id stays visible while an ordinary column there is
            // hidden.
            var ownerTableId = Attribute("ownerid");
            ownerTableId.EntityLogicalName = "owner";
            ownerTableId.IsPrimaryId = true;
            var ownerTableName = Attribute("name");
            ownerTableName.EntityLogicalName = "owner";
            // A column with AttributeOf set is hidden unless its type name is ImageType, as
            // ofImage shows.
            var ofColumn = Attribute("parentidname");
            ofColumn.AttributeOf = "parentid";
            var ofImage = Attribute("entityimage");
            ofImage.AttributeOf = "entityimageid";
            ofImage.AttributeTypeName = AttributeTypeDisplayName.ImageType;
            var unreadable = Attribute();
            unreadable.IsValidForRead = null;
            var deprecated = Attribute();
            deprecated.DeprecatedVersion = "9.0";
            // The duplicate-check name is hidden in this casing on the Email entity. The
            // lower-case name on the default account table stays visible.
            var dupCheck = Attribute("MessageIdDupCheck");
            dupCheck.EntityLogicalName = "Email";

            Assert.True(Attribute().IsVisible());
            // Logical columns are judged by name: fullname is hidden, while address1_city and an
            // ImageType entityimage stay visible.
            Assert.False(Logical("fullname").IsVisible());
            Assert.True(Logical("address1_city").IsVisible());
            Assert.True(Logical("entityimage", "ImageType").IsVisible());
            Assert.True(ownerTableId.IsVisible());
            Assert.False(ownerTableName.IsVisible());
            Assert.False(ofColumn.IsVisible());
            Assert.True(ofImage.IsVisible());
            Assert.False(unreadable.IsVisible());
            Assert.False(deprecated.IsVisible());
            Assert.False(dupCheck.IsVisible());
            Assert.True(Attribute("messageiddupcheck").IsVisible());
        }

        [Fact]
        public void IsCalculated_CountsCalculatedAndFormulaButNotRollup()
        {
            // SourceType 0 through 3 line up pairwise with the expected flags, so only 1 and 3
            // count as calculated.
            Assert.Equal(new[] { false, true, false, true }, new[] { 0, 1, 2, 3 }.Select(source =>
            {
                var attribute = Attribute();
                attribute.SourceType = source;
                return attribute.IsCalculated();
            }));
        }

        [Fact]
        public void NavigationUtilities_ValidateRelationshipsAndMapThem()
        {
            // All the relationships share the referencing attribute customerid. polymorphic and
            // replaced both target contact, which makes them collide in the mapping.
            var valid = ManyToOne("customerid", "account", "customerid_account");
            var missingName = ManyToOne("customerid", "account", null);
            var polymorphic = ManyToOne("customerid", "contact", "customerid_contact");
            var replaced = ManyToOne("customerid", "contact", "replaced");
            // Every name and intersect attribute is filled so the first validity check passes. The
            // two intersect attributes are then cleared one at a time below, once with null and
            // once with an empty string.
            var manyToMany = new ManyToManyRelationshipMetadata { SchemaName = "s", Entity1LogicalName = "account", Entity1IntersectAttribute = "accountid", Entity1NavigationPropertyName = "a", Entity2NavigationPropertyName = "b", Entity2LogicalName = "lead", Entity2IntersectAttribute = "leadid" };

            // The mapping is keyed by referencing attribute, then by referenced entity. Of the two
            // contact entries, replaced comes later in the list and is the one expected to remain.
            var mapping = CdsNavigationUtilities.CreateRelationshipMetadataMapping(new[] { valid, polymorphic, replaced });

            // Customer, Lookup and Owner columns are expected to support navigation, and String
            // columns are not.
            Assert.Equal(new[] { true, true, true, false }, new[] { AttributeTypeCode.Customer, AttributeTypeCode.Lookup, AttributeTypeCode.Owner, AttributeTypeCode.String }.Select(CdsNavigationUtilities.SupportsNavigation));
            Assert.True(CdsNavigationUtilities.IsValidOneToManyRelationship(valid));
            // A null navigation property name makes the relationship invalid, and so does a null
            // relationship.
            Assert.False(CdsNavigationUtilities.IsValidOneToManyRelationship(missingName));
            Assert.False(CdsNavigationUtilities.IsValidOneToManyRelationship(null));
            Assert.True(CdsNavigationUtilities.IsValidManyToManyRelationship(manyToMany));
            manyToMany.Entity1IntersectAttribute = null;
            Assert.False(CdsNavigationUtilities.IsValidManyToManyRelationship(manyToMany));
            // Restores the first attribute so that the next assertion fails only because of the
            // empty second attribute.
            manyToMany.Entity1IntersectAttribute = "accountid";
            manyToMany.Entity2IntersectAttribute = "";
            Assert.False(CdsNavigationUtilities.IsValidManyToManyRelationship(manyToMany));
            // A null relationship list gives an empty mapping rather than an exception.
            Assert.Empty(CdsNavigationUtilities.CreateRelationshipMetadataMapping(null));
            Assert.Equal(new[] { "account", "contact" }, mapping["customerid"].Keys);
            Assert.Same(replaced, mapping["customerid"]["contact"]);
            // The referencing attribute becomes the key _parentid_value, which points to the
            // referenced property in a one-entry JSON object.
            Assert.Equal("{\"_parentid_value\":{\"referencedProperty\":\"accountid\"}}", CdsNavigationUtilities.GenerateReferentialConstraintsObject("parentid", "accountid"));
        }
    }
}
