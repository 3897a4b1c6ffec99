using Microsoft.PowerFx.Core.Types;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    /// <summary>
    /// A computed DType, and whether the depth limit cut any part of it.
    /// </summary>
    internal sealed class DTypeInfo
    {
        public DTypeInfo(DType dType, bool isTruncated)
        {
            DType = dType;
            IsTruncated = isTruncated;
        }

        public DType DType { get; }

        public bool IsTruncated { get; }
    }
}
