namespace Microsoft.AppMagic.Authoring.Importers.DataDescription
{

    // This class holds common property names used in the x-ms extenstions of the OpenApi specification
    internal static class MetadataConstants
    {
        // JSON keys
        public const string JsonRefKey = "$ref";
        /// <summary>
        /// JSON Schema keywords as they appear in the OpenAPI schema objects.
        /// </summary>
        public const string JsonSchemaTypeKey = "type";
        public const string JsonSchemaFormatKey = "format";
        public const string JsonSchemaTitleKey = "title";
        public const string JsonSchemaDefaultKey = "default";
        public const string JsonSchemaDescriptionKey = "description";
        public const string JsonSchemaMaximumKey = "maximum";
        public const string JsonSchemaExclusiveMaximumKey = "exclusiveMaximum";
        public const string JsonSchemaMinimumKey = "minimum";
        public const string JsonSchemaExclusiveMinimumKey = "exclusiveMinimum";
        public const string JsonSchemaMinLengthKey = "minLength";
        public const string JsonSchemaMaxLengthKey = "maxLength";
        public const string JsonSchemaItemsKey = "items";
        public const string JsonSchemaRequiredKey = "required";
        public const string JsonSchemaPropertiesKey = "properties";
        public const string JsonSchemaEnumKey = "enum";
        public const string JsonSchemaMinItemsKey = "minItems";
        public const string JsonSchemaMaxItemsKey = "maxItems";

        // JSON values
        // Swagger CDS type codes for relation ship properties:
        public const string JsonSchemaTypeString = "string";
        /// <summary>
        /// Values of the "type" keyword.
        /// </summary>
        public const string JsonSchemaTypeInteger = "integer";
        public const string JsonSchemaTypeNumber = "number";
        public const string JsonSchemaTypeBoolean = "boolean";
        public const string JsonSchemaTypeObject = "object";
        public const string JsonSchemaTypeArray = "array";
        /// <summary>
        /// Unlike the other type values, this one is capitalized. A case-sensitive comparison must
        /// match it exactly.
        /// </summary>
        public const string JsonSchemaTypeLargeImage = "LargeImage";
        // Swagger CDS format codes for relation ship properties:
        public const string JsonSchemaFormatUri = "uri";
        public const string JsonSchemaFormatByte = "byte";
        public const string JsonSchemaFormatBinary = "binary";
        public const string JsonSchemaFormatDatetime = "date-time";
        public const string JsonSchemaFormatUserLocalDateOnly = "ul-date-only";
        public const string JsonSchemaFormatDate = "date";
        /// <summary>
        /// "date" and "date-only" are separate values; matching one does not match the other.
        /// </summary>
        public const string JsonSchemaFormatDateOnly = "date-only";
        public const string JsonSchemaFormatDatetimeNoZone = "date-no-tz";        
        /// <summary>
        /// This value is "date-no-tz" with "-date-only" appended.
        /// </summary>
        public const string JsonSchemaFormatDatetimeNoZoneDateOnly = "date-no-tz-date-only";
        public const string JsonSchemaFormatTime = "time";
        public const string JsonSchemaFormatCurrency = "currency";
        public const string JsonSchemaFormatCurrencyCode = "currency-code";
        public const string JsonSchemaFormatEmail = "email";
        public const string JsonSchemaFormatPhone = "phone";
        public const string JsonSchemaFormatIPv4 = "ipv4";
        public const string JsonSchemaFormatIPv6 = "ipv6";
        public const string JsonSchemaFormatInt32 = "int32";
        public const string JsonSchemaFormatInt64 = "int64";
        public const string JsonSchemaFormatFloat = "float";
        public const string JsonSchemaFormatDouble = "double";
        public const string JsonSchemaFormatPassword = "password";
        public const string JsonSchemaFormatZipcode = "zipcode";
        public const string JsonSchemaFormatZipcode4 = "zipcode4";
        public const string JsonSchemaFormatSSN = "ssn";
        public const string JsonSchemaFormatDataUri = "datauri";
        public const string JsonSchemaFormatGuid = "guid";

        /// <summary>
        /// A membership test on this array treats "number" and "integer" alike.
        /// </summary>
        public static readonly string[] JsonSchemaNumberTypes = new string[] { JsonSchemaTypeNumber, JsonSchemaTypeInteger };

        // CDS metadata keys
        public const string NameKey = "name";
        /// <summary>
        /// Same string as JsonSchemaTitleKey. The two names exist for different contexts.
        /// </summary>
        public const string TitleKey = "title";
        public const string WebUrlKey = "webUrl";
        public const string SchemaKey = "schema";
        /// <summary>
        /// This key is all lowercase, unlike the camelCase keys around it.
        /// </summary>
        public const string LogicalNameKey = "logicalname";

