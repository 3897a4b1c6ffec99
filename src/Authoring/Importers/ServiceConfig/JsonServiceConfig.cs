namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Text.Json.Serialization;
    using Microsoft.AppMagic.Authoring.Importers.DataDescription;
    using Microsoft.AppMagic.Common;
    using Microsoft.PowerFx.Core.App;
    using Microsoft.PowerFx.Core.Localization;
    using Microsoft.PowerFx.Core.Types;
    using Microsoft.PowerFx.Core.Utils;
    using Microsoft.PowerFx.Dataverse.Parser.Importers.ServiceConfig.JsonConverters;

    /// <summary>
    /// Polymorphic JSON goes through the custom converter. The members marked JsonIgnore are
    /// derived values and are not written.
    /// </summary>
    [JsonConverter(typeof(IJsonDataTypeDefinitionConverter))]
    internal interface IJsonDataTypeDefinition
    {
        [JsonIgnore]
        bool IsRequired { get; }

        [JsonIgnore]
        bool IsHidden { get; }

        [JsonIgnore]
        bool IsReadOnly { get; }

        [JsonIgnore]
        DKind DKind { get; }


        [JsonIgnore]
        DataFormat? DataFormat { get; }

        [JsonIgnore]
        string AllowedValues { get; }

        IServiceRuntimeDataType GetRuntimeType();
    }

    internal interface IJsonDataTypeWithWadlType : IJsonDataTypeDefinition
    {
        [JsonIgnore]
        WadlDType DType { get; }
    }

    /// <summary>
    /// Represents a type that can be used during runtime.
    /// This differs from a JsonDataTypeDefinition because a JsonDataTypeDefinition can't exist independently
    /// The runtime type holds all the information needed
    /// Multiple JsonDataTypeDefinion can map to a same RuntimeType
    /// </summary>
    internal interface IServiceRuntimeDataType
    {
        /// <summary>
        /// Returns false when no value type exists at the pointer. For the root pointer, this type
        /// itself is the answer.
        /// </summary>
        bool TryGetValueTypeAt(JsonPointer pointer, out IServiceRuntimeDataType valueType);

        /// <summary>
        /// Converts this into a DType.
        /// This takes into account dependencies versus containment versus definition,
        /// and so can stack overflow if there's no limit on dependency depth.
        /// </summary>
        /// <param name="maxSchemaDepth">the maximum depth of look through in a dependency graph.</param>
        /// <param name="useLazyLoading">use lazy loading entity metadata.</param>
        /// <returns>A DType with information from this, trimmed to maxSchemaDepth</returns>
        DTypeInfo ComputeDType(int maxSchemaDepth, bool useLazyLoading = false);
    }

    [JsonConverter(typeof(AbstractTypeConverter<ITypedDefinitionMetadata>))]
    internal interface ITypedDefinitionMetadata
    {
        IJsonDataTypeDefinition TypeDefinition { get; set; }

        /// <summary>
        /// Returns a copy that carries the given type and does not change this instance's
        /// TypeDefinition.
        /// </summary>
        ITypedDefinitionMetadata CloneWithType(string guid, string prefix, IJsonDataTypeDefinition type);
    }

    /// <summary>
    /// The numeric values may appear in serialized config, so they should be kept as they are.
    /// </summary>
    internal enum ResultForm
    {
        /// <summary>
        /// Request does not return a result.
        /// </summary>
        Void = 0,

        /// <summary>
        /// The result of the query/operation is self.
        /// </summary>
        Self = 1,

        /// <summary>
        /// The result of the query/operation maps to a single data record.
        /// E.g. the record itself.
        /// </summary>
        Single = 2,

        /// <summary>
        /// The result of the query/operation maps to an aggregated data record (table).
        /// E.g. a collection of records or actions.
        /// </summary>
        Aggregate = 3
    }

    internal enum ParamStyle
    {
        Header = 0,
        Query = 1,
        Template = 2,
        Plain = 3
    }

    /// <summary>
    /// A value that is missing from JSON deserializes to 0, which is NotUsed.
    /// </summary>
    internal enum ParamPathFormat
    {
        /// <remarks>
        /// NOTE: .NET Core reflection does not provide a way to check for default enum values
        /// when processing JSON.  So it will assume some value if not specified and none of
        /// the provided ones is `0`.  Thus the `default = 0` value.
        /// </remarks>
        NotUsed = 0,
        JsonPointer = 1,
        XPath = 2
    }

    /// <summary>
    /// These members have no explicit values, so reordering them changes their numbers; append new
    /// members at the end.
    /// </summary>
    internal enum JsonPrimitiveType
    {
        Boolean,
        Number,
        String,
        Decimal
    }

    internal enum MediaKind
    {
        Image,
        Video,
        Audio,
        None,
        Media,
        Document,
        Unsupported
    }

    /// <summary>
    /// When the style is missing from JSON it defaults to 0, which is Single.
    /// </summary>
    internal enum QuoteStyle
    {
        /// <remarks>
        /// Single must be 0 for JSON work to be expedient
        /// </remarks>
        Single = 0,
        Double = 1
    }

    /// <summary>
    /// The zero value is the default when the format is unspecified.
    /// </summary>
    internal enum DateTimeFormat
    {
        Iso8601ExtendedUtc = 0,
        Iso8601Datetime = 1
    }

    internal enum DateTimeBehavior
    {
        UserLocal = 0,
        NoTimeZone = 1
    }

    internal enum MediaUploadType
    {
        UploadFile = 0,
        InlineDataUri = 1
    }
}
