// Stand-in for the Dataverse SDK's metadata types (Microsoft.Xrm.Sdk.Metadata): plain settable
// holders and enums with only the members this library reads. The real SDK package is not used.
using System;
using System.Collections.Generic;

namespace Microsoft.Xrm.Sdk.Metadata
{
    /// <summary>
    /// In this stub the members take values 0 upward in this order, so BigInt is 0. In the SDK,
    /// Boolean is 0 and BigInt is 18, and PartyList and CalendarRules also exist, so numeric values
    /// do not carry over.
    /// </summary>
    public enum AttributeTypeCode
    {
        BigInt,
        Boolean,
        Customer,
        DateTime,
        Decimal,
        Double,
        EntityName,
        Integer,
        Lookup,
        ManagedProperty,
        Memo,
        Money,
        Owner,
        Picklist,
        State,
        Status,
        String,
        Uniqueidentifier,
        Virtual,
    }

    /// <summary>
    /// In the SDK, SystemRequired is 1 and ApplicationRequired is 2, the reverse of this stub, and
    /// Recommended also exists.
    /// </summary>
    public enum AttributeRequiredLevel
    {
        None,
        ApplicationRequired,
        SystemRequired,
    }

    /// <summary>
    /// In the SDK, Email is 0 and Text is 1, and further formats such as TickerSymbol and
    /// PhoneticGuide exist.
    /// </summary>
    public enum StringFormat
    {
        Text,
        TextArea,
        Email,
        Url,
        Phone,
    }

    public enum IntegerFormat
    {
        None,
    }

    public enum DateTimeFormat
    {
        DateOnly,
        DateAndTime,
    }

    /// <summary>
    /// The SDK's DateTimeBehavior is a class of named constants, not an enum, and it also has
    /// DateOnly.
    /// </summary>
    public enum DateTimeBehavior
    {
        UserLocal,
        TimeZoneIndependent,
    }

    /// <summary>
    /// The SDK enum also has ownership flags such as UserOwned; this stub has only None.
    /// </summary>
    public enum OwnershipTypes
    {
        None,
    }

    public class AttributeRequiredLevelManagedProperty
    {
        public AttributeRequiredLevel Value { get; set; }
    }

    /// <summary>
    /// Compared by its Value, so an instance made by a caller equals the static one of that name.
    /// </summary>
    public sealed class AttributeTypeDisplayName : IEquatable<AttributeTypeDisplayName>
    {
        public static readonly AttributeTypeDisplayName ImageType = new AttributeTypeDisplayName { Value = "ImageType" };

        public string Value { get; set; }

        public bool Equals(AttributeTypeDisplayName other) => other is not null && Value == other.Value;

        public override bool Equals(object obj) => Equals(obj as AttributeTypeDisplayName);

        public override int GetHashCode() => Value?.GetHashCode() ?? 0;

        public static bool operator ==(AttributeTypeDisplayName left, AttributeTypeDisplayName right) => left is null ? right is null : left.Equals(right);

        public static bool operator !=(AttributeTypeDisplayName left, AttributeTypeDisplayName right) => !(left == right);
    }

    public class AttributeMetadata
    {
        public Guid? MetadataId { get; set; }
        public string LogicalName { get; set; }
        public string SchemaName { get; set; }
        public string EntityLogicalName { get; set; }
        public Label DisplayName { get; set; }
        public Label Description { get; set; }
        public AttributeTypeCode? AttributeType { get; set; }
        public AttributeTypeDisplayName AttributeTypeName { get; set; }
        public AttributeRequiredLevelManagedProperty RequiredLevel { get; set; }
        public string AttributeOf { get; set; }
        public string AutoNumberFormat { get; set; }
        public string DeprecatedVersion { get; set; }
        public bool? IsCustomAttribute { get; set; }
        public bool? IsLogical { get; set; }
        public bool? IsPrimaryId { get; set; }
        public bool? IsValidForCreate { get; set; }
        public bool? IsValidForRead { get; set; }
        public bool? IsValidForUpdate { get; set; }
        public int? SourceType { get; set; }
    }

