/*
 * Models a table as a wrapper around one RuntimeRecordType that gives the type of every row.
 * ComputeDType builds either a full table from the record's columns, spending one depth level on
 * the table itself, or a lazy table over the same column dictionary; it is virtual so
 * RuntimeAttachmentTableType can wrap the result. TryGetValueTypeAt takes an integer row index and
 * resolves the rest of the pointer against the row record.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppMagic.Common;
using Microsoft.PowerFx.Core.Types;
using Microsoft.PowerFx.Core.Types.BuiltInLazyTypes;
using Microsoft.PowerFx.Core.Utils;
using Microsoft.PowerFx.Types;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    internal class RuntimeTableType : IServiceRuntimeDataType
    {
        private readonly RuntimeRecordType _recordType;

        /// <summary>
        /// The table's own Guid, used for the lazy table instead of the row record's id.
        /// </summary>
        public string lazyRecordId = Guid.NewGuid().ToString();

        public RuntimeTableType(RuntimeRecordType recordType)
        {
            _recordType = recordType;
        }

        public RuntimeRecordType GetRuntimeRecordTypeOfTable()
        {
            return this._recordType;
        }

        public static RuntimeTableType CreateFromColumns(params KeyValuePair<string, IJsonDataTypeDefinition>[] columnTypeDefsByName)
        {
            return new RuntimeTableType(RuntimeRecordType.CreateFromColumns(columnTypeDefsByName));
        }

        public static RuntimeTableType CreateFromColumns(IEnumerable<KeyValuePair<string, IJsonDataTypeDefinition>> columnTypeDefsByName)
        {
            return new RuntimeTableType(RuntimeRecordType.CreateFromColumns(columnTypeDefsByName));
        }

        public static RuntimeTableType CreateTableOfValues(IJsonDataTypeDefinition valueTypeDef)
        {
            // The single column is named Value, so a list of plain values becomes a one-column
            // table.
            return new RuntimeTableType(RuntimeRecordType.CreateFromColumns(new KeyValuePair<string, IJsonDataTypeDefinition>("Value", valueTypeDef)));
        }

        public virtual DTypeInfo ComputeDType(int maxSchemaDepth, bool useLazyLoading = false)
        {
            if (useLazyLoading == true)
            {
                return ComputeLazyDType();
            }
            else
            {
                if (maxSchemaDepth == 0)
                {
                    // Truncated only when the row record has columns to drop.
                    return new DTypeInfo(DType.EmptyTable, _recordType.ColumnsCount > 0);
                }

                // The table and its rows share one depth level: at depth 1 the columns are
                // computed at depth 0, so a record column becomes an empty record.
                var columnTypeNames = _recordType.ComputeTypeNamesForColumns(maxSchemaDepth - 1, false);
                return new DTypeInfo(DType.CreateTable(columnTypeNames.Item1), columnTypeNames.Item2);
            }
        }

        public virtual DTypeInfo ComputeLazyDType()
        {
            // Builds a lazy record over the row record's live columns and field getter, then turns
            // it into a table type.
            return new DTypeInfo(
                new LazyRuntimeRecordType(
                    this.lazyRecordId,
                    this._recordType.GetColumnList(), this._recordType.FieldTypeGetter).ToTable()._type, false);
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

            // The only valid reference token (after the initial empty token) for an array is a token representing an integer index.
            // Every element of the array has the table's record type, so the rest of the pointer is resolved against it.
            int arrayIdx;
            // Example: for "/0/Name" the token "0" parses and "/Name" is looked up in the row
            // record, while a first token such as "Name" does not parse and the lookup fails.
            if (int.TryParse(nextRefToken, out arrayIdx))
            {
                return _recordType.TryGetValueTypeAt(tailPointer, out valueType);
            }

            valueType = null;
            return false;
        }
    }
}
