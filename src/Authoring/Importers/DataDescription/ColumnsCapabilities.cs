namespace Microsoft.AppMagic.Authoring.Importers.DataDescription
{
    using System;
    using Microsoft.AppMagic.Authoring.DataToControls;
    using Microsoft.PowerFx.Dataverse.Parser.Importers.ServiceConfig;
    using Microsoft.PowerFx.Core.Types;
    using Microsoft.PowerFx.Dataverse.Parser.Document;

    /// <summary>
    /// Container for storing the set of supported capabilities per column for a service. 
    /// Currently, this is only supporting CDS.
    /// </summary>
    internal interface IColumnsCapabilities
    {
        void AddColumnCapability(string name, ColumnCapabilitiesBase capability);
    }

    /// <summary>
    /// These values are bit flags and can be combined. None (0) means no flag is set, so new
    /// members need distinct powers of two.
    /// </summary>
    [Flags]
    internal enum ColumnFlags
    {
        None = 0,
        Key = 1 << 0,
        ReadOnly = 1 << 1,
        Hidden = 1 << 2,
        Required = 1 << 3,
    }

    /// <summary>
    /// The numeric values may be persisted or compared, so existing members should not be
    /// renumbered.
    /// </summary>
    internal enum CdsColumnType
    {
        None = 0,
        Navigation = 1,
        AutoNumber = 2,
        File = 3,
        LargeImage = 4,
        Lookup = 5,
    }
}
