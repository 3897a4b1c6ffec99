// Stand-in for the Dataverse SDK's label and managed-property types (Microsoft.Xrm.Sdk): plain
// settable holders with only the members this library reads. The real SDK package is not used.
using System;

namespace Microsoft.Xrm.Sdk
{
    public class LocalizedLabel
    {
        public string Label { get; set; }
    }

    public class Label
    {
        public LocalizedLabel UserLocalizedLabel { get; set; }
    }

    public class BooleanManagedProperty
    {
        public bool Value { get; set; }
    }

    /// <summary>
    /// Marks the property that serves as a table's alternate key; it carries no data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AlternatekeyAttribute : Attribute
    {
    }
}
