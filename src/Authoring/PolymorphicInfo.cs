/*
 * Models lookup expansion targets. ExpandInfo names one related table to expand and records where
 * it sits in its data source. PolymorphicInfo holds one ExpandInfo per target table of a lookup
 * that can point at several tables, keyed by table name. Both offer Clone, field-by-field Equals
 * and a JSON debug string. An ExpandInfo's data source and path start unset and are set later
 * through UpdateEntityInfo.
 */
using Microsoft.PowerFx.Core.App;
using Microsoft.PowerFx.Core.Entities;
using Microsoft.PowerFx.Core.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Microsoft.AppMagic.Authoring
{
    internal sealed class ExpandInfo : IExpandInfo, IEquatable<ExpandInfo>
    {
        public ExpandInfo(string identity, string name, bool isTable, string polymorphicParent = null)
        {
            Identity = identity;
            Name = name;
            IsTable = isTable;
            PolymorphicParent = polymorphicParent;
        }

        public IExpandInfo Clone()
        {
            // The clone copies the path and parent data source references along with the
            // constructor values.
            return new ExpandInfo(Identity, Name, IsTable, PolymorphicParent)
            {
                ExpandPath = this.ExpandPath,
                ParentDataSource = this.ParentDataSource
            };
        }

        public bool IsTable { get; }
        public string Name { get; }
        public string Identity { get; }
        public string PolymorphicParent { get; } // For the polymorphic expands, tells the parent type
        public ExpandPath ExpandPath { get; internal set; } // The expand path from the root of the datasource
        public IExternalDataSource ParentDataSource { get; internal set; } // The parent datasource of the expand info

        // Updates the datasource and the related entity path of the expand
        public void UpdateEntityInfo(IExternalDataSource dataSource, string relatedEntityPath)
        {
            // The new path joins relatedEntityPath with this expand's Name.
            ExpandPath = ExpandPath.CreateExpandPath(relatedEntityPath, Name);
            ParentDataSource = dataSource;
        }

        // Checks if 2 Expand Info are the same
        public bool Equals(ExpandInfo other)
        {
            if (other == null)
            {
                return false;
            }

            // Identity and PolymorphicParent take no part in equality. Only Name, IsTable, the
            // parent data source and the path are compared.
            return Name == other.Name &&
                        IsTable == other.IsTable &&
                        object.Equals(ParentDataSource, other.ParentDataSource) &&
                        object.Equals(ExpandPath, other.ExpandPath);
        }

        // Gets a debug string for the passed in expand info object
        public string ToDebugString()
        {
            // The debug string covers name, identity and table flag only, leaving out path and
            // data source.
            return JsonSerializer.Serialize(new
            {
                name = Name,
                identity = Identity,
                isTable = IsTable
            });
        }
    }

    internal sealed class PolymorphicInfo : IPolymorphicInfo, IEquatable<PolymorphicInfo>
    {
        /// <summary>
        /// Keyed by target table name. Adding a target table twice makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, IExpandInfo> _expands = new Dictionary<string, IExpandInfo>();

        public PolymorphicInfo(string[] targetTables, string[] targetFields, string name, bool isTable, Dictionary<string, IExpandInfo> expands = null)
        {
            TargetTables = targetTables;
            TargetFields = targetFields;
            Name = name;
            IsTable = isTable;

            // For each target, a clone of a supplied expand with the same table key is reused;
            // otherwise a fresh one is created. TargetFields must be at least as long as
            // TargetTables, or indexing throws.
            for (var i = 0; i < TargetTables.Length; i++)
            {
                if (expands != null && expands.ContainsKey(TargetTables[i]))
                {
                    _expands.Add(TargetTables[i], expands[TargetTables[i]].Clone());
                }
                else
                {
                    _CreateExpand(TargetTables[i], TargetFields[i]);
                }
            }
        }

        public IPolymorphicInfo Clone()
        {
            // The current expands are passed in, so each one is cloned with its path. The table
            // and field arrays are shared, and ParentDataSource is not passed on, so the clone
            // starts with it unset.
            return new PolymorphicInfo(TargetTables, TargetFields, Name, IsTable, _expands);
        }

        public string Name { get; }
        public IExternalDataSource ParentDataSource { get; internal set; }
        public string[] TargetTables { get; }
        public string[] TargetFields { get; }
        public bool IsTable { get; } // Used in-conjunction with IsPolymorphic during serialization. Hack.
        public IEnumerable<IExpandInfo> Expands => _expands.Values;

        /// <summary>
        /// Returns null when the table is not a target.
        /// </summary>
        public IExpandInfo TryGetExpandInfo(string targetTable)
        {
            if (!_expands.ContainsKey(targetTable))
            {
                return null;
            }

            return _expands[targetTable];
        }

        private void _CreateExpand(string targetTable, string targetField)
        {
            // An ownerid lookup gets its field from the target table. For example, "systemuser"
            // maps to "owninguser", and any other table, such as "team", maps to "owningteam".
            if (targetField == "ownerid")
            {
                if (targetTable == "systemuser")
                {
                    targetField = "owninguser";
                }
                else
                {
                    targetField = "owningteam";
                }
            }

            // Avoids nullability checks.
            _expands.Add(targetTable, new ExpandInfo(targetTable, targetField, IsTable, Name));
        }

        // Checks if 2 polymorphic info objects are the same
        public bool Equals(PolymorphicInfo other)
        {
            if (other == null)
            {
                return false;
            }

            // Tables and fields are compared index by index, so the same targets in a different
            // order count as unequal.
            if (Name != other.Name ||
                TargetTables.Length != other.TargetTables.Length)
            {
                return false;
            }

            for (var i = 0; i < TargetTables.Length; i++)
            {
                if (TargetTables[i] != other.TargetTables[i] ||
                    TargetFields[i] != other.TargetFields[i])
                {
                    return false;
                }
            }

            // Expand maps must match in count, and each key must hold an equal ExpandInfo. A value
            // that is not an ExpandInfo never counts as equal.
            return _expands.Count == other._expands.Count &&
                _expands.All(expand => other._expands.TryGetValue(expand.Key, out var otherExpand) &&
                    (expand.Value as ExpandInfo)?.Equals(otherExpand as ExpandInfo) == true);
        }

        // Gets a debug string for the passed in polymorphic info object
        public string ToDebugString()
        {
            return JsonSerializer.Serialize(new
            {
                name = Name,
                tables = string.Join(",", TargetTables),
                fields = string.Join(",", TargetFields)
            });
        }
    }
}
