using System.Collections.Generic;
using Microsoft.AppMagic.Authoring.Importers.ServiceConfig;
using Microsoft.PowerFx.Types;

namespace Microsoft.PowerFx.Core.Types.BuiltInLazyTypes
{
    /// <summary>
    /// A record type over the columns of a runtime record whose fields are typed through the
    /// getter only when they are read, so a record that contains itself does not recurse forever.
    /// A column for which the getter returns false is left out.
    /// </summary>
    internal sealed class LazyRuntimeRecordType : RecordType
    {
        public delegate bool ColumnTypeGetter(RuntimeRecordType.RuntimeRecordColumnTypeInfo column, out FormulaType type);

        public LazyRuntimeRecordType(string lazyRecordId, IDictionary<string, RuntimeRecordType.RuntimeRecordColumnTypeInfo> columns, ColumnTypeGetter getter)
            : base(DType.CreateLazyRecord(lazyRecordId, columns.Keys, name => getter(columns[name], out var type) ? type._type : null))
        {
            LazyRecordId = lazyRecordId;
        }

        public string LazyRecordId { get; }
    }
}
