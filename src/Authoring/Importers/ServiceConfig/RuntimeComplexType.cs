/*
 * Models a record-shaped value whose DType is built as a File or LargeImage type instead of a
 * plain record. Columns are held as RuntimeRecordColumnTypeInfo entries that resolve their runtime
 * types from the definitions on first use, so ComputeDType and TryGetValueTypeAt are what trigger
 * that resolution. ComputeDType spends one level of the depth budget on this type and passes the
 * rest to each column, and TryGetValueTypeAt walks a JSON pointer token by token into the columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppMagic.Common;
using Microsoft.PowerFx.Core.Types;
using Microsoft.PowerFx.Core.Utils;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    internal class RuntimeComplexType : IServiceRuntimeDataType
    {
        private readonly IDictionary<string, RuntimeRecordType.RuntimeRecordColumnTypeInfo> _columns;
        /// <summary>
        /// Chooses which DType builder ComputeDType uses; set once in the constructor.
        /// </summary>
        private DKind _complexKind;

        public int ColumnsCount => _columns.Count;

        private RuntimeComplexType(IDictionary<string, RuntimeRecordType.RuntimeRecordColumnTypeInfo> columns, DKind complexKind)
        {
            _columns = columns;
            this._complexKind = complexKind;
        }

        public DTypeInfo ComputeDType(int maxSchemaDepth, bool useLazyLoading = false)
        {
            // With no depth left the columns are not visited; the result is an empty record,
            // flagged truncated when there were columns to drop.
            if (maxSchemaDepth == 0)
            {
                return new DTypeInfo(DType.EmptyRecord, ColumnsCount > 0);
            }
            else
            {
                // Example: at depth 1 the columns are computed at depth 0, so a record column
                // comes back as an empty record and marks the whole result truncated, while
                // primitive columns ignore depth.
                var columnTypeNames = ComputeTypeNamesForColumns(maxSchemaDepth - 1);

                DTypeInfo computedTypeInformation = null;
                if (this._complexKind == DKind.File)
                {
                    computedTypeInformation = new DTypeInfo(DType.CreateFile(columnTypeNames.Item1), columnTypeNames.Item2);
                }
                else if (this._complexKind == DKind.LargeImage)
                {
                    computedTypeInformation = new DTypeInfo(DType.CreateLargeImage(columnTypeNames.Item1), columnTypeNames.Item2);
                }
                return computedTypeInformation;
            }
        }

        internal Tuple<TypedName[], bool> ComputeTypeNamesForColumns(int maxSchemaDepth)
        {
            var isTruncated = false;
            var columnTypeNames = new List<TypedName>();

            foreach (var column in _columns)
            {
                var columnDTypeInfo = column.Value.RuntimeType.ComputeDType(maxSchemaDepth, useLazyLoading: false);
                // One truncated column marks the whole list truncated.
                isTruncated |= columnDTypeInfo.IsTruncated;
                columnTypeNames.Add(new TypedName(columnDTypeInfo.DType, new DName(column.Key)));
            }

            return Tuple.Create(columnTypeNames.ToArray(), isTruncated);
        }

        public bool TryGetValueTypeAt(JsonPointer pointer, out IServiceRuntimeDataType valueType)
        {
            string nextRefToken;
            JsonPointer tailPointer;
            if (!pointer.TryPopFirstDecodedReferenceToken(out nextRefToken, out tailPointer))
            {
                valueType = this;
                return true;
            }

            RuntimeRecordType.RuntimeRecordColumnTypeInfo columnInfo;
            // Keys match by the dictionary's default string comparison, which is ordinal and
            // case-sensitive. Example: "/Name/x" looks up column "Name" and resolves "/x" against
            // that column's type.
            if (_columns.TryGetValue(nextRefToken, out columnInfo))
            {
                return columnInfo.RuntimeType.TryGetValueTypeAt(tailPointer, out valueType);
            }

            valueType = null;
            return false;
        }

        /// <summary>
        /// ToDictionary throws ArgumentException if two columns share a name.
        /// </summary>
        public static RuntimeComplexType CreateFromColumns(IEnumerable<KeyValuePair<string, IJsonDataTypeDefinition>> columnTypeDefsByName, DKind complexKind)
        {
            // We have to defer turning the JDTDs into RuntimeTypes because a column may refer to the parent that contains it.
            // If that happens, the parent would not yet have been constructed, and therefore, wouldn't be used.

            return new RuntimeComplexType(
                columnTypeDefsByName.ToDictionary(
                    kvp => kvp.Key,
                    kvp => new RuntimeRecordType.RuntimeRecordColumnTypeInfo(kvp.Value)),
                complexKind);
        }
    }
}
