using System;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    /// <summary>
    /// Bit flags of a type definition; they combine with |=.
    /// </summary>
    [Flags]
    internal enum TypeFlag
    {
        None = 0,
        Required = 1 << 0,
        Hidden = 1 << 1,
        ReadOnly = 1 << 2,
    }
}
