// Stand-in for the formula language's data-source contracts and small helpers that this library
// uses: expand and polymorphic info, option sets, table and column metadata, display names, data
// formats, a two-way dictionary and the message lookup. Only the members the library calls.
using System.Collections.Generic;
using System.Resources;
using Microsoft.PowerFx.Core.Types;

namespace Microsoft.PowerFx.Core.Entities
{
    internal interface IExpandInfo
    {
        string Identity { get; }

        string Name { get; }

        bool IsTable { get; }

        string PolymorphicParent { get; }

        IExpandInfo Clone();
    }

    internal interface IPolymorphicInfo
    {
        string[] TargetFields { get; }
    }

    /// <summary>
    /// Where an expand sits: the related entity path and the expanded name; equal by value.
    /// </summary>
    internal sealed record ExpandPath(string RelatedEntityPath, string EntityName)
    {
        public static ExpandPath CreateExpandPath(string relatedEntityPath, string entityName) => new ExpandPath(relatedEntityPath, entityName);
    }

    internal interface IExternalOptionSet
    {
        bool IsBooleanValued();
    }

    internal interface IExternalDataSource
    {
    }

    internal interface IExternalTableMetadata
    {
    }

    internal sealed class ColumnMetadata
    {
        public ColumnMetadata(string name, DType type, bool isKey = false)
        {
            Name = name;
            Type = type;
            IsKey = isKey;
        }

        public string Name { get; }

        public DType Type { get; }

        public bool IsKey { get; }
    }
}

namespace Microsoft.PowerFx.Core
{
    /// <summary>
    /// Display names by logical name; the library's caller hands one in.
    /// </summary>
    internal interface IDisplayNameProvider
    {
        bool ContainsKey(string logicalName);

        string this[string logicalName] { get; }
    }
}

namespace Microsoft.PowerFx.Core.App
{
    internal enum DataFormat
    {
        Email,
        Text,
        MultilineText,
        File,
    }
}

namespace Microsoft.PowerFx.Core.UtilityDataStructures
{
    /// <summary>
    /// A one-to-one map: each first key and each second key stands once.
    /// </summary>
    internal sealed class BidirectionalDictionary<TFirst, TSecond>
    {
        private readonly Dictionary<TFirst, TSecond> _firstToSecond = new Dictionary<TFirst, TSecond>();
        private readonly Dictionary<TSecond, TFirst> _secondToFirst = new Dictionary<TSecond, TFirst>();

        public bool TryAdd(TFirst first, TSecond second)
        {
            if (_firstToSecond.ContainsKey(first) || _secondToFirst.ContainsKey(second))
            {
                return false;
            }

            _firstToSecond.Add(first, second);
            _secondToFirst.Add(second, first);
            return true;
        }

        public bool ContainsFirstKey(TFirst first) => _firstToSecond.ContainsKey(first);

        public bool TryGetFromFirst(TFirst first, out TSecond second) => _firstToSecond.TryGetValue(first, out second);
    }
}

namespace Microsoft.PowerFx.Core.Localization
{
    /// <summary>
    /// Reads a message from the library's own resource file (src/Strings.resx).
    /// </summary>
    internal static class StringResources
    {
        private static readonly ResourceManager Resources = new ResourceManager("MetadataParser.Strings", typeof(StringResources).Assembly);

        public static string Get(string resourceKey) => Resources.GetString(resourceKey);
    }
}
