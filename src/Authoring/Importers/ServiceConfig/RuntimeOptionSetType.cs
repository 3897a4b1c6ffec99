/*
 * Wraps an option set name with a DType fixed at construction; ComputeDType returns that DType
 * unchanged, ignoring depth and lazy loading and never reporting truncation, and only the root
 * pointer resolves to this type.
 */
using Microsoft.AppMagic.Common;
using Microsoft.PowerFx.Core.Types;
using Microsoft.PowerFx.Core.Utils;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    internal class RuntimeOptionSetType : IServiceRuntimeDataType
    {
        public readonly string OptionSetName;
        /// <summary>
        /// The Invalid initial value is always replaced by the constructor argument.
        /// </summary>
        DType _dType = DType.Invalid;

        public RuntimeOptionSetType(string optionSetName, DType dType)
        {
            this.OptionSetName = optionSetName;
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
