/*
 * Provides XName constants for XML Schema datatypes in the XSD namespace, plus two checks over
 * them: whether a name is one of the listed numeric datatypes, and whether it is one of the
 * datatypes listed here at all. Both checks compare whole names, so a local name such as string in
 * another namespace matches neither.
 */
namespace Microsoft.AppMagic.Common
{
    using System.Linq;
    using System.Xml.Linq;

    internal static class XsdXNames
    {
        public const string NamespaceUri = "http://www.w3.org/2001/XMLSchema";

        /// <summary>
        /// Built from NamespaceUri; IsXsdDatatype compares namespaces against this value.
        /// </summary>
        public static readonly XNamespace Namespace = XNamespace.Get(NamespaceUri);

        /// <summary>
        /// This is created by implicit string conversion, so, unlike the datatype names, it has no
        /// namespace.
        /// </summary>
        public static readonly XName IdAttribute = "id";

        public static readonly XName StringDatatype = (Namespace + "string");

        public static readonly XName BooleanDatatype = (Namespace + "boolean");

        public static readonly XName DecimalDatatype = (Namespace + "decimal");

        public static readonly XName FloatDatatype = (Namespace + "float");

        public static readonly XName DoubleDatatype = (Namespace + "double");

        public static readonly XName HexBinaryDatatype = (Namespace + "hexBinary");

        public static readonly XName Base64BinaryDatatype = (Namespace + "base64Binary");

        public static readonly XName DateTimeDatatype = (Namespace + "dateTime");

        public static readonly XName DateDatatype = (Namespace + "date");

        public static readonly XName AnyUriDatatype = (Namespace + "anyURI");

        public static readonly XName QNameDatatype = (Namespace + "QName");

        public static readonly XName NCNameDatatype = (Namespace + "NCName");

        public static readonly XName IdDatatype = (Namespace + "ID");

        public static readonly XName IntDatatype = (Namespace + "int");

        public static readonly XName LongDatatype = (Namespace + "long");

        public static readonly XName UIntDatatype = (Namespace + "unsignedInt");

        public static readonly XName ULongDatatype = (Namespace + "unsignedLong");

        /// <summary>
        /// Only these seven count as numeric; the string, boolean, binary, date, URI and name types
        /// are left out.
        /// </summary>
        public static readonly XName[] NumericDatatypes = { DecimalDatatype, FloatDatatype, DoubleDatatype, IntDatatype, LongDatatype, UIntDatatype, ULongDatatype };

        /// <summary>
        /// Returns true only when both namespace and local name match. For example, Namespace +
        /// "int" gives true, but a plain "int" with no namespace gives false.
        /// </summary>
        public static bool IsNumericDatatype(XName xsdDatatype)
        {
            return NumericDatatypes.Contains(xsdDatatype);
        }

        /// <summary>
        /// Recognises exactly the seventeen datatypes declared above. Other XSD names, such as
        /// Namespace + "short", pass the namespace test but still return false.
        /// </summary>
        public static bool IsXsdDatatype(XName datatypeXName)
        {
            if (datatypeXName.Namespace != Namespace)
            {
                // It's not an XSD datatype at all
                return false;
            }

            return (
                datatypeXName == StringDatatype ||
                datatypeXName == BooleanDatatype ||
                datatypeXName == DecimalDatatype ||
                datatypeXName == FloatDatatype ||
                datatypeXName == DoubleDatatype ||
                datatypeXName == HexBinaryDatatype ||
                datatypeXName == Base64BinaryDatatype ||
                datatypeXName == AnyUriDatatype ||
                datatypeXName == DateTimeDatatype ||
                datatypeXName == DateDatatype ||
                datatypeXName == NCNameDatatype ||
                datatypeXName == IdDatatype ||
                datatypeXName == QNameDatatype ||
                datatypeXName == IntDatatype ||
                datatypeXName == LongDatatype ||
                datatypeXName == UIntDatatype ||
                datatypeXName == ULongDatatype);
        }
    }
}
