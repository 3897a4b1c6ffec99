/*
 * Converts Dataverse entity metadata from the Xrm SDK into a CdsTableDefinition. ParseTable wraps
 * ParseTableCore, which walks each attribute and routes it to the lookup, file, large-image or
 * primitive parser. It then adds navigation columns for one-to-many and many-to-many
 * relationships, plus an attachments column when the table has notes. All columns go into one
 * dictionary keyed by name, so a later column with an existing name is reported and dropped rather
 * than replacing the first. Most problems are appended as text to the caller's errorContainer and
 * the column is skipped, while unexpected exceptions surface as ParseException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppMagic.Authoring;
using Microsoft.AppMagic.Authoring.Importers;
using Microsoft.AppMagic.Authoring.CdsService;
using Microsoft.AppMagic.Authoring.Importers.DataDescription;
using Microsoft.AppMagic.Authoring.Importers.ServiceConfig;
using Microsoft.PowerFx.Core;
using Microsoft.PowerFx.Core.App;
using Microsoft.PowerFx.Core.Entities;
using Microsoft.PowerFx.Core.Localization;
using Microsoft.PowerFx.Core.UtilityDataStructures;
using Microsoft.PowerFx.Dataverse.Parser.Importers.ServiceConfig;
using Microsoft.PowerFx.Dataverse.Parser.InternalUtility;
using Microsoft.Xrm.Sdk.Metadata;
using DateTimeBehavior = Microsoft.AppMagic.Authoring.Importers.ServiceConfig.DateTimeBehavior;
using DateTimeFormat = Microsoft.AppMagic.Authoring.Importers.ServiceConfig.DateTimeFormat;
using XrmDateTimeBehavior = Microsoft.Xrm.Sdk.Metadata.DateTimeBehavior;
using XrmDateTimeFormat = Microsoft.Xrm.Sdk.Metadata.DateTimeFormat;

namespace Microsoft.PowerFx.Dataverse.Parser.Importers.DataDescription
{
    /// <summary>
    /// Holds no instance state: every member is static, and results come back through return values
    /// or the caller-supplied error list.
    /// </summary>
    internal sealed class DataverseEntityDefinitionParser
    {
        /// <summary>
        /// A new dictionary is built on each get, so no caller can alter a shared copy. Its single
        /// "owner" entry is the relationship map used for an activity table's ownerid lookup when
        /// ManyToOneRelationships has none. With a two-target ownerid, neither target matches the
        /// key "owner". ParseManyToOneLookupColumn then takes its two-target, one-entry branch.
        /// </summary>
        private static Dictionary<string, OneToManyRelationshipMetadata> DefaultOwnerRelationForActivityEntity
        {
            get
            {
                return new Dictionary<string, OneToManyRelationshipMetadata>
                {
                    {
                        "owner", new OneToManyRelationshipMetadata()
                        {
                            SchemaName = "owner_activitypointers",
                            ReferencedEntity = "owner",
                            ReferencedEntityNavigationPropertyName = "owner_activitypointers",
                            ReferencingAttribute = "ownerid",
                            ReferencingEntity = "activitypointer",
                            ReferencingEntityNavigationPropertyName = "ownerid"
                        }
                    }
                };
            }
        }

        /// <summary>
        /// This class is used during parsing and knows how to parse primitive and lookup columns. OptionSet columns depend
        /// on option set info and need to be parsed separately.
        /// </summary>
        /// <param name="tableMetadata">The entity metadata.</param>
        /// <returns>A CdsTableDefinition</returns>
        internal static CdsTableDefinition ParseTable(string datasetName, string dataSourceName, CdsEntityMetadata tableMetadata, CdsTableOptions options, IDictionary<string, IExternalOptionSet> columnNameToOptionSetInfo, List<string> errorContainer, bool numberIsFloat, BidirectionalDictionary<string, string> columnDisplayNameMap = null, bool isHidden = false, CdsFeatureFlags cdsFCB = null)
        {
            try
            {
                return ParseTableCore(datasetName, dataSourceName, tableMetadata, options, columnNameToOptionSetInfo, isHidden, errorContainer, columnDisplayNameMap, numberIsFloat, cdsFCB);
            }
            catch (Exception ex) when (!(ex is ParseException))
            {
                throw new ParseException(StringResources.Get("DataDescriptionParserUnknownException"), ex);
            }
        }

        /// <summary>
        /// The parameter order differs from ParseTable: isHidden comes before errorContainer, and
        /// numberIsFloat comes after columnDisplayNameMap. Keep the forwarding call in step with it
        /// when adding parameters.
        /// </summary>
        private static CdsTableDefinition ParseTableCore(string datasetName, string dataSourceName, CdsEntityMetadata tableMetadata, CdsTableOptions options, IDictionary<string, IExternalOptionSet> columnNameToOptionSetInfo, bool isHidden, List<string> errorContainer, BidirectionalDictionary<string, string> columnDisplayNameMap, bool numberIsFloat, CdsFeatureFlags cdsFCB = null)
        {
            var tableLogicalName = tableMetadata.LogicalName;
            var tableEntityPluralName = tableMetadata.EntitySetName;
            // Without a localized plural label, the logical name is used as the display name.
            var tableDisplayName = tableMetadata.DisplayCollectionName?.UserLocalizedLabel?.Label ?? tableMetadata.LogicalName;
            var tableSchemaName = tableMetadata.SchemaName;
            var idColumnLogicalName = tableMetadata.PrimaryIdAttribute;
            var primaryName = tableMetadata.PrimaryNameAttribute;
            var securityPrivileges = tableMetadata.Privileges;
            var columnDefinitions = new Dictionary<string, CdsColumnDefinition>();
            // The outer keys are lookup attribute logical names. Each inner dictionary is later
            // probed by target entity name in ParseManyToOneLookupColumn.
            var lookupAttributeToRelationship = CdsNavigationUtilities.CreateRelationshipMetadataMapping(tableMetadata.ManyToOneRelationships);

            foreach (var attr in tableMetadata.Attributes)
            {
                // Attributes that are not lookups usually have no entry, and lookupToRelation is
                // then left null; only the lookup branch reads it.
                lookupAttributeToRelationship.TryGetValue(attr.LogicalName, out Dictionary<string, OneToManyRelationshipMetadata> lookupToRelation);
                CdsColumnDefinition columnDefinition;

                if (attr is LookupAttributeMetadata lookupAttr)
                {
                    if (lookupToRelation == null)
                    {
                        // Comparing with true keeps a null IsActivity on the error path below. The
                        // fallback applies only to an activity table's ownerid.
                        if (lookupAttr.LogicalName == "ownerid" && tableMetadata.IsActivity == true)
                        {
                            lookupToRelation = DefaultOwnerRelationForActivityEntity;
                        }
                        else
                        {
                            // The lookup is reported and skipped; continue bypasses the duplicate
                            // check and insertion further down.
                            errorContainer.Add($"Lookup column with logicalName '{lookupAttr.LogicalName}' should have its relationship metadata defined in the ManyToOneRelationships object, but is missing.");
                            continue;
                        }
                    }

                    columnDefinition = ParseManyToOneLookupColumn(lookupAttr, lookupToRelation, errorContainer, options.TableDisplayNames, columnDisplayNameMap);
                }
                else if (cdsFCB?.FileType == true && attr is FileAttributeMetadata fileAttr)
                {
                    columnDefinition = GenerateFileColumn(fileAttr, tableMetadata.Attributes, dataSourceName, idColumnLogicalName);
                }
                else if (cdsFCB?.ImageExternalStorage == true && attr is ImageAttributeMetadata imageAttr)
                {
                    columnDefinition = GenerateLargeImageColumn(imageAttr, tableMetadata.Attributes, dataSourceName, idColumnLogicalName);
                }
                else
                {
                    // The primary id attribute is marked as key. Passing !isHidden as
                    // shouldParseOptionSets means hidden tables get no State, Status, Picklist or
                    // Boolean columns. Those types come back null and the column is dropped.
                    columnDefinition = ParsePrimitiveColumn(datasetName, attr, columnNameToOptionSetInfo, isKey: attr.LogicalName == idColumnLogicalName, !isHidden, numberIsFloat);
                }

                // A null definition means the parser chose to skip the attribute; any reason was
                // already added to errorContainer.
                if (columnDefinition != null)
                {
                    // First one wins: a second column with the same name is reported, and the
                    // earlier definition stays in place.
                    if (columnDefinitions.ContainsKey(columnDefinition.Name))
                    {
                        errorContainer.Add($"There was already a column with key '{columnDefinition.Name}' in definition");
                    }
                    else
                    {
                        columnDefinitions.Add(columnDefinition.Name, columnDefinition);
                    }
                }
            }

            if (tableMetadata.OneToManyRelationships != null)
            {
                foreach (var relationship in tableMetadata.OneToManyRelationships)
                {
                    // Each relationship is wrapped on its own, so one failing relationship records
                    // its exception text and the loop continues with the rest.
                    try
                    {
                        var relationshipColumn = ParseOneToManyLookupColumn(relationship, options.TableDisplayNames, errorContainer, columnDisplayNameMap);

                        if (relationshipColumn != null)
                        {
                            if (columnDefinitions.ContainsKey(relationshipColumn.Name))
                            {
                                errorContainer.Add($"There was already a column with key '{relationshipColumn.Name}' in definition");
                            }
                            else
                            {
                                columnDefinitions.Add(relationshipColumn.Name, relationshipColumn);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        errorContainer.Add(e.ToString());
                    }
                }
            }

            if (tableMetadata.ManyToManyRelationships != null)
            {
                foreach (var relationship in tableMetadata.ManyToManyRelationships)
                {
                    try
                    {
                        // The table's logical name decides which side of the relationship this
                        // table is on, and so which navigation property becomes the column name.
                        var m2mRelationshipColumn = ParseManyToManyLookupColumn(relationship, tableMetadata.LogicalName, options.TableDisplayNames, errorContainer, columnDisplayNameMap);

                        if (m2mRelationshipColumn != null)
                        {
                            if (columnDefinitions.ContainsKey(m2mRelationshipColumn.Name))
                            {
                                errorContainer.Add($"There was already a column with key '{m2mRelationshipColumn.Name}' in definition");
                            }
                            else
                            {
                                columnDefinitions.Add(m2mRelationshipColumn.Name, m2mRelationshipColumn);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        errorContainer.Add(e.ToString());
                    }
                }
            }

            if (tableMetadata.HasNotes == true)
            {
                // The attachments column needs the navigation property of the one-to-many
                // relationship to the annotation table. When none exists, or its name is empty, no
                // attachments column is added even though HasNotes is true.
                var annotationRelationship = tableMetadata.OneToManyRelationships?.FirstOrDefault(relationship => relationship.ReferencingEntity.Equals("annotation"));

                if (annotationRelationship != null && !string.IsNullOrEmpty(annotationRelationship.ReferencingEntityNavigationPropertyName))
                {
                    var attachmentsColumn = GenerateAttachmentColumn(annotationRelationship.ReferencingEntityNavigationPropertyName);

                    if (attachmentsColumn != null)
                    {
                        if (columnDefinitions.ContainsKey(attachmentsColumn.Name))
                        {
                            errorContainer.Add($"There was already a column with key '{attachmentsColumn.Name}' in definition");
                        }
                        else
                        {
                            columnDefinitions.Add(attachmentsColumn.Name, attachmentsColumn);
                        }
                    }
                }
            }

            var cdsTableContext = new CdsTableDefinitionContext(tableLogicalName, tableDisplayName, tableEntityPluralName, tableSchemaName, options.IsReadOnly);

            // Service capabilities are derived from the same metadata. A null Privileges yields a
            // null security definition. The last argument is true whenever DataProviderId has a
            // value.
            return new CdsTableDefinition(datasetName, cdsTableContext, columnDefinitions.Values.ToArray(), ParseServiceCapabilities(tableMetadata), ObjectDisplayFormat.FromCdsDisplayFormat(options.DisplayFormat), isHidden, primaryName, idColumnLogicalName, securityPrivileges != null ? new SecurityPrivilegeDefinition(securityPrivileges) : null, null, null, tableMetadata.DataProviderId.HasValue);
        }

        /// <summary>
        /// Builds the synthetic attachments column. Its item type is a record with read-only Id,
        /// AbsoluteUri and DisplayName, and a Value URI that carries no ReadOnly flag. Column
        /// metadata comes from annotationNavigationPropertyName.
        /// </summary>
        private static CdsColumnDefinition GenerateAttachmentColumn(string annotationNavigationPropertyName)
        {
            // An empty or null navigation name throws here. ParseTableCore checks for this first,
            // so it does not normally fire.
            Contracts.CheckNonEmpty(annotationNavigationPropertyName, nameof(annotationNavigationPropertyName));
            // The integers 0 to 3 give each property's position in the record. Only Id passes true
            // for the third argument.
            JsonObjectTypeDefinition attachmentTypeDefinition = new JsonObjectTypeDefinition(
            new Dictionary<string, JsonObjectPropertyDefinition>()
            {
                { "Id", new JsonObjectPropertyDefinition(0, new CdsObjectPropertyType(new JsonStringTypeDefinition(null, WadlDType.String, null, null, null, null, TypeFlag.ReadOnly, null)), true, "Id") },
                { "AbsoluteUri", new JsonObjectPropertyDefinition(1, new CdsObjectPropertyType(new JsonUriTypeDefinition(null, TypeFlag.ReadOnly)), false, "AbsoluteUri") },
                { "DisplayName", new JsonObjectPropertyDefinition(2, new CdsObjectPropertyType(new JsonStringTypeDefinition(null, WadlDType.String, null, null, null, null, TypeFlag.ReadOnly, null)), false, "DisplayName") },
                { "Value", new JsonObjectPropertyDefinition(3, new InlinedType(new JsonUriTypeDefinition(null, TypeFlag.None)), null, null) }
            },
            null,
            null,
            null,
            null,
            TypeFlag.None,
            true,
            false);

            var attachmentColumnDefinition = new CdsAttachmentTypeDefinition(
                itemTypeMetadata: new InlinedType(attachmentTypeDefinition),
                annotationNavigationPropertyName: annotationNavigationPropertyName);

            // The column key is the braced name "{Attachments}" while its display name is
            // "Attachments". A second call would collide on that key and be reported as a
            // duplicate.
            return new CdsColumnDefinition("{Attachments}", "Attachments", attachmentColumnDefinition, null, CdsColumnType.None, false, null, null, null, null, false);
        }

        /// <summary>
        /// Builds a file column whose record has a read-only FileName and a Value URI. It is tied
        /// back to the row through the primary key column name.
        /// </summary>
        private static CdsColumnDefinition GenerateFileColumn(FileAttributeMetadata fileAttribute, AttributeMetadata[] attributes, string dataSourceName, string primaryKeyColumn)
        {
            Contracts.CheckValue(fileAttribute, nameof(fileAttribute));

            JsonObjectTypeDefinition fileTypeDefinition = new JsonObjectTypeDefinition(
            new Dictionary<string, JsonObjectPropertyDefinition>()
            {
                { "FileName", new JsonObjectPropertyDefinition(0, new CdsObjectPropertyType(new JsonStringTypeDefinition(null, WadlDType.String, null, null, null, null, TypeFlag.ReadOnly, null)), false, "FileName") },
                { "Value", new JsonObjectPropertyDefinition(1, new InlinedType(new JsonUriTypeDefinition(null, TypeFlag.None)), null, null) }
            },
            null,
            null,
            null,
            null,
            TypeFlag.None,
            true,
            false);

            // The companion attribute is the first attribute whose AttributeOf equals this file's
            // logical name, or null if there is none. A missing MaxSizeInKB becomes 0.
            var fileColumnType = new FileTypeDefinition(
                new InlinedType(fileTypeDefinition),
                TypeFlag.None,
                "cds",
                dataSourceName,
                fileAttribute.EntityLogicalName,
                new[] { primaryKeyColumn },
                attributes.FirstOrDefault(attr => attr.AttributeOf == fileAttribute.LogicalName)?.LogicalName,
                fileAttribute.MaxSizeInKB ?? 0);

            // Display name falls back to SchemaName. AttributeType.Value throws when AttributeType
            // is null, and ParseTable turns that into a ParseException.
            return new CdsColumnDefinition(fileAttribute.LogicalName, fileAttribute.DisplayName?.UserLocalizedLabel?.Label ?? fileAttribute.SchemaName, fileColumnType, null, CdsColumnType.File, false, fileAttribute.AttributeType.Value, null, fileAttribute.SchemaName, null, false);
        }

        /// <summary>
        /// Builds an externally stored image column whose record has two image URIs, Value and
        /// Full, both without flags.
        /// </summary>
        private static CdsColumnDefinition GenerateLargeImageColumn(ImageAttributeMetadata imageAttribute, AttributeMetadata[] attributes, string dataSourceName, string primaryKeyColumn)
        {
            Contracts.CheckValue(imageAttribute, nameof(imageAttribute));

            JsonObjectTypeDefinition imageTypeDefinition = new JsonObjectTypeDefinition(
            new Dictionary<string, JsonObjectPropertyDefinition>()
            {
                { "Value", new JsonObjectPropertyDefinition(0, new InlinedType(new JsonUriTypeDefinition(MediaKind.Image, TypeFlag.None)), null, null) },
                { "Full", new JsonObjectPropertyDefinition(1, new InlinedType(new JsonUriTypeDefinition(MediaKind.Image, TypeFlag.None)), null, null) }
            },
            null,
            null,
            null,
            null,
            TypeFlag.None,
            true,
            false);

            // The companion is the BigInt attribute whose AttributeOf is this image.
            var imageFullAttribute = attributes.FirstOrDefault(attr => attr.AttributeOf == imageAttribute.LogicalName && attr.AttributeType == AttributeTypeCode.BigInt);
            // Unlike the file column, the companion lookup here also requires the BigInt type. A
            // non-BigInt attribute with a matching AttributeOf is ignored, and imageFullAttribute
            // can be null.
            var largeImageColumnType = new LargeImageTypeDefinition(
                new InlinedType(imageTypeDefinition),
                TypeFlag.None,
                "cds",
                dataSourceName,
                imageAttribute.EntityLogicalName,
                new[] { primaryKeyColumn },
                imageFullAttribute?.LogicalName,
                imageAttribute.MaxSizeInKB ?? 0);

            return new CdsColumnDefinition(imageAttribute.LogicalName, imageAttribute.DisplayName?.UserLocalizedLabel?.Label ?? imageAttribute.SchemaName, largeImageColumnType, null, CdsColumnType.LargeImage, false, imageAttribute.AttributeType.Value, null, imageAttribute.SchemaName, null, false);
        }

        /// <summary>
        /// Derives query restrictions from the attributes. Required attributes go into the first
        /// list passed to FilterRestriction. Lookup, multi-select, Owner and Customer attributes
        /// cannot be sorted. File, image and lookup metadata objects cannot be filtered.
        /// </summary>
        public static ServiceCapabilities ParseServiceCapabilities(CdsEntityMetadata tableMetadata)
        {
            var nonPageableProperties = new List<string>();
            var nonFilterableColumns = new List<string>();
            var nonSortableColumns = new List<string>();
            // No column is ever added to this list, so the sort restriction carries an empty
            // ascending-only list.
            var ascendingOnlySortColumns = new List<string>();

            foreach (var attr in tableMetadata.Attributes)
            {
                // For example, a required lookup attribute lands in three lists: this one, the
                // non-sortable list (by type code) and the non-filterable list (by metadata
                // class).
                if (attr.IsRequired())
                {
                    nonPageableProperties.Add(attr.LogicalName);
                }

                if (attr.AttributeType == AttributeTypeCode.Lookup
                    || attr is MultiSelectPicklistAttributeMetadata
                    || attr.AttributeType == AttributeTypeCode.Owner
                    || attr.AttributeType == AttributeTypeCode.Customer)
                {
                    nonSortableColumns.Add(attr.LogicalName);
                }

                if (attr is FileAttributeMetadata
                    || attr is ImageAttributeMetadata
                    || attr is LookupAttributeMetadata)
                {
                    nonFilterableColumns.Add(attr.LogicalName);
                }
            }

            var filterRestriction = new FilterRestriction(nonPageableProperties, nonFilterableColumns);
            var sortRestriction = new SortRestriction(nonSortableColumns, ascendingOnlySortColumns);
            GroupRestriction groupRestriction = null;
            var selectionRestriction = new SelectionRestriction(CdsCapabilities.Selectable);
            var pagingRestriction = new PagingCapabilities(CdsCapabilities.IsOnlyServerPagable, serverPagingOptions: null);

            // Is true only when IsOfflineInMobileClient is present and its Value is true; a
            // missing value counts as false.
            var isOfflineInMobileClientValue = tableMetadata?.IsOfflineInMobileClient?.Value == true;

            return new ServiceCapabilities(sortRestriction, filterRestriction, selectionRestriction, groupRestriction, CdsCapabilities.FilterFunctionSupport, CdsCapabilities.FilterFunctionSupport, pagingRestriction, CdsCapabilities.SupportsRecordPermission, 4, isOfflineInMobileClientValue);
        }

        /// <summary>
        /// Returns null when the lookup has no targets or a relationship check fails; it reports to
        /// errorContainer on every failure except the no-target case. Single-target lookups become
        /// navigation columns. Lookups with more targets become polymorphic columns that collect
        /// one navigation name per target in target order.
        /// </summary>
        private static CdsColumnDefinition ParseManyToOneLookupColumn(LookupAttributeMetadata attributeMetadata, Dictionary<string, OneToManyRelationshipMetadata> relationshipMetadata, List<string> errorContainer, IDisplayNameProvider tableDisplayNames, BidirectionalDictionary<string, string> columnDisplayNameMap)
        {
            if (attributeMetadata.Targets.Length == 0)
            {
                return null;
            }

            var columnDisplayName = attributeMetadata.DisplayName?.UserLocalizedLabel?.Label ?? attributeMetadata.SchemaName;
            var navigationPropertyNames = new List<string>();

            // Every target must map to a valid relationship in relationshipMetadata; otherwise the
            // whole lookup is rejected with a message.
            foreach (var target in attributeMetadata.Targets)
            {
                if (!relationshipMetadata.ContainsKey(target))
                {
                    // This is a special case for the handling of ownerid being stored as the user entity, but created from the activitypointer table. In this case what we'd normally
                    // expect to be a polymorphic reference should only exist to the user table.
                    if (attributeMetadata.Targets.Length == 2 && relationshipMetadata.Count == 1)
                    {
                        // With two targets and a one-entry map, for example an activity ownerid
                        // using the "owner" entry, that relationship's navigation name is added
                        // twice. This gives one name per target, and the loop stops.
                        var relationship = relationshipMetadata.First().Value;

                        if (!CdsNavigationUtilities.IsValidOneToManyRelationship(relationship))
                        {
                            errorContainer.Add($"Relationship {relationship.SchemaName} has invalid metadata.");
                            return null;
                        }

                        navigationPropertyNames.Add(relationship.ReferencingEntityNavigationPropertyName);
                        navigationPropertyNames.Add(relationship.ReferencingEntityNavigationPropertyName);
                        break;
                    }

                    errorContainer.Add($"Could not find relationship metadata for {target} on the {attributeMetadata.LogicalName} attribute.");
                    return null;
                }

                var currentRelationship = relationshipMetadata[target];

                if (!CdsNavigationUtilities.IsValidOneToManyRelationship(currentRelationship))
                {
                    errorContainer.Add($"Relationship {currentRelationship.SchemaName} has invalid metadata.");
                    return null;
                }

                // This applies only to single-target lookups. If the referenced table has no
                // display name and the navigation name is not in the column display map, the
                // lookup is kept only when its display name equals the navigation name; otherwise
                // it is rejected.
                if (attributeMetadata.Targets.Length < 2 && !tableDisplayNames.ContainsKey(currentRelationship.ReferencedEntity) && columnDisplayNameMap?.ContainsFirstKey(currentRelationship.ReferencingEntityNavigationPropertyName) != true)
                {
                    if (columnDisplayName == currentRelationship.ReferencingEntityNavigationPropertyName)
                    {
                        // The column is still produced; this line only records a notice in the
                        // error list.
                        errorContainer.Add($"Allowing lookup attribute {attributeMetadata.LogicalName} with displayName {columnDisplayName} from entity {attributeMetadata.EntityLogicalName} with same logical and display name.");
                    }
                    else
                    {
                        errorContainer.Add($"ManyToOne relationship {currentRelationship.SchemaName} for lookup attribute {attributeMetadata.LogicalName} has invalid target entity {currentRelationship.ReferencedEntity}");
                        return null;
                    }
                }

                navigationPropertyNames.Add(currentRelationship.ReferencingEntityNavigationPropertyName);
            }

            IJsonDataTypeDefinition syntaxType = null;
            var modificationRestriction = GetColumnModificationRestriction(isKey: false, attributeMetadata);
            // Read-only requires being invalid for both create and update. A column valid for
            // either operation stays editable.
            var flags = modificationRestriction.IsInvalidForCreate && modificationRestriction.IsInvalidForUpdate ? TypeFlag.ReadOnly : TypeFlag.None;

            // A null RequiredLevel leaves the column optional.
            if (attributeMetadata.RequiredLevel?.Value == AttributeRequiredLevel.ApplicationRequired ||
                attributeMetadata.RequiredLevel?.Value == AttributeRequiredLevel.SystemRequired)
            {
                flags |= TypeFlag.Required;
            }

            // For simple lookups create a navigation column for the single related table and try the normal lookup parsing for polymorphic lookups
            string lookupFieldName;
            if (attributeMetadata.Targets.Length == 1)
            {
                // The first entry of the relationship map is used rather than a lookup by target
                // name.
                var relationship = relationshipMetadata.First().Value;

                lookupFieldName = relationship.ReferencingEntityNavigationPropertyName;
                syntaxType = ParseColumnTypeNavigation(relationship, attributeMetadata.Targets, flags, false);
            }
            else
            {
                // Polymorphic columns are named from the logical name: a lookup called customerid
                // becomes "_customerid_value".
                lookupFieldName = $"_{attributeMetadata.LogicalName}_value";
                syntaxType = ParseColumnTypePolymorphic(lookupFieldName, attributeMetadata.Targets, navigationPropertyNames, flags);
            }

            if (syntaxType == null)
            {
                return null;
            }

            // Because the column name here is a navigation or "_x_value" name, the attribute's
            // logical name is passed separately.
            return new CdsColumnDefinition(lookupFieldName, columnDisplayName, syntaxType, modificationRestriction, CdsColumnType.Lookup, attributeMetadata.IsCalculated(), attributeMetadata.AttributeType.Value, attributeMetadata.LogicalName, attributeMetadata.SchemaName, null, attributeMetadata.IsLogical.GetValueOrDefault());
        }

        /// <summary>
        /// A null IsValidFor flag counts as invalid. For example, IsValidForCreate = null gives
        /// isInvalidForCreate = true.
        /// </summary>
        private static ColumnModificationRestrictions GetColumnModificationRestriction(bool isKey, AttributeMetadata attributeMetadata)
        {
            return new ColumnModificationRestrictions(
                isKey,
                isInvalidForCreate: !attributeMetadata.IsValidForCreate.HasValue || !attributeMetadata.IsValidForCreate.Value,
                isInvalidForUpdate: !attributeMetadata.IsValidForUpdate.HasValue || !attributeMetadata.IsValidForUpdate.Value,
                isInvalidForRead: !attributeMetadata.IsValidForRead.HasValue || !attributeMetadata.IsValidForRead.Value
                );
        }

        /// <summary>
        /// Builds the read-only collection column seen from the referenced (parent) side of a
        /// one-to-many relationship. A missing navigation name or display name skips it without
        /// adding to errorContainer.
        /// </summary>
        private static CdsColumnDefinition ParseOneToManyLookupColumn(OneToManyRelationshipMetadata relationshipMetadata, IDisplayNameProvider tableDisplayNames, List<string> errorContainer, BidirectionalDictionary<string, string> columnDisplayNameMap)
        {
            var columnName = relationshipMetadata.ReferencedEntityNavigationPropertyName;
            if (string.IsNullOrWhiteSpace(columnName))
            {
                return null;
            }

            // The display name comes from the child table (ReferencingEntity) through
            // tableDisplayNames, or else from the column display map.
            var columnDisplayName = ParseDisplayNameForRelation(tableDisplayNames, relationshipMetadata.ReferencingEntity, columnName, columnDisplayNameMap);
            if (string.IsNullOrWhiteSpace(columnDisplayName))
            {
                return null;
            }

            const TypeFlag ColumnFlags = TypeFlag.ReadOnly;

            // isArray true swaps the referencing and referenced attributes in
            // ParseColumnTypeNavigation to describe the parent-to-children direction.
            var syntaxType = ParseColumnTypeNavigation(relationshipMetadata, new[] { relationshipMetadata.ReferencingEntity }, ColumnFlags, true);
            if (syntaxType == null)
            {
                return null;
            }

            return new CdsColumnDefinition(columnName, columnDisplayName, syntaxType, null, CdsColumnType.Navigation, false, null, null, null, null, false);
        }

        /// <summary>
        /// Unlike the one-to-many case, invalid metadata and an unresolved display name are both
        /// reported to errorContainer before returning null.
        /// </summary>
        private static CdsColumnDefinition ParseManyToManyLookupColumn(ManyToManyRelationshipMetadata relationshipMetadata, string baseTableLogicalName, IDisplayNameProvider tableDisplayNames, List<string> errorContainer, BidirectionalDictionary<string, string> columnDisplayNameMap)
        {
            if (!CdsNavigationUtilities.IsValidManyToManyRelationship(relationshipMetadata))
            {
                errorContainer.Add($"ManyToMany relationship {relationshipMetadata.SchemaName} has invalid metadata.");
                return null;
            }

            // When both sides name the base table, the Entity1 navigation property and Entity2 as
            // the related table are chosen.
            var columnName = baseTableLogicalName == relationshipMetadata.Entity1LogicalName ? relationshipMetadata.Entity1NavigationPropertyName : relationshipMetadata.Entity2NavigationPropertyName;
            var relatedEntity = baseTableLogicalName == relationshipMetadata.Entity1LogicalName ? relationshipMetadata.Entity2LogicalName : relationshipMetadata.Entity1LogicalName;
            var columnDisplayName = ParseDisplayNameForRelation(tableDisplayNames, relatedEntity, columnName, columnDisplayNameMap);
            if (string.IsNullOrWhiteSpace(columnDisplayName))
            {
                errorContainer.Add($"ManyToMany relationship {relationshipMetadata.SchemaName} has invalid target entity {relatedEntity}");
                return null;
            }

            const TypeFlag ColumnFlags = TypeFlag.ReadOnly;
            // This overload can still fail, and log, if the base table is on neither side of the
            // relationship.
            var syntaxType = ParseColumnTypeNavigation(relationshipMetadata, baseTableLogicalName, ColumnFlags, errorContainer);
            if (syntaxType == null)
            {
                return null;
            }

            return new CdsColumnDefinition(columnName, columnDisplayName, syntaxType, null, CdsColumnType.Navigation, false, null, null, null, null, false);
        }

        /// <summary>
        /// tableDisplayNames takes precedence. The column map is consulted only when the target
        /// table has no display name, and null is returned if neither knows a name.
        /// </summary>
        private static string ParseDisplayNameForRelation(IDisplayNameProvider tableDisplayNames, string targetEntityName, string columnName, BidirectionalDictionary<string, string> columnDisplayNameMap)
        {
            // The starting value only satisfies the out argument; it is never returned.
            var columnDisplayName = string.Empty;
            if (tableDisplayNames.ContainsKey(targetEntityName))
            {
                return tableDisplayNames[targetEntityName];
            }
            else if (columnDisplayNameMap?.TryGetFromFirst(columnName, out columnDisplayName) == true)
            {
                return columnDisplayName;
            }
            return null;
        }

        /// <summary>
        /// Returns null whenever ParseDataType yields no type or a hidden one, and the caller then
        /// drops the attribute. Option-set types are delegated to CreateCdsOptionSetColumn;
        /// everything else becomes a plain CdsColumnDefinition.
        /// </summary>
        private static CdsColumnDefinition ParsePrimitiveColumn(string datasetName, AttributeMetadata attributeMetadata, IDictionary<string, IExternalOptionSet> columnNameToOptionSetsInfo, bool isKey, bool shouldParseOptionSets, bool numberIsFloat)
        {
            var modificationRestriction = GetColumnModificationRestriction(isKey, attributeMetadata);

            var columnType = ParseDataType(datasetName, attributeMetadata, columnNameToOptionSetsInfo, shouldParseOptionSets, numberIsFloat);
            // activitytypecode is kept even when its type carries TypeFlag.Hidden, which
            // CreateColumnTypeFlag sets for every EntityNameAttributeMetadata.
            if (columnType == null || (columnType.IsHidden && attributeMetadata.LogicalName != "activitytypecode"))
            {
                return null;
            }

            // Single and multi-select option-set types get the dedicated option-set column class,
            // which takes no column type or format argument.
            if (columnType is CdsOptionSetTypeDefinition || columnType is CdsArrayOptionSetTypeDefinition)
            {
                return CreateCdsOptionSetColumn(attributeMetadata, columnType, isKey);
            }

            var logicalName = attributeMetadata.LogicalName;
            var displayName = attributeMetadata.DisplayName?.UserLocalizedLabel?.Label ?? attributeMetadata.SchemaName;
            // The format text is recorded only for String and Integer attributes; all other types
            // get null.
            string dataFormat = attributeMetadata.AttributeType switch
            {
                AttributeTypeCode.String => (attributeMetadata as StringAttributeMetadata).Format.ToString(),
                AttributeTypeCode.Integer => (attributeMetadata as IntegerAttributeMetadata).Format.ToString(),
                _ => null,
            };
            var isLogical = attributeMetadata.IsLogical.GetValueOrDefault();

            return new CdsColumnDefinition(
                          name: logicalName,
                          displayName: displayName,
                          type: columnType,
                          modificationRestriction: modificationRestriction,
                          (attributeMetadata.AttributeType == AttributeTypeCode.String && !string.IsNullOrEmpty(attributeMetadata.AutoNumberFormat)) ? CdsColumnType.AutoNumber : CdsColumnType.None,
                          attributeMetadata.IsCalculated(),
                          attributeMetadata.AttributeType.Value,
                          null,
                          attributeMetadata.SchemaName,
                          format: dataFormat,
                          isLogical);
        }

        private static CdsColumnDefinition CreateCdsOptionSetColumn(AttributeMetadata attributeMetadata, IJsonDataTypeDefinition type, bool isKey)
        {
            var logicalName = attributeMetadata.LogicalName;
            var displayName = attributeMetadata.DisplayName?.UserLocalizedLabel?.Label ?? attributeMetadata.SchemaName;
            var modificationRestriction = GetColumnModificationRestriction(isKey, attributeMetadata);

            return new CdsOptionSetColumnDefinition(
                name: logicalName,
                displayName: displayName,
                type: type,
                modificationRestriction: modificationRestriction,
                attributeMetadata.IsCalculated(),
                attributeMetadata.AttributeType.Value,
                null,
                attributeMetadata.SchemaName,
                attributeMetadata.IsLogical.GetValueOrDefault());
        }

        /// <summary>
        /// Maps an attribute's type code to a JSON type definition. Returning null makes the caller
        /// skip the column, and most unexpected errors are rethrown as ParseException naming the
        /// column.
        /// </summary>
        private static IJsonDataTypeDefinition ParseDataType(string datasetName, AttributeMetadata attributeMetadata, IDictionary<string, IExternalOptionSet> columnNameToOptionSetsInfo, bool shouldParseOptionSets, bool numberIsFloat)
        {
            if (attributeMetadata.LogicalName == null)
            {
                throw new ParseException("Could not find logical name of column");
            }

            if (!attributeMetadata.AttributeType.HasValue)
            {
                throw new ParseException("Could not find type for column " + attributeMetadata.AttributeTypeName.Value);
            }

            try
            {
                switch (attributeMetadata.AttributeType.Value)
                {
                    case AttributeTypeCode.BigInt:
                        // numberIsFloat selects double-based JsonNumberTypeDefinition types;
                        // otherwise decimal-based JsonDecimalTypeDefinition types are built with
                        // the metadata bounds.
                        if (numberIsFloat)
                        {
                            // In float mode, a custom BigInt attribute yields null and is dropped,
                            // while a system BigInt still gets a number type.
                            return attributeMetadata.IsCustomAttribute.GetValueOrDefault() ? null : ParseColumnTypeNumber(attributeMetadata as BigIntAttributeMetadata);
                        }

                        return ParseColumnTypeDecimal(attributeMetadata as BigIntAttributeMetadata);
                    case AttributeTypeCode.Decimal:
                        if (numberIsFloat)
                        {
                            return ParseColumnTypeNumber(attributeMetadata as DecimalAttributeMetadata);
                        }

                        return ParseColumnTypeDecimal(attributeMetadata as DecimalAttributeMetadata);
                    case AttributeTypeCode.Double:
                        return ParseColumnTypeNumber(attributeMetadata as DoubleAttributeMetadata);
                    case AttributeTypeCode.EntityName:
                        // Of the EntityName attributes, only activitytypecode produces a type: a
                        // string of length 1 to 100.
                        return attributeMetadata.LogicalName == "activitytypecode" ? ParseColumnTypeStringCore(attributeMetadata, 1, 100, null) : null;
                    case AttributeTypeCode.Integer:
                        if (numberIsFloat)
                        {
                            return ParseColumnTypeNumber(attributeMetadata as IntegerAttributeMetadata);
                        }

                        return ParseColumnTypeDecimal(attributeMetadata as IntegerAttributeMetadata);

                    case AttributeTypeCode.Money:
                        if (numberIsFloat)
                        {
                            // In float mode, PFxV1Semantics decides between a plain number and a
                            // number tagged with WadlDType.Currency.
                            return WadlExtensions.PFxV1Semantics
                                ? ParseColumnTypeNumber(attributeMetadata as MoneyAttributeMetadata)
                                : ParseColumnTypeNumberCurrency(attributeMetadata as MoneyAttributeMetadata);
                        }

                        return ParseColumnTypeDecimal(attributeMetadata as MoneyAttributeMetadata);

                    case AttributeTypeCode.Memo:
                        return ParseColumnTypeString(attributeMetadata as MemoAttributeMetadata);
                    case AttributeTypeCode.String:
                        return ParseColumnTypeString(attributeMetadata as StringAttributeMetadata);
                    case AttributeTypeCode.Uniqueidentifier:
                        return new JsonGuidTypeDefinition(flags: CreateColumnTypeFlag(attributeMetadata));
                    case AttributeTypeCode.Virtual:
                        return ParseVirtualColumn(datasetName, attributeMetadata, columnNameToOptionSetsInfo);
                    case AttributeTypeCode.DateTime:
                        return ParseDateTime(attributeMetadata as DateTimeAttributeMetadata);
                    case AttributeTypeCode.State:
                    case AttributeTypeCode.Status:
                    case AttributeTypeCode.Picklist:
                        // With shouldParseOptionSets false, these attributes yield null and are
                        // dropped.
                        return shouldParseOptionSets ? ParseOptionSetType(datasetName, attributeMetadata as EnumAttributeMetadata, columnNameToOptionSetsInfo) : null;
                    case AttributeTypeCode.Boolean:
                        return shouldParseOptionSets ? ParseOptionSetType(datasetName, attributeMetadata as BooleanAttributeMetadata, columnNameToOptionSetsInfo) : null;
                    case AttributeTypeCode.ManagedProperty:
                        // The NotImplementedException is caught below and turned into null, so a
                        // ManagedProperty column is skipped rather than failing the table.
                        throw new System.NotImplementedException("Support for Xrm type not implemented yet. Type: '" + attributeMetadata.AttributeTypeName.Value + "'. Column '" + attributeMetadata.LogicalName + "'");
                    default:
                        throw new ParseException("Unsupported Primitive Xrm type '" + attributeMetadata.AttributeTypeName.Value + "' for column '" + attributeMetadata.LogicalName + "'");
                }
            }
            catch (System.NotImplementedException)
            {
                return null;
            }
            catch (Exception ex)
            {
                throw new ParseException("Failed to parse column '" + attributeMetadata.LogicalName + "'", ex);
            }
        }

        /// <summary>
        /// Gives an empty string, never null, when the description or its localized label is
        /// missing.
        /// </summary>
        private static string GetOptionSetDescription(AttributeMetadata metadata) => metadata.Description?.UserLocalizedLabel != null
            ? metadata.Description.UserLocalizedLabel.Label ?? ""
            : "";

        /// <summary>
        /// A picklist, state or status column without an entry in the option-set map yields null
        /// and is skipped.
        /// </summary>
        private static CdsOptionSetTypeDefinition ParseOptionSetType(string datasetName, EnumAttributeMetadata attributeMetadata, IDictionary<string, IExternalOptionSet> columnNameToOptionSetsInfo)
        {
            if (!columnNameToOptionSetsInfo.ContainsKey(attributeMetadata.LogicalName))
            {
                return null;
            }

            var optionSetInfo = columnNameToOptionSetsInfo[attributeMetadata.LogicalName];
            return CreateCdsOptionSetTypeDefinition(datasetName, optionSetInfo, attributeMetadata);
        }

        private static CdsOptionSetTypeDefinition ParseOptionSetType(string datasetName, BooleanAttributeMetadata attributeMetadata, IDictionary<string, IExternalOptionSet> columnNameToOptionSetsInfo)
        {
            if (!columnNameToOptionSetsInfo.ContainsKey(attributeMetadata.LogicalName))
            {
                return null;
            }

            var optionSetInfo = columnNameToOptionSetsInfo[attributeMetadata.LogicalName];
            return CreateCdsOptionSetTypeDefinition(datasetName, optionSetInfo, attributeMetadata);
        }

        private static CdsOptionSetTypeDefinition CreateCdsOptionSetTypeDefinition(string datasetName, IExternalOptionSet optionSetInfo, AttributeMetadata attributeMetadata)
        {
            // The cast throws InvalidCastException if the supplied option set is not an
            // ICdsOptionSetInfo; ParseDataType wraps that as a ParseException for the column.
            var cdsOptionSetInfo = (ICdsOptionSetInfo)optionSetInfo;
            return new CdsOptionSetTypeDefinition(datasetName, cdsOptionSetInfo.InvariantName, cdsOptionSetInfo.Name, optionSetInfo.IsBooleanValued(), GetOptionSetDescription(attributeMetadata), cdsOptionSetInfo, attributeMetadata.AttributeTypeName.Value, CreateColumnTypeFlag(attributeMetadata));
        }

        /// <summary>
        /// Builds the single option-set type through the enum overload, then wraps it in an array
        /// type that carries the same option-set type. A missing map entry gives null.
        /// </summary>
        private static CdsArrayOptionSetTypeDefinition ParseMultiSelectOptionSet(string datasetName, MultiSelectPicklistAttributeMetadata attributeMetadata, IDictionary<string, IExternalOptionSet> columnNameToOptionSetsInfo)
        {
            if (!columnNameToOptionSetsInfo.ContainsKey(attributeMetadata.LogicalName))
            {
                return null;
            }

            var optionSetType = ParseOptionSetType(datasetName, attributeMetadata, columnNameToOptionSetsInfo);
            return optionSetType != null ? new CdsArrayOptionSetTypeDefinition(new InlinedType(optionSetType), optionSetType.OptionSetType, TypeFlag.None) : null;
        }

        /// <summary>
        /// Maps format and behaviour pairs to string types. UserLocal gives extended UTC with
        /// user-local behaviour. TimeZoneIndependent gives a plain ISO datetime with no time zone.
        /// DateOnly with any other behaviour gives a date string. Any other combination returns
        /// null, which drops the column.
        /// </summary>
        private static IJsonDataTypeDefinition ParseDateTime(DateTimeAttributeMetadata attributeMetadata)
        {
            if (attributeMetadata.Format == XrmDateTimeFormat.DateAndTime)
            {
                if (attributeMetadata.DateTimeBehavior == XrmDateTimeBehavior.UserLocal)
                {
                    return new JsonDateTimeStringTypeDefinition(DateTimeFormat.Iso8601ExtendedUtc, DateTimeBehavior.UserLocal, CreateColumnTypeFlag(attributeMetadata));
                }
                else if (attributeMetadata.DateTimeBehavior == XrmDateTimeBehavior.TimeZoneIndependent)
                {
                    return new JsonDateTimeStringTypeDefinition(DateTimeFormat.Iso8601Datetime, DateTimeBehavior.NoTimeZone, CreateColumnTypeFlag(attributeMetadata));
                }
            }

            if (attributeMetadata.Format == XrmDateTimeFormat.DateOnly)
            {
                if (attributeMetadata.DateTimeBehavior == XrmDateTimeBehavior.UserLocal)
                {
                    return new JsonDateTimeStringTypeDefinition(DateTimeFormat.Iso8601ExtendedUtc, DateTimeBehavior.UserLocal, CreateColumnTypeFlag(attributeMetadata));
                }
                else if (attributeMetadata.DateTimeBehavior == XrmDateTimeBehavior.TimeZoneIndependent)
                {
                    return new JsonDateTimeStringTypeDefinition(DateTimeFormat.Iso8601Datetime, DateTimeBehavior.NoTimeZone, CreateColumnTypeFlag(attributeMetadata));
                }
                else
                {
                    return new JsonDateStringTypeDefinition(CreateColumnTypeFlag(attributeMetadata));
                }
            }

            // For example, DateAndTime with a behaviour other than UserLocal or
            // TimeZoneIndependent, or a null Format, ends here.
            return null;
        }

        /// <summary>
        /// Among Virtual attributes, only images (as inline base64) and multi-select picklists
        /// produce a type; all others return null.
        /// </summary>
        private static IJsonDataTypeDefinition ParseVirtualColumn(string datasetName, AttributeMetadata attributeMetadata, IDictionary<string, IExternalOptionSet> columnNameToOptionSetsInfo = null)
        {
            if (attributeMetadata is ImageAttributeMetadata imageAttributeMetadata)
            {
                return ParseInlineBinary(imageAttributeMetadata);
            }

            if (attributeMetadata is MultiSelectPicklistAttributeMetadata multiSelectOptionSetAttributeMetadata)
            {
                return ParseMultiSelectOptionSet(datasetName, multiSelectOptionSetAttributeMetadata, columnNameToOptionSetsInfo);
            }

            return null;
        }

        private static IJsonDataTypeDefinition ParseInlineBinary(ImageAttributeMetadata attributeMetadata) => new Base64TTypeDefinition(MediaKind.Image, CreateColumnTypeFlag(attributeMetadata));

        /// <summary>
        /// The long bounds widen implicitly to double, which cannot represent every value above
        /// 2^53 exactly.
        /// </summary>
        private static JsonNumberTypeDefinition ParseColumnTypeNumber(BigIntAttributeMetadata attributeMetadata) => ParseColumnTypeNumberCore(attributeMetadata, minimum: attributeMetadata.MinValue, maximum: attributeMetadata.MaxValue);

        private static JsonNumberTypeDefinition ParseColumnTypeNumber(DecimalAttributeMetadata attributeMetadata) =>
            ParseColumnTypeNumberCore(attributeMetadata, minimum: attributeMetadata.MinValue.HasValue ? Convert.ToDouble(attributeMetadata.MinValue) : null, maximum: attributeMetadata.MaxValue.HasValue ? Convert.ToDouble(attributeMetadata.MaxValue) : null);

        private static JsonNumberTypeDefinition ParseColumnTypeNumber(DoubleAttributeMetadata attributeMetadata) => ParseColumnTypeNumberCore(attributeMetadata, minimum: attributeMetadata.MinValue, maximum: attributeMetadata.MaxValue);

        private static JsonNumberTypeDefinition ParseColumnTypeNumber(IntegerAttributeMetadata attributeMetadata) => ParseColumnTypeNumberCore(attributeMetadata, minimum: attributeMetadata.MinValue, maximum: attributeMetadata.MaxValue);

        private static JsonNumberTypeDefinition ParseColumnTypeNumber(MoneyAttributeMetadata attributeMetadata) => ParseColumnTypeNumberCore(attributeMetadata, minimum: attributeMetadata.MinValue, maximum: attributeMetadata.MaxValue);

        private static JsonNumberTypeDefinition ParseColumnTypeNumberCurrency(MoneyAttributeMetadata attributeMetadata) => ParseColumnTypeNumberCore(attributeMetadata, minimum: attributeMetadata.MinValue, maximum: attributeMetadata.MaxValue, wadlDType: WadlDType.Currency);

        private static JsonDecimalTypeDefinition ParseColumnTypeDecimal(BigIntAttributeMetadata attributeMetadata) => ParseColumnTypeDecimalCore(attributeMetadata, minimum: attributeMetadata.MinValue, maximum: attributeMetadata.MaxValue);

        private static JsonDecimalTypeDefinition ParseColumnTypeDecimal(DecimalAttributeMetadata attributeMetadata) => ParseColumnTypeDecimalCore(attributeMetadata, minimum: attributeMetadata.MinValue, maximum: attributeMetadata.MaxValue);

        /// <summary>
        /// Money bounds are converted to decimal. Convert.ToDecimal throws OverflowException for a
        /// double outside the decimal range, and ParseDataType wraps it.
        /// </summary>
        private static JsonDecimalTypeDefinition ParseColumnTypeDecimal(MoneyAttributeMetadata attributeMetadata) => ParseColumnTypeDecimalCore(attributeMetadata, minimum: attributeMetadata.MinValue.HasValue ? Convert.ToDecimal(attributeMetadata.MinValue) : null, maximum: attributeMetadata.MaxValue.HasValue ? Convert.ToDecimal(attributeMetadata.MaxValue) : null);

        private static JsonDecimalTypeDefinition ParseColumnTypeDecimal(IntegerAttributeMetadata attributeMetadata) => ParseColumnTypeDecimalCore(attributeMetadata, minimum: attributeMetadata.MinValue, maximum: attributeMetadata.MaxValue);

        /// <summary>
        /// URL strings become URI types. Email and TextArea map to matching data formats, Phone is
        /// treated as plain text, and other formats get none. Lengths run from 0 to MaxLength,
        /// defaulting to 4000 when MaxLength is null.
        /// </summary>
        private static IJsonDataTypeDefinition ParseColumnTypeString(StringAttributeMetadata attributeMetadata)
        {
            DataFormat? dataFormat;
            switch (attributeMetadata.Format)
            {
                case StringFormat.Url:
                    return new JsonUriTypeDefinition(flags: CreateColumnTypeFlag(attributeMetadata));
                case StringFormat.Email:
                    dataFormat = DataFormat.Email;
                    break;
                case StringFormat.TextArea:
                    dataFormat = DataFormat.MultilineText;
                    break;
                case StringFormat.Phone:
                    dataFormat = DataFormat.Text;
                    break;
                default:
                    dataFormat = null;
                    break;
            }

            return ParseColumnTypeStringCore(attributeMetadata, 0L, attributeMetadata.MaxLength ?? 4000, dataFormat);
        }

        /// <summary>
        /// Memo text is multiline, with length 0 to MaxLength, or 1048576 when MaxLength is null.
        /// </summary>
        private static JsonStringTypeDefinition ParseColumnTypeString(MemoAttributeMetadata attributeMetadata) => ParseColumnTypeStringCore(attributeMetadata, 0L, attributeMetadata.MaxLength ?? 1048576, DataFormat.MultilineText);

        /// <summary>
        /// Builds the collection navigation for a many-to-many relationship from the base table's
        /// side. Local and remote columns are the intersect attributes, and the local column is the
        /// referencing field.
        /// </summary>
        private static CdsNavigationTypeDefinition ParseColumnTypeNavigation(ManyToManyRelationshipMetadata relationshipMetadata, string baseTableLogicalName, TypeFlag flags, List<string> errorContainer)
        {
            string remoteTableName = null;
            string localColumnName = null;
            string remoteColumnName = null;
            string relatedTableNavigationName = null;
            string localTableName = null;

            if (relationshipMetadata.Entity1LogicalName == baseTableLogicalName)
            {
                remoteTableName = relationshipMetadata.Entity2LogicalName;
                localTableName = relationshipMetadata.Entity1LogicalName;
                localColumnName = relationshipMetadata.Entity1IntersectAttribute;
                remoteColumnName = relationshipMetadata.Entity2IntersectAttribute;
                relatedTableNavigationName = relationshipMetadata.Entity1NavigationPropertyName;
            }
            else if (relationshipMetadata.Entity2LogicalName == baseTableLogicalName)
            {
                remoteTableName = relationshipMetadata.Entity1LogicalName;
                localTableName = relationshipMetadata.Entity2LogicalName;
                localColumnName = relationshipMetadata.Entity2IntersectAttribute;
                remoteColumnName = relationshipMetadata.Entity1IntersectAttribute;
                relatedTableNavigationName = relationshipMetadata.Entity2NavigationPropertyName;
            }
            else
            {
                errorContainer.Add($"Could not find table '{baseTableLogicalName}' in relationship metadata." +
                    $"Relationship metadata only references '{relationshipMetadata.Entity1LogicalName}' and '{relationshipMetadata.Entity2LogicalName}'.");
                return null;
            }

            return new CdsNavigationTypeDefinition(
                propertyName: relatedTableNavigationName,
                targets: new string[] { remoteTableName },
                fieldNames: new List<string>() { remoteColumnName },
                array: true,
                flags: flags,
                constraints: CdsNavigationUtilities.GenerateReferentialConstraintsObject(localColumnName, remoteColumnName),
                referencingFieldName: localColumnName,
                referencingTableName: localTableName,
                schemaName: relationshipMetadata.SchemaName);
        }

        /// <summary>
        /// isArray swaps the roles. For a lookup (false), with ReferencingAttribute child_fk and
        /// ReferencedAttribute parent_id, the referencing field is child_fk and fieldNames holds
        /// parent_id. For a collection (true), the referencing field is parent_id and fieldNames
        /// holds child_fk.
        /// </summary>
        private static CdsNavigationTypeDefinition ParseColumnTypeNavigation(OneToManyRelationshipMetadata relationshipMetadata, string[] targets, TypeFlag flags, bool isArray, string defType = "CdsNavigation")
        {
            var referencingAttribute = isArray ? relationshipMetadata.ReferencedAttribute : relationshipMetadata.ReferencingAttribute;
            var referencedAttribute = isArray ? relationshipMetadata.ReferencingAttribute : relationshipMetadata.ReferencedAttribute;
            var propertyName = isArray
                ? relationshipMetadata.ReferencedEntityNavigationPropertyName
                : relationshipMetadata.ReferencingEntityNavigationPropertyName;

            return new CdsNavigationTypeDefinition(
                propertyName: propertyName,
                targets: targets,
                fieldNames: new List<string>() { referencedAttribute },
                array: isArray,
                flags: flags,
                constraints: CdsNavigationUtilities.GenerateReferentialConstraintsObject(referencingAttribute, referencedAttribute),
                referencingFieldName: referencingAttribute,
                referencingTableName: relationshipMetadata.ReferencingEntity,
                schemaName: relationshipMetadata.SchemaName);
        }

        /// <summary>
        /// Polymorphic lookups have no single relationship. Constraints, the referencing field and
        /// the referencing table are therefore null, and the per-target navigation names go in
        /// fieldNames instead.
        /// </summary>
        private static CdsNavigationTypeDefinition ParseColumnTypePolymorphic(string propName, string[] targets, List<string> fieldNames, TypeFlag flags) => new CdsNavigationTypeDefinition(
            propertyName: propName,
            targets: targets,
            fieldNames: fieldNames,
            array: false,
            flags: flags,
            constraints: null,
            referencingFieldName: null,
            referencingTableName: null,
            schemaName: null);

        /// <summary>
        /// Only the bounds and WadlDType vary; format, data format and default value are left null,
        /// and the flags come from the attribute.
        /// </summary>
        private static JsonNumberTypeDefinition ParseColumnTypeNumberCore(AttributeMetadata attributeMetadata, double? minimum, double? maximum, WadlDType wadlDType = WadlDType.Number) => new JsonNumberTypeDefinition(format: null, wadlDType: wadlDType, dataFormat: null, minimum: minimum, maximum: maximum, defaultValue: null, flags: CreateColumnTypeFlag(attributeMetadata));

        private static JsonDecimalTypeDefinition ParseColumnTypeDecimalCore(AttributeMetadata attributeMetadata, decimal? minimum, decimal? maximum) => new JsonDecimalTypeDefinition(format: null, dataFormat: null, minimum: minimum, maximum: maximum, defaultValue: null, flags: CreateColumnTypeFlag(attributeMetadata));

        /// <summary>
        /// Shared by the string, memo and activitytypecode paths, which differ only in length range
        /// and data format.
        /// </summary>
        private static JsonStringTypeDefinition ParseColumnTypeStringCore(AttributeMetadata attributeMetadata, long minLength, long maxLength, DataFormat? dataFormat) => new JsonStringTypeDefinition(xsdDatatype: null, dtype: WadlDType.String, dataFormat: dataFormat, minLength: minLength, maxLength: maxLength, defaultValue: null, flags: CreateColumnTypeFlag(attributeMetadata));

        /// <summary>
        /// Combines Required, Hidden and ReadOnly. A required String with an AutoNumberFormat is
        /// not flagged Required, since the server fills it. An EntityName attribute is Hidden even
        /// when visible.
        /// </summary>
        private static TypeFlag CreateColumnTypeFlag(AttributeMetadata attributeMetadata)
        {
            var typeFlag = TypeFlag.None;

            if (attributeMetadata.IsRequired() && string.IsNullOrEmpty(attributeMetadata.AutoNumberFormat))
            {
                typeFlag |= TypeFlag.Required;
            }

            if (!attributeMetadata.IsVisible() || attributeMetadata is EntityNameAttributeMetadata)
            {
                typeFlag |= TypeFlag.Hidden;
            }

            if (attributeMetadata.IsReadOnly())
            {
                typeFlag |= TypeFlag.ReadOnly;
            }

            return typeFlag;
        }
    }
}