    public class BigIntAttributeMetadata : AttributeMetadata
    {
        public long? MinValue { get; set; }
        public long? MaxValue { get; set; }
    }

    public class BooleanAttributeMetadata : AttributeMetadata
    {
        public BooleanOptionSetMetadata OptionSet { get; set; }
    }

    public class DateTimeAttributeMetadata : AttributeMetadata
    {
        public DateTimeFormat? Format { get; set; }
        public DateTimeBehavior? DateTimeBehavior { get; set; }
    }

    public class DecimalAttributeMetadata : AttributeMetadata
    {
        public decimal? MinValue { get; set; }
        public decimal? MaxValue { get; set; }
    }

    public class DoubleAttributeMetadata : AttributeMetadata
    {
        public double? MinValue { get; set; }
        public double? MaxValue { get; set; }
    }

    /// <summary>
    /// Picklist, state and status columns.
    /// </summary>
    public class EnumAttributeMetadata : AttributeMetadata
    {
        public OptionSetMetadata OptionSet { get; set; }
    }

    public class MultiSelectPicklistAttributeMetadata : EnumAttributeMetadata
    {
    }

    public class EntityNameAttributeMetadata : AttributeMetadata
    {
    }

    public class FileAttributeMetadata : AttributeMetadata
    {
        public int? MaxSizeInKB { get; set; }
    }

    public class ImageAttributeMetadata : AttributeMetadata
    {
        public int? MaxSizeInKB { get; set; }
    }

    public class IntegerAttributeMetadata : AttributeMetadata
    {
        public int? MinValue { get; set; }
        public int? MaxValue { get; set; }
        public IntegerFormat? Format { get; set; }
    }

    public class LookupAttributeMetadata : AttributeMetadata
    {
        public string[] Targets { get; set; }
    }

    public class MemoAttributeMetadata : AttributeMetadata
    {
        public int? MaxLength { get; set; }
    }

    public class MoneyAttributeMetadata : AttributeMetadata
    {
        public double? MinValue { get; set; }
        public double? MaxValue { get; set; }
        public bool? IsBaseCurrency { get; set; }
    }

    public class StringAttributeMetadata : AttributeMetadata
    {
        public StringFormat? Format { get; set; }
        public int? MaxLength { get; set; }
    }

    public class OptionMetadata
    {
        public int? Value { get; set; }
        public Label Label { get; set; }
    }

    public class OptionSetMetadataBase
    {
        public Guid? MetadataId { get; set; }
        public string Name { get; set; }
        public bool? IsGlobal { get; set; }
        public Label DisplayName { get; set; }
    }

    public class OptionSetMetadata : OptionSetMetadataBase
    {
        public List<OptionMetadata> Options { get; set; } = new List<OptionMetadata>();
    }

    public class BooleanOptionSetMetadata : OptionSetMetadataBase
    {
        public OptionMetadata TrueOption { get; set; }
        public OptionMetadata FalseOption { get; set; }
    }

    public class OneToManyRelationshipMetadata
    {
        public string SchemaName { get; set; }
        public string ReferencedAttribute { get; set; }
        public string ReferencedEntity { get; set; }
        public string ReferencedEntityNavigationPropertyName { get; set; }
        public string ReferencingAttribute { get; set; }
        public string ReferencingEntity { get; set; }
        public string ReferencingEntityNavigationPropertyName { get; set; }
    }

    public class ManyToManyRelationshipMetadata
    {
        public string SchemaName { get; set; }
        public string Entity1LogicalName { get; set; }
        public string Entity1IntersectAttribute { get; set; }
        public string Entity1NavigationPropertyName { get; set; }
        public string Entity2LogicalName { get; set; }
        public string Entity2IntersectAttribute { get; set; }
        public string Entity2NavigationPropertyName { get; set; }
    }

    /// <summary>
    /// A table privilege; this library only hands the list on, so it reads no member.
    /// </summary>
    public class SecurityPrivilegeMetadata
    {
    }
}
