/*
 * Wraps a polymorphic lookup name with a DType fixed at construction; ComputeDType returns that
 * DType unchanged, ignoring depth and lazy loading and never reporting truncation, and only the
 * root pointer resolves to this type.
 */
using Microsoft.AppMagic.Common;
using Microsoft.PowerFx.Core.Types;
using Microsoft.PowerFx.Core.Utils;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    internal class RuntimePolymorphicLookupType : IServiceRuntimeDataType
    {
        public readonly string PolymorphicLookupName;
        /// <summary>
        /// The Polymorphic initial value is always replaced by the constructor argument.
        /// </summary>
        DType _dType = DType.Polymorphic;

        public RuntimePolymorphicLookupType(string polymorphicLookupName, DType dType)
        {
            this.PolymorphicLookupName = polymorphicLookupName;
            this._dType = dType;
        }

        public DTypeInfo ComputeDType(int maxSchemaDepth, bool useLazyLoading = false)
        {
            return new DTypeInfo(this._dType, false);
        }

        public bool TryGetValueTypeAt(JsonPointer pointer, out IServiceRuntimeDataType valueType)
        {
            if (pointer == JsonPointer.RootPointer)
            {
                valueType = this;
                return true;
            }

            valueType = null;
            return false;
        }
    }
}