        // Other x-ms metadata keys
        public const string MsPermissionKey = "x-ms-permission";
        /// <summary>
        /// Keys carried as x-ms extensions next to the standard schema keywords.
        /// </summary>
        public const string MsKeyTypeKey = "x-ms-keyType";
        public const string MsKeyOrderKey = "x-ms-keyOrder";
        public const string MsVisibilityKey = "x-ms-visibility";
        public const string MsMediaKindKey = "x-ms-media-kind";
        public const string MsMediaBaseUrlKey = "x-ms-media-base-url";
        public const string MsMediaDefaultFolderPathKey = "x-ms-media-default-folder-path";
        public const string MsMediaUploadFormatKey = "x-ms-media-upload-format";
        public const string MsContainedMediaEntity = "x-ms-containedMediaEntity";        

        // Other x-ms metadata values
        public const string MediaKindImage = "image";
        /// <summary>
        /// Values of MsMediaKindKey.
        /// </summary>
        public const string MediaKindAudio = "audio";
        public const string MediaKindVideo = "video";

        /// <summary>
        /// Values of MsMediaUploadFormatKey.
        /// </summary>
        public const string MediaUploadFormatUploadFile = "uploadFile";
        public const string MediaUploadFormatInlineDataUri = "inlineDataUri";

        // Primary key type
        public const string KeyTypeNone = "none"; // For entities with no key set
        /// <summary>
        /// Values of MsKeyTypeKey.
        /// </summary>
        public const string KeyTypePrimary = "primary"; // For entities with an existing primary key

        // Permissions
        public const string PermissionReadOnly = "read-only"; // This value can only be set
        public const string PermissionReadWrite = "read-write"; // Default permission level if not otherwise set

        // Column visibility
        public const string ColumnVisibilityNone      = "none";      // Indicates the column should be hidden in all views.
        public const string ColumnVisibilityInternal  = "internal";  // Indicates the column is internal and should not be shown in views.
        public const string ColumnVisibilityAdvanced  = "advanced";  // Indicates the column should be hidden by default in all views (and only shown if requested).

        // Power Apps CDS specific metadata captions
        public const string MsCapabilities = "x-ms-capabilities";
        /// <summary>
        /// The sort, filter and select keys are plural, but the group key is singular
        /// ("groupRestriction"). Each must keep its exact spelling.
        /// </summary>
        public const string SortRestrictions = "sortRestrictions";
        public const string FilterRestrictions = "filterRestrictions";
        /// <summary>
        /// The constant name says "Selection", but the key is "selectRestrictions".
        /// </summary>
        public const string SelectionRestriction = "selectRestrictions";
        public const string GroupRestriction = "groupRestriction";        
        public const string Selectable = "selectable";
        public const string Filterable = "filterable";
        public const string Sortable = "sortable";
        public const string UngroupableProperties = "ungroupableProperties";
        public const string UnsortableProperties = "unsortableProperties";
        public const string AscendingOnlyProperties = "ascendingOnlyProperties";
        /// <summary>
        /// The key is "requiredProperties"; FilterRestriction serializes its field under the same
        /// name.
        /// </summary>
        public const string FilterRequiredProperties = "requiredProperties";
        public const string NonFilterableProperties = "nonFilterableProperties";
        public const string FilterFunctions = "filterFunctions";
        public const string FilterFunctionSupport = "filterFunctionSupport";
        /// <summary>
        /// The spelling "Pagable" is part of the key and must be matched as written.
        /// </summary>
        public const string IsOnlyServerPagable = "isOnlyServerPagable";
        public const string ServerPagingOptions = "serverPagingOptions";
        public const string ODataversionOption = "odataVersion";
        public const string SupportsRecordPermission = "supportsRecordPermission";
        public const string SPDelegationSupport = "x-ms-sp";
        /// <summary>
        /// These two keys are PascalCase, unlike the other capability keys. A case-sensitive lookup
        /// must use them as written.
        /// </summary>
        public const string SPQueryName = "OdataQueryName";
        public const string SPIsChoice = "IsChoice";
        public const string ReferencedEntitiesKey = "referencedEntities";

        // X-ms-relationship keys
        public const string MsRelationshipsKey = "x-ms-relationships";

        // X-ms-display-format keys
        public const string MsDisplayFormatKey = "x-ms-displayFormat";        

        // X-Ms-navigation keys
        public const string MsNavigationKey = "x-ms-navigation";

        // Poly
        public const string PolyKey = "poly";

        // Other format values
        public const string JsonSchemaFormatOptionSet = "optionset";        

        // OptionSet
        internal static class OptionSet
        {
            // Title key
            public const string TitleKey = "title";

            // Description key
            public const string DescriptionKey = "description";

