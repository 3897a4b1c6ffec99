/*
 * Makes a table type whose computed DType is wrapped as an attachment type, built from a value
 * definition whose runtime type must be a record.
 */
using Microsoft.PowerFx.Core.Types;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    internal class RuntimeAttachmentTableType : RuntimeTableType
    {
        public RuntimeAttachmentTableType(RuntimeRecordType recordType) : base (recordType)
        {
        }

        public static RuntimeAttachmentTableType createAttachmentTableOfValues(IJsonDataTypeDefinition valueTypeDef)
        {
            var valueType = valueTypeDef.GetRuntimeType();

            // The cast throws InvalidCastException if the definition's runtime type is not a
            // RuntimeRecordType.
            return new RuntimeAttachmentTableType((RuntimeRecordType)valueType);
        }

        public override DTypeInfo ComputeDType(int maxSchemaDepth, bool useLazyLoading = false)
        {
            // Computed eagerly whatever useLazyLoading asks, so the base result is a concrete
            // table for CreateAttachmentType to wrap; the truncation flag is kept unchanged.
            DTypeInfo typeInfo = base.ComputeDType(maxSchemaDepth, useLazyLoading: false);
            return new DTypeInfo(DType.CreateAttachmentType(typeInfo.DType), typeInfo.IsTruncated);
        }
    }
}
