using Microsoft.PowerFx.Core.App;
using Microsoft.PowerFx.Core.Types;
using System.Text.Json.Serialization;
using Microsoft.PowerFx.Dataverse.Parser.Importers.ServiceConfig;
using Microsoft.PowerFx.Dataverse.Parser.Importers.ServiceConfig.JsonConverters;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    /// <summary>
    /// Base class for binary data types. These are bits of data eg. media, images, blob.
    /// </summary>
    internal abstract class BinaryDataTypeDefinitionBase : JsonDataTypeDefinition, IJsonDataTypeWithWadlType
    {
        /// <summary>
        /// Discriminator written as "deftype"; subclasses pass either "BlobTType" or "Base64TType"
        /// so readers can tell the concrete definition apart.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("deftype")]
        public readonly string _defType;

        // Data type for this binary data (can be either blob, image or media)
        [JsonInclude]
        [JsonPropertyName("dtype")]
        [JsonConverter(typeof(WadlTypeJsonConverter))]
        public WadlDType DType { get; }

        /// <summary>
        /// Derived from DType on every read, so the kind always follows the binary data type chosen
        /// in the constructor.
        /// </summary>
        [JsonIgnore]
        public override DKind DKind => DType.ToDKind();

        // Media kind: Ignored for blob, either Base64 image or media for image and media respectively.
        [JsonIgnore]
        public MediaKind? MediaKind { get; }

        /// <summary>
        /// Passes default as the data format to the base; only the dtype, flags and media kind
        /// distinguish binary definitions.
        /// </summary>
        protected BinaryDataTypeDefinitionBase(WadlDType dtype, string defType, TypeFlag flags = TypeFlag.None, MediaKind? mediaKind = null)
            : base(default, flags)
        {
            DType = dtype;
            MediaKind = mediaKind;
            _defType = defType;
        }

        private static readonly WadlDType[] ValidWadlDTypes = { WadlDType.Image, WadlDType.Media, WadlDType.Blob };
        private static readonly string[] ValidDefTypes = { "BlobTType", "Base64TType" };

        public override IServiceRuntimeDataType GetRuntimeType()
        {
            // The runtime type is a primitive keyed only by DType, so two definitions with the
            // same dtype but different media kinds yield the same runtime type.
            return RuntimePrimitiveType.Get(DType);
        }
    }

    /// <summary>
    /// Blob definition never carries a media kind; the base always receives null for it.
    /// </summary>
    internal sealed class BlobTTypeDefinition : BinaryDataTypeDefinitionBase
    {
        public BlobTTypeDefinition(WadlDType dtype, TypeFlag flags = TypeFlag.None)
            : base(dtype, "BlobTType", flags, null)
        {
        }
    }

    /// <summary>
    /// Base64TTypes are data that are already downloaded and present in memory in Base64 format
    /// eg. Image attachment of emails in Office365 outlook are already in Base64 format in the overrided emails.
    /// </summary>
    internal sealed class Base64TTypeDefinition : BinaryDataTypeDefinitionBase
    {
        /// <summary>
        /// Maps a media kind onto a binary dtype: no value gives Blob, Media and Document give
        /// Media, and every other value falls back to Image.
        /// </summary>
        private static WadlDType MediaKindToDType(MediaKind? mediaKind)
        {
            if (!mediaKind.HasValue)
            {
                return WadlDType.Blob;
            }

            switch (mediaKind.Value)
            {
                case global::Microsoft.AppMagic.Authoring.Importers.ServiceConfig.MediaKind.Media:
                case global::Microsoft.AppMagic.Authoring.Importers.ServiceConfig.MediaKind.Document:
                    return WadlDType.Media;

                // None, Unsupported and any later enum member are treated as images rather than
                // rejected.
                case global::Microsoft.AppMagic.Authoring.Importers.ServiceConfig.MediaKind.None:
                case global::Microsoft.AppMagic.Authoring.Importers.ServiceConfig.MediaKind.Image:
                case global::Microsoft.AppMagic.Authoring.Importers.ServiceConfig.MediaKind.Unsupported:
                default:
                    return WadlDType.Image;
            }
        }

        /// <summary>
        /// The dtype is computed from the media kind before the private constructor runs, so the
        /// two always agree.
        /// </summary>
        public Base64TTypeDefinition(MediaKind? mediaKind, TypeFlag flags)
            : this(MediaKindToDType(mediaKind), flags, mediaKind)
        {
        }

        /// <summary>
        /// Here the dtype is taken as given and the media kind stays null.
        /// </summary>
        public Base64TTypeDefinition(WadlDType dtype)
            : this(dtype, TypeFlag.None, null)
        {
        }

        private Base64TTypeDefinition(WadlDType dtype, TypeFlag flags, MediaKind? mediaKind)
            : base(dtype, "Base64TType", flags, mediaKind)
        {
        }
    }
}
