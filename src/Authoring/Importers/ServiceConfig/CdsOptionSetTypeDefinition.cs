/*
 * Describes an option set column for serialization and runtime typing. The constructor derives the
 * option set value DType and the global flag from the related option set info. The serialized
 * option values are read from that same info each time they are written, not stored on this
 * object.
 */
using Microsoft.AppMagic.Authoring.CdsService;
using Microsoft.PowerFx.Core.App;
using Microsoft.PowerFx.Core.Entities;
using Microsoft.PowerFx.Core.Types;
using Microsoft.PowerFx.Core.Utils;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    internal class CdsOptionSetTypeDefinition : JsonDataTypeDefinition
    {
        private readonly ICdsOptionSetInfo _relatedOptionSet;

        [JsonInclude]
        [JsonPropertyName("boundDataSet")]
        public readonly string _dataSetName;

        /// <summary>
        /// The map is fetched from the related option set on each read, and is omitted when it is
        /// null.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("optionValues")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public IReadOnlyDictionary<int, string> _options => _relatedOptionSet.Options;

        [JsonInclude]
        [JsonPropertyName("deftype")]
        public readonly string _defType = "CdsOptionSet";

        public CdsOptionSetTypeDefinition(string dataSetName, string logicalName, string displayName, bool isBoolean, string description, ICdsOptionSetInfo relatedOptionSet, string optionSetType, TypeFlag flags)
            : base(default, flags)
        {
            _dataSetName = dataSetName;

            // The logical name is kept as Title and serialized under "name".
            this.Title = logicalName;
            this.IsBoolean = isBoolean;
            this.Description = description;
            // The display name passes through DName.MakeValid, and its out result is discarded.
            this.DisplayName = DName.MakeValid(displayName, out _);
            this.OptionSetType = optionSetType;

            DType = DType.CreateOptionSetValueType(relatedOptionSet);
            _relatedOptionSet = relatedOptionSet;
            IsGlobal = relatedOptionSet.IsGlobal;
        }

        [JsonIgnore]
        public DType DType { get; }

        [JsonIgnore]
        public override DKind DKind => DKind.OptionSet;

        [JsonIgnore]
        public bool IsBoolean { get; }

        [JsonIgnore]
        public bool IsGlobal { get; }

        [JsonInclude]
        [JsonPropertyName("name")]
        public string Title { get; }

        [JsonIgnore]
        public string Description { get; }

        [JsonIgnore]
        public string DisplayName { get; }

        [JsonInclude]
        [JsonPropertyName("optionSetType")]
        public string OptionSetType { get; }
        public override IServiceRuntimeDataType GetRuntimeType()
        {
            // The runtime type pairs the logical name with the option set value DType built in the
            // constructor.
            return new RuntimeOptionSetType(Title, DType);
        }
    }
}
