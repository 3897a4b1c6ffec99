using System.Text.Json.Serialization;
using System.Xml.Linq;
using Microsoft.PowerFx.Core.App;
using Microsoft.PowerFx.Core.Types;
using Microsoft.PowerFx.Dataverse.Parser.Importers.ServiceConfig.JsonConverters;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    /// <summary>
    /// Base of every type definition. The flags give the required, hidden and read-only state.
    /// </summary>
    internal abstract class JsonDataTypeDefinition : IJsonDataTypeDefinition
    {
        private readonly DataFormat? _dataFormat;
        private readonly TypeFlag _flags;

        protected JsonDataTypeDefinition(DataFormat? dataFormat, TypeFlag flags = TypeFlag.None, bool supportsExtendedMetadata = false)
        {
            _dataFormat = dataFormat;
            _flags = flags;
            SupportsExtendedMetadata = supportsExtendedMetadata;
        }

        [JsonIgnore]
        public bool IsRequired => _flags.HasFlag(TypeFlag.Required);

        [JsonIgnore]
        public bool IsHidden => _flags.HasFlag(TypeFlag.Hidden);

        [JsonIgnore]
        public bool IsReadOnly => _flags.HasFlag(TypeFlag.ReadOnly);

        [JsonIgnore]
        public string AllowedValues { get; protected set; }

        /// <summary>
        /// When set, a row type built from this definition leaves its hidden columns out.
        /// </summary>
        [JsonIgnore]
        public bool SupportsExtendedMetadata { get; set; }

        // Explicit, so that DataFormat inside a subclass still names the enum.
        DataFormat? IJsonDataTypeDefinition.DataFormat => _dataFormat;

        [JsonIgnore]
        public abstract DKind DKind { get; }

        public abstract IServiceRuntimeDataType GetRuntimeType();
    }

    /// <summary>
    /// A JSON primitive: its kind and runtime type follow from its WADL data type.
    /// </summary>
    internal abstract class JsonPrimitiveTypeDefinition : JsonDataTypeDefinition, IJsonDataTypeWithWadlType
    {
        protected JsonPrimitiveTypeDefinition(JsonPrimitiveType primitiveType, XName xsdDatatype, WadlDType dtype, DataFormat? dataFormat, string defaultValue, TypeFlag flags, string allowedValues)
            : base(dataFormat, flags)
        {
            PrimitiveType = primitiveType;
            XsdDatatype = xsdDatatype;
            DType = dtype;
            DefaultValue = defaultValue;
            AllowedValues = allowedValues;
        }

        [JsonIgnore]
        public JsonPrimitiveType PrimitiveType { get; }

        [JsonIgnore]
        public XName XsdDatatype { get; }

        [JsonInclude]
        [JsonPropertyName("dtype")]
        [JsonConverter(typeof(WadlTypeJsonConverter))]
        public WadlDType DType { get; }

        [JsonPropertyName("defaultValue")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string DefaultValue { get; }

        [JsonIgnore]
        public override DKind DKind => DType.ToDKind();

        public override IServiceRuntimeDataType GetRuntimeType()
        {
            return RuntimePrimitiveType.Get(DType);
        }
    }
}
