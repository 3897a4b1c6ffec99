/*
 * Holds Dataverse table metadata for authoring in plain property classes: display-order lists, a
 * table description built from SDK metadata types, license records with explicit serialization
 * names, and two feature switches. None of these classes has behavior beyond storing values and
 * setting them in constructors.
 */
using Microsoft.PowerFx.Core.Utils;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Metadata;
using System;
using System.Runtime.Serialization;

namespace Microsoft.AppMagic.Authoring.CdsService
{
    /// <summary>
    /// Three arrays of property names, one each for full, compact and tabular display. Nothing here
    /// checks that they are non-null.
    /// </summary>
    public class CdsDisplayFormat
    {
        public string[] PropertiesDisplayOrder { get; set; }
        public string[] PropertiesCompactDisplayOrder { get; set; }
        public string[] PropertiesTabularDisplayOrder { get; set; }
    }

    /// <summary>
    /// The nullable bool, int and enum properties let a value that was never supplied stay null, so
    /// it can be told apart from false or zero.
    /// </summary>
    public class CdsEntityMetadata
    {
        public AttributeMetadata[] Attributes { get; set; }
        public Label DisplayCollectionName { get; set; }
        public string EntitySetName { get; set; }
        public bool? IsActivity { get; set; }
        public bool? IsCustomEntity { get; set; }
        public BooleanManagedProperty IsCustomizable { get; set; }
        public bool? IsIntersect { get; set; }
        public bool? IsLogicalEntity { get; set; }
        public bool? IsManaged { get; set; }
        public bool? IsPrivate { get; set; }
        public bool? HasNotes { get; set; }
        [Alternatekey]
        public string LogicalName { get; set; }
        public ManyToManyRelationshipMetadata[] ManyToManyRelationships { get; set; }
        public OneToManyRelationshipMetadata[] ManyToOneRelationships { get; set; }
        public int? ObjectTypeCode { get; set; }
        public OneToManyRelationshipMetadata[] OneToManyRelationships { get; set; }
        public OwnershipTypes? OwnershipType { get; set; }
        public string PrimaryIdAttribute { get; set; }
        public string PrimaryNameAttribute { get; set; }
        public bool IsSuggested { get; set; }
        public string IconUrl { get; set; }
        public CommonDataSourceLicense[] Licenses { get; set; }
        public SecurityPrivilegeMetadata[] Privileges { get; set; }
        public string SchemaName { get; set; }
        public Guid? DataProviderId { get; set; }
        public BooleanManagedProperty IsOfflineInMobileClient { get; set; }
    }

    #region Licensing

    [DataContract]
    public class CommonDataSourceLicense
    {
        /// <summary>
        /// Each DataMember name sets the key used in serialized form. LicenseId is read and written
        /// under the name "licensedid".
        /// </summary>
        [DataMember(Name = "displayname")]
        public string DisplayName { get; set; }        

        [DataMember(Name = "licensedid")]
        public string LicenseId { get; set; }

        [DataMember(Name = "licensecode")]
        public string LicenseCode { get; set; }

        [DataMember(Name = "serviceplanid")]
        public string ServicePlanId { get; set; }
    }

    #endregion

    /// <summary>
    /// The parameterless constructor leaves both flags false. The other constructor copies its two
    /// arguments.
    /// </summary>
    public class CdsFeatureFlags
    {
        public bool FileType { get; set; }
        public bool ImageExternalStorage { get; set; }

        public CdsFeatureFlags()
        {
        }

        public CdsFeatureFlags(bool _fileType, bool _imageExternalStorage)
        {
            FileType = _fileType;
            ImageExternalStorage = _imageExternalStorage;
        }
    }
}
