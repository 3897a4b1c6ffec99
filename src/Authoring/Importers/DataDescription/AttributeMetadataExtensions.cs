/*
 * Decides, for the data-description importer, whether a CDS attribute counts as required,
 * read-only, visible or calculated. Each method reads only the AttributeMetadata it extends and
 * two fixed name sets, so the methods share no changing state and can be called in any order.
 * IsReadOnly is built from several tests: source type, the primary-id flag, base-currency money, a
 * fixed name list, and the two private create/update checks. IsVisible and IsCalculated reuse the
 * same source-type enum and name sets rather than any cached results.
 */
using Microsoft.Xrm.Sdk.Metadata;

using System.Collections.Generic;
using System;

namespace Microsoft.AppMagic.Authoring.Importers.DataDescription
{
    /// <summary>
    /// Contains extension methods for <see cref="AttributeMetadata"/>.
    /// </summary>
    internal static class AttributeMetadataExtensions
    {
        /// <summary>
        /// Mirrors the integer codes found in AttributeMetadata.SourceType; IsReadOnly and
        /// IsCalculated cast members to int to compare, so these explicit values must match the
        /// codes the metadata carries.
        /// </summary>
        internal enum AttributeDataSourceType
        {
            Persistent = 0,
            Calculated = 1,
            Rollup = 2,
            PowerFx = 3,
        }

        /// <summary>
        /// Address columns that IsVisible keeps even when the attribute is flagged as logical; the
        /// HashSet uses the default comparer, so a name must match exactly, including case.
        /// </summary>
        private static readonly ICollection<string> VisibleAddressAttributes =
            new HashSet<string>
            {
                "address1_addresstypecode",
                "address1_city",
                "address1_composite",
                "address1_country",
                "address1_county",
                "address1_fax",
                "address1_latitude",
                "address1_line1",
                "address1_line2",
                "address1_line3",
                "address1_longitude",
                "address1_postalcode",
                "address1_postofficebox",
                "address1_primarycontactname",
                "address1_stateorprovince",
                "address1_telephone1",
                "address1_telephone2",
                "address1_telephone3",
                "address1_freighttermscode",
                "address1_name",
                "address1_shippingmethodcode",
                "address1_upszone",
                "address1_utcoffset",
                "address2_addresstypecode",
                "address2_city",
                "address2_composite",
                "address2_country",
                "address2_county",
                "address2_fax",
                "address2_latitude",
                "address2_line1",
                "address2_line2",
                "address2_line3",
                "address2_longitude",
                "address2_postalcode",
                "address2_postofficebox",
                "address2_primarycontactname",
                "address2_stateorprovince",
                "address2_telephone1",
                "address2_telephone2",
                "address2_telephone3",
                "address2_freighttermscode",
                "address2_name",
                "address2_shippingmethodcode",
                "address2_upszone",
                "address2_utcoffset",
                "address3_addresstypecode",
                "address3_city",
                "address3_composite",
                "address3_country",
                "address3_county",
                "address3_fax",
                "address3_latitude",
                "address3_line1",
                "address3_line2",
                "address3_line3",
                "address3_longitude",
                "address3_postalcode",
                "address3_postofficebox",
                "address3_primarycontactname",
                "address3_stateorprovince",
                "address3_telephone1",
                "address3_telephone2",
                "address3_telephone3",
                "address3_freighttermscode",
                "address3_name",
                "address3_shippingmethodcode",
                "address3_upszone",
                "address3_utcoffset"
            };

        /// <summary>
        /// Names that IsReadOnly treats as read-only whatever their create/update flags say; the
        /// lookup is exact and case-sensitive.
        /// </summary>
        private static readonly ICollection<string> ReadOnlyAttributes =
            new HashSet<string>
            {
                "createdby",
                "createdon",
                "fullname",
                "modifiedon",
                "modifiedby",
                "ownerid",
                "ticketnumber"
            };

        /// <summary>
        /// Required when the required level is ApplicationRequired or SystemRequired, or the
        /// attribute is the primary id, or its type is Owner or Customer; a null RequiredLevel only
        /// skips the first two tests, so an Owner column with level None still returns true while a
        /// Lookup with level None returns false.
        /// </summary>
        public static bool IsRequired(this AttributeMetadata attributeMetadata)
        {
            return (attributeMetadata.RequiredLevel != null && attributeMetadata.RequiredLevel.Value == AttributeRequiredLevel.ApplicationRequired) ||
                   (attributeMetadata.RequiredLevel != null && attributeMetadata.RequiredLevel.Value == AttributeRequiredLevel.SystemRequired) ||
                   (attributeMetadata.IsPrimaryId == true) ||
                   (attributeMetadata.AttributeType == AttributeTypeCode.Owner) ||
                   (attributeMetadata.AttributeType == AttributeTypeCode.Customer);
        }

