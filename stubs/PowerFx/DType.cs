// Stand-in for the formula language's internal type model (DType, DKind, TypedName, DName, DPath).
// Written from this library's calls alone: a type is a kind, plus named fields for records, tables,
// files and large images (given, or asked of a lazy record when read), and the polymorphic info of
// a polymorphic lookup. ToString gives the schema text, such as '![id:s, text:s, number:n]'.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.PowerFx.Core.Entities;
using Microsoft.PowerFx.Core.Utils;

namespace Microsoft.PowerFx.Core.Types
{
    internal enum DKind
    {
        Invalid,
        Unknown,
        Boolean,
        Number,
        Decimal,
        String,
        Hyperlink,
        Blob,
        Image,
        Media,
        DateTime,
        DateTimeNoTimeZone,
        Date,
        Currency,
        Guid,
        Record,
        Table,
        OptionSet,
        OptionSetValue,
        Polymorphic,
        File,
        LargeImage,
        UntypedObject,
        CdsEntity,
        ExpandTable,
        PolymorphicExpandTable,
    }

    internal readonly struct TypedName
    {
        public TypedName(DType type, DName name)
        {
            Type = type;
            Name = name;
        }

        public DType Type { get; }

        public DName Name { get; }

        public override string ToString() => Name + ":" + Type;
    }

    internal sealed class DType
    {
        private static readonly Dictionary<DKind, string> KindSchemas = new Dictionary<DKind, string>
        {
            { DKind.Invalid, "x" }, { DKind.Unknown, "?" }, { DKind.Boolean, "b" }, { DKind.Number, "n" },
            { DKind.Decimal, "w" }, { DKind.String, "s" }, { DKind.Hyperlink, "h" }, { DKind.Blob, "o" },
            { DKind.Image, "i" }, { DKind.Media, "m" }, { DKind.DateTime, "d" }, { DKind.DateTimeNoTimeZone, "Z" },
            { DKind.Date, "D" }, { DKind.Currency, "$" }, { DKind.Guid, "g" }, { DKind.UntypedObject, "O" },
            { DKind.Polymorphic, "P" }, { DKind.OptionSetValue, "L" }, { DKind.Record, "!" }, { DKind.Table, "*" },
            { DKind.File, "File!" }, { DKind.LargeImage, "LargeImage!" },
        };

        public static readonly DType Invalid = new DType(DKind.Invalid);
        public static readonly DType Unknown = new DType(DKind.Unknown);
        public static readonly DType UntypedObject = new DType(DKind.UntypedObject);
        public static readonly DType Polymorphic = new DType(DKind.Polymorphic);
        public static readonly DType EmptyRecord = new DType(DKind.Record);
        public static readonly DType EmptyTable = new DType(DKind.Table);
        public static readonly DType Boolean = new DType(DKind.Boolean);
        public static readonly DType Number = new DType(DKind.Number);
        public static readonly DType Decimal = new DType(DKind.Decimal);
        public static readonly DType String = new DType(DKind.String);
        public static readonly DType Hyperlink = new DType(DKind.Hyperlink);
        public static readonly DType Blob = new DType(DKind.Blob);
        public static readonly DType Image = new DType(DKind.Image);
        public static readonly DType Media = new DType(DKind.Media);
        public static readonly DType DateTime = new DType(DKind.DateTime);
        public static readonly DType DateTimeNoTimeZone = new DType(DKind.DateTimeNoTimeZone);
        public static readonly DType Date = new DType(DKind.Date);
        public static readonly DType Currency = new DType(DKind.Currency);
        public static readonly DType Guid = new DType(DKind.Guid);

        private readonly TypedName[] _fields;

        // A lazy record or table: its field names, and how to type one of them when asked.
        private readonly string _lazyId;
        private readonly IEnumerable<string> _lazyNames;
        private readonly Func<string, DType> _lazyResolve;

        // The target table of an expand.
        private readonly string _expandTarget;

