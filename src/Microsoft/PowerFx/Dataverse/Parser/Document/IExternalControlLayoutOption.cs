namespace Microsoft.PowerFx.Dataverse.Parser.Document
{
    /// <summary>
    /// One layout a control may take for a table's display format.
    /// </summary>
    internal interface IExternalControlLayoutOption
    {
    }
}
