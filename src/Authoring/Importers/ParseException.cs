/*
 * Exception for import parse failures; its constructors pass the message through
 * Contracts.VerifyNonEmpty and the inner exception through Contracts.VerifyValue before handing
 * them to Exception.
 */
using System;
using Microsoft.PowerFx.Dataverse.Parser.InternalUtility;

namespace Microsoft.AppMagic.Authoring.Importers
{
    internal sealed class ParseException : Exception
    {
        public ParseException(string message)
            : base(Contracts.VerifyNonEmpty(message))
        {
        }

        public ParseException(string message, Exception innerException)
            : base(Contracts.VerifyNonEmpty(message), Contracts.VerifyValue(innerException))
        {
        }
    }
}
