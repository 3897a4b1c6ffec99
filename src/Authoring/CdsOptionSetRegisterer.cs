/*
 * Turns the metadata of Dataverse choice and yes/no columns into a map from integer value to
 * label, then registers that map with an option set document. Each of the two entry points builds
 * the map in its own way and sets the column name from the attribute's logical name. Both then
 * pass the map to one shared private method. That method works out the set's name, display name
 * and global flag, and calls RegisterOrRefreshOptionSet. The list of OptionSetInfoMapping holders
 * (data set, invariant and display names) is optional and is handed on to the document unchanged.
 */
using Microsoft.AppMagic.Authoring.CdsService;
using Microsoft.PowerFx.Core.Entities;
using Microsoft.Xrm.Sdk.Metadata;
using System.Collections.Generic;

namespace Microsoft.AppMagic.Authoring
{
    internal sealed class OptionSetInfoMapping
    {
        public string dataSetName;
        public string invariantName;
        public string displayName;

        public OptionSetInfoMapping(string _dataSetName, string _invariantName, string _displayName)
        {
            this.dataSetName = _dataSetName;
            this.invariantName = _invariantName;
            this.displayName = _displayName;
        }
    }

    internal static class CdsOptionSetRegisterer
    {

        internal static bool TryRegisterParsedOptionSet(
            IExternalOptionSetDocument document,
            EnumAttributeMetadata metadata,
            string entityName,
            string datasetName,
            out string columnName,
            out IExternalOptionSet optionSet,
            List<OptionSetInfoMapping> optionSetInfoMappings = null)
        {
            columnName = metadata.LogicalName;

            var optionSetValues =
                new Dictionary<int, string>();

            foreach (var option in metadata.OptionSet.Options)
            {
                // Each option's integer value becomes a key, with its user-localized label as the
                // value, or the value's own text when no localized label exists. For example,
                // value 100000001 with no label maps to "100000001". Two options with the same
                // value would make Dictionary.Add throw.
                optionSetValues.Add(option.Value.Value, option.Label.UserLocalizedLabel?.Label ?? option.Value.ToString());
            }

            return TryRegisterOptionSetByValues(
                document,
                metadata,
                optionSetMetadata: metadata.OptionSet,
                entityName,
                optionSetValues,
                datasetName,
                isBooleanValued: false,
                columnName,
                out optionSet,
                optionSetInfoMappings
            );
        }

        /// <summary>
        /// Keys are fixed: 1 always holds the true label and 0 the false label, whatever values the
        /// options carry. If either option is missing, the labels "True" and "False" are used
        /// instead.
        /// </summary>
        internal static bool TryRegisterParsedBooleanOptionSet(
            IExternalOptionSetDocument document,
            BooleanAttributeMetadata metadata,
            string entityName,
            string datasetName,
            out string columnName,
            out IExternalOptionSet optionSet,
            List<OptionSetInfoMapping> optionSetInfoMappings = null
        )
        {
            columnName = metadata.LogicalName;

            // It appears that service will always return a BooleanOptionSetMetadata here
            // but if it doesn't, use the default values.
            var optionSetValues = metadata.OptionSet.TrueOption != null && metadata.OptionSet.FalseOption != null
                ? new Dictionary<int, string>()
                {
                    { 1, metadata.OptionSet.TrueOption.Label.UserLocalizedLabel?.Label ?? metadata.OptionSet.TrueOption.Value.ToString() },
                    { 0, metadata.OptionSet.FalseOption.Label.UserLocalizedLabel?.Label ?? metadata.OptionSet.FalseOption.Value.ToString() }
                }
                : new Dictionary<int, string>()
                {
                    { 1, "True" },
                    { 0, "False" }
                };

            return TryRegisterOptionSetByValues(
                document,
                metadata,
                metadata.OptionSet,
                entityName,
                optionSetValues,
                datasetName,
                isBooleanValued: true,
                columnName,
                out optionSet,
                optionSetInfoMappings
            );
        }

        /// <summary>
        /// Always returns true. The out option set is whatever the document returns from
        /// RegisterOrRefreshOptionSet.
        /// </summary>
        private static bool TryRegisterOptionSetByValues(
            IExternalOptionSetDocument document,
            AttributeMetadata metadata,
            OptionSetMetadataBase optionSetMetadata,
            string entityName,
            Dictionary<int, string> optionSetValues,
            string datasetName,
            bool isBooleanValued,
            string columnName,
            out IExternalOptionSet optionSet,
            List<OptionSetInfoMapping> optionSetInfoMappings = null
        )
        {

            // A set counts as global only when it is flagged global and has a non-blank localized
            // display name. Because of that check, the display-name choice below can dereference
            // that label without null checks.
            var isGlobal = optionSetMetadata.IsGlobal == true && !string.IsNullOrWhiteSpace(optionSetMetadata.DisplayName?.UserLocalizedLabel?.Label);
            // An unnamed option set falls back to the attribute's metadata id as text. Both this
            // line and the next assume the attribute has a MetadataId.
            var name = !string.IsNullOrEmpty(optionSetMetadata.Name) ? optionSetMetadata.Name! : metadata.MetadataId!.ToString()!;

            var metadataId = metadata.MetadataId!.ToString()!;
            var schemaName = metadata.SchemaName;

            // A non-global set takes the attribute's localized display name, or the attribute's
            // schema name when that label is absent.
            var optionSetDisplayName = !isGlobal ? metadata.DisplayName?.UserLocalizedLabel?.Label ?? schemaName : optionSetMetadata.DisplayName!.UserLocalizedLabel!.Label!;

            optionSet = document.RegisterOrRefreshOptionSet(
                name,
                datasetName,
                entityName,
                columnName,
                metadataId,
                optionSetDisplayName,
                optionSetMetadataId: optionSetMetadata.MetadataId!.ToString()!,
                logicalName: optionSetMetadata.Name, // Global option sets still have a Name (eg. cr406_picklist1)
                optionSetTypeName: metadata.AttributeTypeName.Value,
                optionSetValues,
                isGlobal,
                isBooleanValued,
                optionSetInfoMappings
            );

            return true;
        }
    }
}
