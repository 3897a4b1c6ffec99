namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    /// <summary>
    /// The data types a service description can give a value. WadlExtensions maps each one onto a
    /// DKind and a DType.
    /// </summary>
    internal enum WadlDType
    {
        Boolean,
        Number,
        Decimal,
        String,
        Guid,
        Hyperlink,
        Blob,
        BlobUrl,
        Image,
        ImageUrl,
        Media,
        MediaUrl,
        DateTime,
        DateTimeNoTimeZone,
        Date,
        Currency
    }
}
