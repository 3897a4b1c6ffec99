/*
 * Maps WADL data types to Power Fx kinds and types through two parallel switches that must stay in
 * step. The shared static flag PFxV1Semantics changes two mappings in both switches: when it is
 * set, Hyperlink becomes String and Currency becomes Number. The flag is read on every call, so
 * changing it affects all later conversions. ToDTypeSchema goes through ToDType and returns the
 * string form of the type.
 */
using System;
using Microsoft.PowerFx.Core.Types;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    /// <summary>
    /// Extension methods for WADL data types.
    /// </summary>
    internal static class WadlExtensions
    {
        /// <summary>
        /// The flag is global rather than per call: setting it changes the results of all three
        /// methods for every caller in the process.
        /// </summary>
        public static bool PFxV1Semantics = false;
        public static string ToDTypeSchema(this WadlDType wadlDType)
        {
            // Returns whatever DType.ToString produces; an unsupported value throws from ToDType
            // before any string is built.
            return ToDType(wadlDType).ToString();
        }

        /// <summary>
        /// Converts the given <paramref name="wadlDType"/> to an <see cref="DKind"/>.
        /// </summary>
        public static DKind ToDKind(this WadlDType wadlDType)
        {
            // Any value without a case, including enum members added later, falls to the default
            // and throws NotImplementedException.
            switch (wadlDType)
            {
                case WadlDType.Boolean:
                    return DKind.Boolean;
                case WadlDType.Number:
                    return DKind.Number;
                case WadlDType.Decimal:
                    return DKind.Decimal;

                case WadlDType.String:
                    return DKind.String;
                case WadlDType.Hyperlink:
                    return PFxV1Semantics ? DKind.String : DKind.Hyperlink;

                // Media related data types both have URL and native media forms.
                case WadlDType.Blob:
                case WadlDType.BlobUrl:
                    return DKind.Blob;
                case WadlDType.Image:
                case WadlDType.ImageUrl:
                    return DKind.Image;
                case WadlDType.Media:
                case WadlDType.MediaUrl:
                    return DKind.Media;

                case WadlDType.DateTime:
                    return DKind.DateTime;
                case WadlDType.DateTimeNoTimeZone:
                    return DKind.DateTimeNoTimeZone;
                case WadlDType.Date:
                    return DKind.Date;

                case WadlDType.Currency:
                    // Example: with the flag false, Currency gives DKind.Currency; with it true,
                    // Currency gives DKind.Number.
                    return PFxV1Semantics ? DKind.Number : DKind.Currency;

                case WadlDType.Guid:
                    return DKind.Guid;

                default:
                    throw new NotImplementedException();

            }
        }

        /// <summary>
        /// Converts the given <paramref name="wadlDType"/> to a <see cref="DType"/>.
        /// </summary>
        public static DType ToDType(this WadlDType wadlDType)
        {
            // The cases mirror ToDKind one for one, so a type added to one switch but not the
            // other makes the two conversions disagree.
            switch (wadlDType)
            {
                case WadlDType.Boolean:
                    return DType.Boolean;
                case WadlDType.Number:
                    return DType.Number;
                case WadlDType.Decimal:
                    return DType.Decimal;

                case WadlDType.String:
                    return DType.String;
                case WadlDType.Hyperlink:
                    return PFxV1Semantics ? DType.String : DType.Hyperlink;

                // Media related data types both have URL and native media forms.
                case WadlDType.Blob:
                case WadlDType.BlobUrl:
                    return DType.Blob;
                case WadlDType.Image:
                case WadlDType.ImageUrl:
                    return DType.Image;
                case WadlDType.Media:
                case WadlDType.MediaUrl:
                    return DType.Media;

                case WadlDType.DateTime:
                    return DType.DateTime;
                case WadlDType.DateTimeNoTimeZone:
                    return DType.DateTimeNoTimeZone;
                case WadlDType.Date:
                    return DType.Date;

                case WadlDType.Currency:
                    return PFxV1Semantics ? DType.Number : DType.Currency;

                case WadlDType.Guid:
                    return DType.Guid;

                default:
                    throw new NotImplementedException();
            }
        }
    }
}