            // OptionSetType key
            public const string OptionSetTypeKey = "x-ms-optionSetType";

            // Boolean option set type
            public const string OptionSetTypeValue_Boolean = "Boolean";

            // IsGlobal key
            public const string IsGlobalKey = "x-ms-isGlobal";

            // OptionSet Display Name
            public const string OptionSetDisplayName = "x-ms-optionsetdisplayname";

            // OptionSet Logical Name
            public const string OptionSetLogicalName = "x-ms-optionsetname";

            // MetadataId
            public const string MetadataIdKey = "x-ms-optionsetmetadataid";

            // IDs key (Attribute ID or DisplayId for different entity types)
            public const string OptionIDsKey = "x-ms-crm-enumvalues";

            // Values key (contains each option with its active/inactive status)
            public const string OptionValuesKey = "enum";

            // For Multi Select Options Set
            public const string MultiSelectOptionValuesKey = "x-ms-crm-multiselectoptions";
        }

        // Actions Swagger keys
        internal static class CdsActionsSwaggerConstants
        {
            /// <summary>
            /// Keys read from the actions Swagger document.
            /// </summary>
            public const string PathsKey = "paths";
            public const string OperationTypeKey = "x-ms-docs-operation-type";
            public const string PostKey = "post";
            public const string HostKey = "host";
            public const string Schemes = "schemes";
            public const string ParametersKey = "parameters";
            /// <summary>
            /// "in" gives where a parameter is passed. Header, Query, Formdata and Path are its
            /// values.
            /// </summary>
            public const string InKey = "in";
            public const string ActionImport = "actionImport";
            public const string Header = "header";
            public const string Query = "query";
            public const string Formdata = "formdata";
            public const string Path = "path";
        }

        // PropertyNavigation keys
        internal static class PropertyNavigation
        {
            // Target table key
            public const string TargetTableKey = "targetTable";

            // Partner table key
            public const string PartnerKey = "partner";

            // Referential constraints key
            public const string ReferentialConstraintsKey = "referentialConstraints";

            // Referenced property key
            public const string ReferencedPropertyKey = "referencedProperty";
        }

        /// <summary>
        /// These names match the literal property names that ObjectDisplayFormatConverter writes. A
        /// change to one must be made in both. TemplatesName has no counterpart there, because
        /// templates are never written.
        /// </summary>
        internal static class DisplayFormat
        {
            // Title key
            public const string TitlePropertyName = "titleProperty";

            // Subtitle key
            public const string SubtitlePropertyName = "subtitleProperty";

            // Thumbnail property key
            public const string ThumbnailPropertyName = "thumbnailProperty";

            // Properties order key
            public const string PropertiesDisplayOrderName = "propertiesDisplayOrder";

            // Properties compact order key
            public const string PropertiesCompactDisplayOrderName = "propertiesCompactDisplayOrder";

            // Properties tabular order key
            public const string PropertiesTabularDisplayOrderName = "propertiesTabularDisplayOrder";

            // Control layout templates key
            public const string TemplatesName = "templates";

            // One control layout template
            internal static class Template
            {
                // Template name key
                public const string NameKey = "name";

                // Template displayName key
                public const string DisplayNameKey = "displayName";

                // Template url key
                public const string UrlKey = "url";

                // Template supportedOrientation
                public const string SupportedOrientationKey = "supportedOrientation";

                // Template controlTemplateName key
                public const string ControlTemplateNameKey = "controlTemplateName";

                // Template iconOverride key
                public const string IconOverrideKey = "iconOverride";
            }
        }

        /// <summary>
        /// The leading and trailing double underscores are part of the name.
        /// </summary>
        public const string PowerAppsPrimaryKeyName = "__PowerAppsId__";


        // Below constants and classes are all necessary for backwards compability this format of openapi links
        // but we only need to support the newer format now, so the keys are not allocated

        internal static class ReferencedEntity
        {
            // Lookup endpoint key. This was the existing key used starting in May 2017.
            public const string LookupEndpointKey = "lookupEndpoint";

            // Path key. This key is now used instead of the lookupEndpoint key
            public const string PathKey = "path";

            // Capabilities key
            public const string CapabilitiesKey = "capabilities";

            // Searchable capabality key. This was the existing key used until January 2017.
            public const string SearchableCapabilityKey = "searchable";

            // Requires Search key. This key is now used in place of the searchable capability.
            public const string RequiresSearchCapabilityKey = "requiresSearch";
        }

        // PropertyRelationship keys
        internal static class PropertyRelationship
        {
            // Target entity key
            public const string TargetEntityKey = "targetEntity";

            // Referential constraints key
            public const string ReferentialConstraintsKey = "referentialConstraints";

            // Referenced property key
            public const string ReferencedPropertyKey = "referencedProperty";
        }
    }
}
