/*
 * Declares the contract for an option set: its invariant and display names, the column and entity
 * it is tied to, whether it is global, and its options keyed by integer value. A document contract
 * registers or refreshes an option set from those details and returns it, and MaxSchemaDepth fixes
 * a shared depth limit of five.
 */
namespace Microsoft.AppMagic.Authoring
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.PowerFx.Core.App;
    using Microsoft.PowerFx.Core.Entities;
    using Microsoft.PowerFx.Core.Types;
    using Microsoft.PowerFx.Core.Utils;

    /// <summary>
    /// Convenience interface for an Option Set.
    /// </summary>
    internal interface ICdsOptionSetInfo : IExternalOptionSet
    {
        string InvariantName { get; }

        string Name { get; }

        string RelatedColumnInvariantName { get; }

        string RelatedEntityName { get; }

        bool IsGlobal { get; }

        IReadOnlyDictionary<int, string> Options { get; }
    }

    internal interface IExternalOptionSetDocument
    {
        IExternalOptionSet RegisterOrRefreshOptionSet(string invariantName, string datasetName, string entityName, string columnName, string metadataId, string optionSetName, string optionSetMetadataId, string logicalName, string optionSetTypeName, Dictionary<int, string> optionSetValues, bool isGlobal, bool isBooleanValued, List<OptionSetInfoMapping> optionSetInfoMappings = null);
    }

    internal static class TabularDataSourceConstants
    {
        public const int MaxSchemaDepth = 5;
    }
}