        public static bool IsReadOnly(this AttributeMetadata attributeMetadata)
        {
            // Tests run left to right and stop at the first true; the money cast is reached only
            // after AttributeType is confirmed as Money, and a null IsPrimaryId or IsBaseCurrency
            // counts as false. Example: IsValidForCreate false with IsValidForUpdate null makes
            // both private checks true, so the attribute is read-only, while create true with
            // update false does not trip the last test.
            return (attributeMetadata.IsPrimaryId == true) ||
                   (attributeMetadata.SourceType == (int)AttributeDataSourceType.Calculated) ||
                   (attributeMetadata.SourceType == (int)AttributeDataSourceType.Rollup) ||
                   (attributeMetadata.AttributeType == AttributeTypeCode.Money && ((MoneyAttributeMetadata)attributeMetadata).IsBaseCurrency == true) ||
                   ReadOnlyAttributes.Contains(attributeMetadata.LogicalName) ||
                   (attributeMetadata.IsInvalidForCreate() && attributeMetadata.IsInvalidForUpdate());
        }

        /// <summary>
        /// An attribute is invalid for create when the <code>IsValidForCreate</code> field is set to false or the returned value is null.
        /// </summary>
        private static bool IsInvalidForCreate(this AttributeMetadata attributeMetadata)
        {
            if (attributeMetadata.IsValidForCreate.HasValue)
            {
                return !attributeMetadata.IsValidForCreate.Value;
            }

            // Reached only when the flag is null; because IsReadOnly needs both create and update
            // to be invalid, a null on one side alone never makes an attribute read-only.
            return true;
        }

        /// <summary>
        /// An attribute is invalid for update when the <code>IsValidForUpdate</code> field is set to false or the returned value is null.
        /// </summary>
        private static bool IsInvalidForUpdate(this AttributeMetadata attributeMetadata)
        {
            if (attributeMetadata.IsValidForUpdate.HasValue)
            {
                return !attributeMetadata.IsValidForUpdate.Value;
            }

            return true;
        }

        /// <summary>
        /// Runs a chain of filters that each return false on the first match, so only an attribute
        /// passing all of them reaches true; the logical check runs before the owner-entity check,
        /// so a logical owner column is hidden even when it is the primary id unless it is an
        /// address or image column.
        /// </summary>
        public static bool IsVisible(this AttributeMetadata attributeMetadata)
        {
            // Logical attributes are hidden unless their name is in the address set or their type
            // name is ImageType.
            if (attributeMetadata.IsLogical == true &&
                !VisibleAddressAttributes.Contains(attributeMetadata.LogicalName) &&
                attributeMetadata.AttributeTypeName != AttributeTypeDisplayName.ImageType)
            {
                return false;
            }

            // On the owner entity only the primary id is shown, and this return skips every later
            // check, so read validity and deprecation are never tested there.
            if (attributeMetadata.EntityLogicalName == "owner")
            {
                return attributeMetadata.IsPrimaryId == true;
            }

            // Exclude attributes 'of' other system columns for e.g. exclude name, yomiName.
            // AttributeOf is null for any column which is not an 'of' type.
            // ImageType is excluded as it is of an 'Of' type, however we want to allow it through this filter.
            if (!string.IsNullOrEmpty(attributeMetadata.AttributeOf) &&
                attributeMetadata.AttributeTypeName != AttributeTypeDisplayName.ImageType)
            {
                return false;
            }

            // A null IsValidForRead counts as not readable.
            if (attributeMetadata.IsValidForRead != true)
            {
                return false;
            }

            // Any non-empty deprecated version hides the attribute.
            if (!string.IsNullOrEmpty(attributeMetadata.DeprecatedVersion))
            {
                return false;
            }

            // Both names are compared case-insensitively, so this hides one column on the email
            // entity only.
            if (attributeMetadata.LogicalName.Equals("messageiddupcheck", StringComparison.OrdinalIgnoreCase) &&
                attributeMetadata.EntityLogicalName.Equals("email", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Counts Calculated and PowerFx sources but not Rollup, whereas the source-type tests in
        /// IsReadOnly cover Calculated and Rollup but not PowerFx.
        /// </summary>
        public static bool IsCalculated(this AttributeMetadata attributeMetadata)
        {
            return attributeMetadata.SourceType == (int)AttributeDataSourceType.Calculated ||
                   attributeMetadata.SourceType == (int)AttributeDataSourceType.PowerFx;
        }
    }
}
