using Microsoft.AppMagic.Authoring.CdsService;
using Microsoft.PowerFx.Core;

namespace Microsoft.AppMagic.Authoring.Importers.DataDescription
{
    /// <summary>
    /// What the caller knows of a table beside its metadata: whether it is read-only, its display
    /// format, and the display names of the tables it relates to.
    /// </summary>
    internal sealed class CdsTableOptions
    {
        public bool IsReadOnly { get; set; }

        public CdsDisplayFormat DisplayFormat { get; set; }

        public IDisplayNameProvider TableDisplayNames { get; set; }
    }
}
