/*
 * Holds one table's delegation capabilities as readonly fields set once by the constructor, and
 * System.Text.Json writes them under MetadataConstants keys. Serialization reads the fields plus
 * two computed properties that forward to PagingCapabilities, so the output depends on that object
 * too. The constructor checks nothing. A null reference value drops its key from the output,
 * except PagingCapabilities, which must be set before writing.
 */
using System.Text.Json.Serialization;
using Microsoft.AppMagic.Authoring.Importers.DataDescription;

namespace Microsoft.PowerFx.Dataverse.Parser.Importers.ServiceConfig
{
    /// <summary>
    /// What a table's service supports for query delegation, written under the capability keys
    /// of MetadataConstants. PagingCapabilities has no JSON attributes, so its two values are
    /// written from here; the offline flag has no key and is not written.
    /// </summary>
    internal sealed class ServiceCapabilities
    {
        /// <summary>
        /// JsonInclude makes System.Text.Json write this public field at all, since it skips fields
        /// by default. WhenWritingNull leaves the key out for a null restriction rather than
        /// writing null, and the next five fields pair the attributes the same way.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName(MetadataConstants.SortRestrictions)]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public readonly SortRestriction SortRestriction;

        [JsonInclude]
        [JsonPropertyName(MetadataConstants.FilterRestrictions)]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public readonly FilterRestriction FilterRestriction;

        [JsonInclude]
        [JsonPropertyName(MetadataConstants.SelectionRestriction)]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public readonly SelectionRestriction SelectionRestriction;

        [JsonInclude]
        [JsonPropertyName(MetadataConstants.GroupRestriction)]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public readonly GroupRestriction GroupRestriction;

        [JsonInclude]
        [JsonPropertyName(MetadataConstants.FilterFunctions)]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public readonly string[] FilterFunctions;

        [JsonInclude]
        [JsonPropertyName(MetadataConstants.FilterFunctionSupport)]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public readonly string[] FilterFunctionSupport;

        [JsonIgnore]
        public readonly PagingCapabilities PagingCapabilities;

        /// <summary>
        /// No ignore condition here or on ODataVersion, so both keys are always written, false and
        /// 0 included.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName(MetadataConstants.SupportsRecordPermission)]
        public readonly bool SupportsRecordPermission;

        [JsonInclude]
        [JsonPropertyName(MetadataConstants.ODataversionOption)]
        public readonly int ODataVersion;

        [JsonIgnore]
        public readonly bool IsOfflineInMobileClient;

        public ServiceCapabilities(
            SortRestriction sortRestriction,
            FilterRestriction filterRestriction,
            SelectionRestriction selectionRestriction,
            GroupRestriction groupRestriction,
            string[] filterFunctions,
            string[] filterFunctionSupport,
            PagingCapabilities pagingCapabilities,
            bool supportsRecordPermission,
            int odataVersion,
            bool isOfflineInMobileClient)
        {
            SortRestriction = sortRestriction;
            FilterRestriction = filterRestriction;
            SelectionRestriction = selectionRestriction;
            GroupRestriction = groupRestriction;
            // Both arrays are stored by reference, not copied, so a later change to the caller's
            // array shows up in the serialized output.
            FilterFunctions = filterFunctions;
            FilterFunctionSupport = filterFunctionSupport;
            PagingCapabilities = pagingCapabilities;
            SupportsRecordPermission = supportsRecordPermission;
            ODataVersion = odataVersion;
            IsOfflineInMobileClient = isOfflineInMobileClient;
        }

        /// <summary>
        /// Read on every serialization, so a null PagingCapabilities makes writing fail with
        /// NullReferenceException. This key, unlike ServerPagingOptions below, is written even when
        /// false.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName(MetadataConstants.IsOnlyServerPagable)]
        public bool IsOnlyServerPagable => PagingCapabilities.IsOnlyServerPagable;

        [JsonInclude]
        [JsonPropertyName(MetadataConstants.ServerPagingOptions)]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string[] ServerPagingOptions => PagingCapabilities.ServerPagingOptions;
    }
}
