/*
 * Describes how a CDS data source behaves through fixed capability flags and the set of filter
 * operation names reported as supported. Every member is a constant or a static array, so no
 * instance has to be created to read them.
 */
using Microsoft.AppMagic.Authoring.Importers.ServiceConfig;
using Microsoft.PowerFx.Core.Types;
using Microsoft.PowerFx.Core.Utils;
using Microsoft.Xrm.Sdk.Metadata;

namespace Microsoft.AppMagic.Authoring.Importers.DataDescription
{
    /// <summary>
    /// Represents a behavioral description of a CDS data source.
    /// </summary>
    internal class CdsCapabilities
    {
        /// <summary>
        /// Because these are const, the C# compiler copies their values into each consuming
        /// assembly when it is built.
        /// </summary>
        public const bool IsOnlyServerPagable = true;
        public const bool Sortable = true;
        public const bool Filterable = true;
        public const bool Groupable = false;
        public const bool Selectable = true;
        public const bool SupportsRecordPermission = true;

        public static readonly string[] FilterFunctionSupport = new string[] { 
            "eq",
            "ne",
            "gt",
            "ge",
            "lt",
            "le",
            "and",
            "or",
            "cdsin",
            "contains",
            "startswith",
            "endswith",
            "not",
            "null",
            "sum",
            "average",
            "min",
            "max",
            "count",
            "countdistinct",
            "top",
            "astype",
            "arraylookup"
        };
    }
}
