// Stand-in for the formula language's public type objects (FormulaType, RecordType, TableType):
// each wraps the DType it stands for.
using Microsoft.PowerFx.Core.Types;

namespace Microsoft.PowerFx.Types
{
    internal class FormulaType
    {
        public static readonly FormulaType Blank = new FormulaType(DType.Invalid);

        internal readonly DType _type;

        internal FormulaType(DType type)
        {
            _type = type;
        }

        /// <summary>
        /// A missing or invalid type builds to Blank.
        /// </summary>
        public static FormulaType Build(DType type) => type == null || type.Kind == DKind.Invalid ? Blank : new FormulaType(type);
    }

    internal class RecordType : FormulaType
    {
        protected RecordType(DType type)
            : base(type)
        {
        }

        public TableType ToTable() => new TableType(_type.ToTable());
    }

    internal class TableType : FormulaType
    {
        internal TableType(DType type)
            : base(type)
        {
        }
    }
}
