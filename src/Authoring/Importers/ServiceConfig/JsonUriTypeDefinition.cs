/*
 * Describes a URI-valued JSON string whose WADL type follows from an optional media kind, passed
 * to the primitive base together with the XSD anyURI datatype.
 */
using System.Text.Json;
using Microsoft.PowerFx.Core.App;
using Microsoft.PowerFx.Core.Types;
using Microsoft.PowerFx.Core.Utils;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    /// <summary>
    /// Describes a JSON URI.
    /// </summary>
    internal sealed class JsonUriTypeDefinition : JsonPrimitiveTypeDefinition
    {
        /// <summary>
        /// Static because it is called inside the base-constructor arguments, before the instance
        /// exists. No kind gives Hyperlink, Audio or Video give MediaUrl, and every other kind
        /// gives ImageUrl.
        /// </summary>
        private static WadlDType MediaKindToDType(MediaKind? mediaKind)
        {
            if (mediaKind == null)
            {
                return WadlDType.Hyperlink;
            }
            else
            {
                switch (mediaKind.Value)
                {
                    case global::Microsoft.AppMagic.Authoring.Importers.ServiceConfig.MediaKind.Audio:
                    case global::Microsoft.AppMagic.Authoring.Importers.ServiceConfig.MediaKind.Video:
                        return WadlDType.MediaUrl;
                    default:
                        return WadlDType.ImageUrl;
                }
            }
        }

        public JsonUriTypeDefinition(MediaKind? mediaKind = null, TypeFlag flags = TypeFlag.None)
            : base(JsonPrimitiveType.String, Microsoft.AppMagic.Common.XsdXNames.AnyUriDatatype, MediaKindToDType(mediaKind), null, null, flags, null)
        {
            MediaKind = mediaKind;
        }

        /// <summary>
        /// The kind as given, null when none was supplied, kept after it has been mapped to the
        /// WADL type.
        /// </summary>
        public MediaKind? MediaKind { get; }
    }
}
