/*
 * Models a record as named columns whose runtime types are either given directly or resolved from
 * type definitions on first access. ComputeDType builds either a full record DType, spending one
 * depth level per nesting, or a lazy record type whose field types are worked out on demand
 * through FieldTypeGetter. RuntimeTableType builds its table DTypes from this same column
 * dictionary, and TryGetValueTypeAt follows a JSON pointer through the columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppMagic.Common;
using Microsoft.PowerFx.Core.Types;
using Microsoft.PowerFx.Core.Types.BuiltInLazyTypes;
using Microsoft.PowerFx.Core.Utils;
using Microsoft.PowerFx.Types;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    internal class RuntimeRecordType : IServiceRuntimeDataType
    {
        // Holds the type info for a column. If the type was given by def,
        // the runtime type is resolved from it on first access.
        internal class RuntimeRecordColumnTypeInfo
        {
            private readonly IJsonDataTypeDefinition _typeDef;
            /// <summary>
            /// Cached after the first lookup; the constructor that takes a runtime type fills it up
            /// front, so that instance never touches the null _typeDef.
            /// </summary>
            private IServiceRuntimeDataType _runtimeType;

            public IServiceRuntimeDataType RuntimeType
            {
                get
                {
                    if (_runtimeType == null)
                    {
                        _runtimeType = _typeDef.GetRuntimeType();
                    }
                    return _runtimeType;
                }
            }

            public RuntimeRecordColumnTypeInfo(IJsonDataTypeDefinition typeDef)
            {
                _typeDef = typeDef;
            }
            
            public RuntimeRecordColumnTypeInfo(IServiceRuntimeDataType runtimeType)
            {
                _runtimeType = runtimeType;
                _typeDef = null;
            }
        }

        private readonly IDictionary<string, RuntimeRecordColumnTypeInfo> _columns;

        /// <summary>
        /// A new Guid string per instance, passed to LazyRuntimeRecordType as its identifier, so
        /// two records with identical columns still get different ids.
        /// </summary>
        public string lazyRecordId = Guid.NewGuid().ToString();

        public int ColumnsCount => _columns.Count;

        private RuntimeRecordType(IDictionary<string, RuntimeRecordColumnTypeInfo> columns)
        {
            _columns = columns;
        }

        /// <summary>
        /// Both params overloads only forward to the enumerable versions; in all four, a repeated
        /// column name makes ToDictionary throw ArgumentException.
        /// </summary>
        public static RuntimeRecordType CreateFromColumns(params KeyValuePair<string, IJsonDataTypeDefinition>[] columnTypeDefsByName)
        {
            return CreateFromColumns(columnTypeDefsByName.AsEnumerable());
        }

        public static RuntimeRecordType CreateFromColumns(IEnumerable<KeyValuePair<string, IJsonDataTypeDefinition>> columnTypeDefsByName)
        {
            // We have to defer turning the JDTDs into RuntimeTypes because a column may refer to the parent that contains it.
            // If that happens, the parent would not yet have been constructed, and therefore, wouldn't be used.

            return new RuntimeRecordType(
                columnTypeDefsByName.ToDictionary(
                    kvp => kvp.Key,
                    kvp => new RuntimeRecordColumnTypeInfo(kvp.Value)));
        }

        public static RuntimeRecordType CreateFromColumns(params KeyValuePair<string, IServiceRuntimeDataType>[] columnTypesByName)
        {
            return CreateFromColumns(columnTypesByName.AsEnumerable());
        }

        public static RuntimeRecordType CreateFromColumns(IEnumerable<KeyValuePair<string, IServiceRuntimeDataType>> columnTypesByName)
        {
            return new RuntimeRecordType(
                columnTypesByName.ToDictionary(
                    kvp => kvp.Key,
                    kvp => new RuntimeRecordColumnTypeInfo(kvp.Value)));
        }


        public IEnumerable<string> GetColumnNames()
        {
            return _columns.Keys;
        }

        /// <summary>
        /// Returns the record's own dictionary, not a copy, so changes made through it change this
        /// record's columns.
        /// </summary>
        public IDictionary<string, RuntimeRecordColumnTypeInfo> GetColumnList()
        {
            return _columns;
        }

        public DTypeInfo ComputeDType(int maxSchemaDepth, bool useLazyLoading = false)
        {
            // The lazy path ignores maxSchemaDepth entirely.
            if (useLazyLoading == true)
            {
                return ComputeLazyDType();
            }
            else
            {
                if (maxSchemaDepth == 0)
                {
                    return new DTypeInfo(DType.EmptyRecord, ColumnsCount > 0);
                }
                // Example: at depth 2 a column Address holding a record with a String column
                // Street is computed at depth 1 and Street at depth 0, giving the full shape; at
                // depth 1 Address would become an empty record and IsTruncated would be true.
                var columnTypeNames = ComputeTypeNamesForColumns(maxSchemaDepth - 1, false);
                return new DTypeInfo(DType.CreateRecord(columnTypeNames.Item1), columnTypeNames.Item2);
            }
        }

        public DTypeInfo ComputeLazyDType()
        {
            // The lazy type reads the live column dictionary and resolves each field through
            // FieldTypeGetter only when it is needed, so nothing is truncated up front.
            return new DTypeInfo(
                new LazyRuntimeRecordType(
                    lazyRecordId,
                    this._columns, this.FieldTypeGetter)._type, false);
        }

        public bool FieldTypeGetter(RuntimeRecordColumnTypeInfo column, out FormulaType type)
        {
            // Depth 1 with lazy loading on makes nested records and tables return lazy types of
            // their own instead of being expanded here.
            var columnDTypeInfo = column.RuntimeType.ComputeDType(1, useLazyLoading: true);
            type = FormulaType.Build(columnDTypeInfo.DType);
            // A column whose type builds as Blank is reported as having no usable type.
            return type != FormulaType.Blank;
        }

        internal Tuple<TypedName[], bool> ComputeTypeNamesForColumns(int maxSchemaDepth, bool requiredLazy = false)
        {
            var isTruncated = false;
            var columnTypeNames = new List<TypedName>();

            // Columns come out in the dictionary's enumeration order, and one truncated column
            // marks the whole set truncated.
            foreach (var column in _columns)
            {
                var columnDTypeInfo = column.Value.RuntimeType.ComputeDType(maxSchemaDepth, false);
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

            RuntimeRecordColumnTypeInfo columnInfo;
            // Looks up the exact column name, then hands the rest of the pointer to that column's
            // type, which resolves it in turn.
            if (_columns.TryGetValue(nextRefToken, out columnInfo))
            {
                return columnInfo.RuntimeType.TryGetValueTypeAt(tailPointer, out valueType);
            }

            valueType = null;
            return false;
        }
    }
}