        private DType(DKind kind, TypedName[] fields = null, string lazyId = null, IEnumerable<string> lazyNames = null, Func<string, DType> lazyResolve = null, string expandTarget = null)
        {
            Kind = kind;
            _fields = fields ?? Array.Empty<TypedName>();
            _lazyId = lazyId;
            _lazyNames = lazyNames;
            _lazyResolve = lazyResolve;
            _expandTarget = expandTarget;
        }

        public DKind Kind { get; }

        public bool IsAttachment { get; private init; }

        public IPolymorphicInfo PolymorphicInfo { get; private init; }

        public bool HasPolymorphicInfo => PolymorphicInfo != null;

        public static DType CreateRecord(params TypedName[] fields) => new DType(DKind.Record, fields);

        public static DType CreateTable(params TypedName[] fields) => new DType(DKind.Table, fields);

        public static DType CreateFile(params TypedName[] fields) => new DType(DKind.File, fields);

        public static DType CreateLargeImage(params TypedName[] fields) => new DType(DKind.LargeImage, fields);

        /// <summary>
        /// A record whose fields are typed through <paramref name="resolve"/> only when they are
        /// read; a field that resolves to null is left out.
        /// </summary>
        public static DType CreateLazyRecord(string lazyId, IEnumerable<string> names, Func<string, DType> resolve) =>
            new DType(DKind.Record, lazyId: lazyId, lazyNames: names, lazyResolve: resolve);

        /// <summary>
        /// The attachment type keeps the table's fields and kind, marked as an attachment.
        /// </summary>
        public static DType CreateAttachmentType(DType tableType) =>
            new DType(tableType.Kind, tableType._fields, tableType._lazyId, tableType._lazyNames, tableType._lazyResolve) { IsAttachment = true };

        public static DType CreateOptionSetValueType(IExternalOptionSet optionSet) => new DType(DKind.OptionSetValue);

        /// <summary>
        /// A polymorphic lookup is an option-set value that carries its polymorphic info.
        /// </summary>
        public static DType CreatePolymorphicType(IPolymorphicInfo info) => new DType(DKind.OptionSetValue) { PolymorphicInfo = info };

        public static DType CreateExpandType(IExpandInfo expand) => new DType(expand.IsTable ? DKind.Table : DKind.Record, expandTarget: expand.Identity);

        public DType ToTable() => new DType(DKind.Table, _fields, _lazyId, _lazyNames, _lazyResolve, _expandTarget) { IsAttachment = IsAttachment };

        /// <summary>
        /// The named fields at the root of this type; a lazy type types each of them now.
        /// </summary>
        public IEnumerable<TypedName> GetNames(DPath path)
        {
            if (_lazyResolve == null)
            {
                return _fields;
            }

            return _lazyNames
                .Select(name => new TypedName(_lazyResolve(name), new DName(name)))
                .Where(field => field.Type != null)
                .ToArray();
        }

        public override string ToString()
        {
            var prefix = (IsAttachment ? "Attachment" : string.Empty) + KindSchemas[Kind];
            if (HasPolymorphicInfo)
            {
                return prefix + "(" + string.Join(",", PolymorphicInfo.TargetFields) + ")";
            }

            if (_expandTarget != null || _lazyId != null)
            {
                return prefix + "<" + (_expandTarget ?? _lazyId) + ">";
            }

            if (Kind != DKind.Record && Kind != DKind.Table && Kind != DKind.File && Kind != DKind.LargeImage)
            {
                return prefix;
            }

            return prefix + "[" + string.Join(", ", _fields) + "]";
        }
    }
}

namespace Microsoft.PowerFx.Core.Utils
{
    internal readonly struct DName
    {
        public DName(string value)
        {
            Value = value;
        }

        public string Value { get; }

        /// <summary>
        /// A name must hold at least one character that is not white space; any other is replaced
        /// by "_".
        /// </summary>
        public static DName MakeValid(string name, out bool fModified)
        {
            fModified = string.IsNullOrWhiteSpace(name);
            return new DName(fModified ? "_" : name);
        }

        public static implicit operator string(DName name) => name.Value;

        public override string ToString() => Value;
    }

    internal sealed class DPath
    {
        public static readonly DPath Root = new DPath();

        private DPath()
        {
        }
    }
}
