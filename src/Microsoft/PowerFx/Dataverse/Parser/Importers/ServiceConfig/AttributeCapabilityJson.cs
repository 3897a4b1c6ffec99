/*
 * Models a table's paging, sort, selection, filter and group restrictions and its per-column
 * capabilities for System.Text.Json output. Column capabilities form a tree: ColumnCapabilities
 * and ComplexColumnCapabilties each hold a dictionary of children keyed by column name, typed as
 * the abstract ColumnCapabilitiesBase and filled by AddColumnCapability after construction. Fields
 * are set once in constructors; JsonInclude makes the serializer write these public fields, and
 * the JsonIgnore conditions drop null members so an absent restriction leaves no key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using Microsoft.AppMagic.Authoring.Importers.DataDescription;


namespace Microsoft.PowerFx.Dataverse.Parser.Importers.ServiceConfig
{
    /// <summary>
    /// Unlike the other types here, this one carries no JSON attributes.
    /// </summary>
    internal sealed class PagingCapabilities
    {
        public readonly bool IsOnlyServerPagable;
        public readonly string[] ServerPagingOptions;

        public PagingCapabilities(bool isOnlyServerPagable, string[] serverPagingOptions)
        {
            IsOnlyServerPagable = isOnlyServerPagable;

            ServerPagingOptions = serverPagingOptions;
        }
    }

    internal sealed class ColumnCapabilitiesDefinition
    {
        [JsonInclude]
        [JsonPropertyName("filterFunctions")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public readonly string[] FilterFunctions;

        [JsonInclude]
        [JsonPropertyName("queryAlias")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public readonly string QueryAlias;

        /// <summary>
        /// WhenWritingDefault on a nullable bool leaves out only null; an explicit false is still
        /// written as "isChoice": false.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("isChoice")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public readonly bool? IsChoice;

        public ColumnCapabilitiesDefinition(string[] filterFunction, string alias, bool? isChoice)
        {
            FilterFunctions = filterFunction;
            QueryAlias = alias;
            IsChoice = isChoice;
        }
    }

    /// <summary>
    /// Values typed as this base, such as the entries of the child dictionaries, are serialized
    /// through JsonConverters.AbstractTypeConverter.
    /// </summary>
    [JsonConverter(typeof(JsonConverters.AbstractTypeConverter<ColumnCapabilitiesBase>))]
    internal abstract class ColumnCapabilitiesBase
    {
        protected ColumnCapabilitiesBase()
        {
        }
    }

    internal sealed class ColumnCapabilities : ColumnCapabilitiesBase, IColumnsCapabilities
    {
        /// <summary>
        /// Never null after construction; it starts empty and grows only through
        /// AddColumnCapability.
        /// </summary>
        private Dictionary<string, ColumnCapabilitiesBase> _childColumnsCapabilities;

        [JsonInclude]
        [JsonPropertyName("capabilities")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public readonly ColumnCapabilitiesDefinition Capabilities;

        /// <summary>
        /// Returns null while no child has been added, which WhenWritingNull turns into a missing
        /// "properties" key; once a child exists, the dictionary itself is returned.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("properties")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public Dictionary<string, ColumnCapabilitiesBase> Properties => _childColumnsCapabilities.Any() ? _childColumnsCapabilities : null;

        /// <summary>
        /// Dictionary.Add throws on a null name or on a name already present, so each child column
        /// name can be added only once.
        /// </summary>
        public void AddColumnCapability(string name, ColumnCapabilitiesBase capability)
        {
            _childColumnsCapabilities.Add(name, capability);
        }

        public ColumnCapabilities(ColumnCapabilitiesDefinition capability)
        {
            Capabilities = capability;
            _childColumnsCapabilities = new Dictionary<string, ColumnCapabilitiesBase>();
        }
    }

    /// <summary>
    /// Has no JSON member attributes; its output comes from
    /// JsonConverters.ComplexColumnCapabiltiesConverter.
    /// </summary>
    [JsonConverter(typeof(JsonConverters.ComplexColumnCapabiltiesConverter))]
    internal sealed class ComplexColumnCapabilties : ColumnCapabilitiesBase, IColumnsCapabilities
    {
        /// <summary>
        /// Internal, unlike the private dictionary in ColumnCapabilities, so other code in the
        /// assembly can reach it directly.
        /// </summary>
        internal Dictionary<string, ColumnCapabilitiesBase> _childColumnsCapabilities;

        public ComplexColumnCapabilties()
        {
            _childColumnsCapabilities = new Dictionary<string, ColumnCapabilitiesBase>();
        }

        public void AddColumnCapability(string name, ColumnCapabilitiesBase capability)
        {
            _childColumnsCapabilities.Add(name, capability);
        }
    }

    internal sealed class SortRestriction
    {
        [JsonInclude]
        [JsonPropertyName("ascendingOnlyProperties")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public readonly List<string> AscendingOnlyProperties;

        [JsonInclude]
        [JsonPropertyName("unsortableProperties")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public readonly List<string> UnsortableProperties;

        /// <summary>
        /// Parameter order is the reverse of the field order; swapping the arguments swaps the two
        /// lists under their JSON keys.
        /// </summary>
        public SortRestriction(List<string> unsortableProperties, List<string> ascendingOnlyProperties)
        {
            AscendingOnlyProperties = ascendingOnlyProperties;
            UnsortableProperties = unsortableProperties;
        }
    }

    internal sealed class SelectionRestriction
    {
        /// <summary>
        /// Always written, false included, since this field has no JsonIgnore condition.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("selectable")]
        public readonly bool IsSelectable;

        public SelectionRestriction(bool isSelectable)
        {
            IsSelectable = isSelectable;
        }
    }

    internal sealed class FilterRestriction
    {
        [JsonInclude]
        [JsonPropertyName("requiredProperties")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public readonly List<string> RequiredProperties;

        [JsonInclude]
        [JsonPropertyName("nonFilterableProperties")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public readonly List<string> NonFilterableProperties;

        /// <summary>
        /// A null list drops its key from the JSON, but an empty list is still written as [].
        /// </summary>
        public FilterRestriction(List<string> requiredProperties, List<string> nonFilterableProperties)
        {
            RequiredProperties = requiredProperties;

            NonFilterableProperties = nonFilterableProperties;
        }
    }

    internal sealed class GroupRestriction
    {
        [JsonInclude]
        [JsonPropertyName("ungroupableProperties")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public readonly List<string> UngroupableProperties;

        /// <summary>
        /// A null list writes this restriction as {}, since its only member is then left out.
        /// </summary>
        public GroupRestriction(List<string> ungroupableProperties)
        {
            UngroupableProperties = ungroupableProperties;
        }
    }
}
