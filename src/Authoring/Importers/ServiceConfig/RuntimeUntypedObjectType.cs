/*
 * Represents values of unknown shape through the shared instance: ComputeDType gives
 * DType.UntypedObject with no truncation whatever the depth or lazy flag, and no pointer below the
 * root resolves.
 */
using Microsoft.AppMagic.Common;
using Microsoft.PowerFx.Core.Types;
using Microsoft.PowerFx.Core.Utils;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    internal class RuntimeUntypedObjectType : IServiceRuntimeDataType
    {
        // We only need a single RuntimeUntypedObjectType for all objects, since they are identical.
        private static RuntimeUntypedObjectType _runtimeUntypedObjectType = new RuntimeUntypedObjectType();
        /// <summary>
        /// Returns the same object on every call, so every untyped object type is one reference.
        /// </summary>
        internal static RuntimeUntypedObjectType GetInstance() { return _runtimeUntypedObjectType; }

        public DTypeInfo ComputeDType(int maxSchemaDepth, bool useLazyLoading = false)
        {
            return new DTypeInfo(DType.UntypedObject, false);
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
