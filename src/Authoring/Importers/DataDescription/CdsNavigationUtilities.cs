/*
 * Supports navigation between CDS records by deciding which attribute types point at other records
 * and which relationship definitions are complete enough to use. It also indexes one-to-many
 * relationships by referencing attribute and then by referenced entity, and writes a
 * referential-constraint JSON string that ties a lookup's value property to a target attribute.
 * Every method is static and keeps no state, so each can be called on its own.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Metadata;

namespace Microsoft.AppMagic.Authoring.Importers.DataDescription
{
    internal sealed class CdsNavigationUtilities
    {
        /// <summary>
        /// Only the Customer, Lookup and Owner types count as navigable, since these reference
        /// other records.
        /// </summary>
        internal static bool SupportsNavigation(AttributeTypeCode typeCode)
        {
            return
                typeCode == AttributeTypeCode.Customer ||
                typeCode == AttributeTypeCode.Lookup ||
                typeCode == AttributeTypeCode.Owner;
        }

        /// <summary>
        /// Valid only when the relationship is not null and all seven name fields are non-empty; a
        /// single empty intersect attribute rejects the whole relationship.
        /// </summary>
        internal static bool IsValidManyToManyRelationship(ManyToManyRelationshipMetadata relationship)
        {
            return relationship != null &&
                   !string.IsNullOrEmpty(relationship.Entity1NavigationPropertyName) &&
                   !string.IsNullOrEmpty(relationship.Entity2NavigationPropertyName) &&
                   !string.IsNullOrEmpty(relationship.SchemaName) &&
                   !string.IsNullOrEmpty(relationship.Entity1LogicalName) &&
                   !string.IsNullOrEmpty(relationship.Entity1IntersectAttribute) &&
                   !string.IsNullOrEmpty(relationship.Entity2LogicalName) &&
                   !string.IsNullOrEmpty(relationship.Entity2IntersectAttribute);
        }

        internal static bool IsValidOneToManyRelationship(OneToManyRelationshipMetadata relationship)
        {
            return relationship != null &&
                   !string.IsNullOrEmpty(relationship.ReferencedEntityNavigationPropertyName) &&
                   !string.IsNullOrEmpty(relationship.ReferencingEntityNavigationPropertyName) &&
                   !string.IsNullOrEmpty(relationship.SchemaName) &&
                   !string.IsNullOrEmpty(relationship.ReferencingEntity) &&
                   !string.IsNullOrEmpty(relationship.ReferencedEntity);
        }

        /// <summary>
        /// A null array gives an empty map. Entries with the same referencing attribute and
        /// referenced entity overwrite earlier ones, so the last one wins. Example:
        /// parentid→account and parentid→contact give mapping["parentid"] with the keys account and
        /// contact.
        /// </summary>
        internal static Dictionary<string, Dictionary<string, OneToManyRelationshipMetadata>> CreateRelationshipMetadataMapping(OneToManyRelationshipMetadata[] metadata)
        {
            Dictionary<string, Dictionary<string, OneToManyRelationshipMetadata>> mapping = new Dictionary<string, Dictionary<string, OneToManyRelationshipMetadata>>();

            if (metadata == null)
            {
                return mapping;
            }

            foreach (OneToManyRelationshipMetadata relationship in metadata)
            {
                if (!mapping.ContainsKey(relationship.ReferencingAttribute))
                {
                    mapping[relationship.ReferencingAttribute] = new Dictionary<string, OneToManyRelationshipMetadata>();
                }

                mapping[relationship.ReferencingAttribute][relationship.ReferencedEntity] = relationship;
            }

            return mapping;
        }

        /// <summary>
        /// Example: ("parentcustomerid", "accountid") serializes to
        /// {"_parentcustomerid_value":{"referencedProperty":"accountid"}}; the key wraps the base
        /// name in a leading underscore and a "_value" suffix.
        /// </summary>
        internal static string GenerateReferentialConstraintsObject(string baseAttributeName, string targetAttributeName)
        {
            var constraint = new Dictionary<string, Dictionary<string, string>>();
            constraint["_" + baseAttributeName + "_value"] = new Dictionary<string, string>
             {
                {
                    "referencedProperty", targetAttributeName
                }
             };
            return JsonSerializer.Serialize(constraint);
        }
    }
}
