/*
 * Guard helpers: Check methods validate a caller's argument and return nothing, while Verify
 * methods pass the value through so a check can sit inside an expression.
 */
using System;

namespace Microsoft.PowerFx.Dataverse.Parser.InternalUtility
{
    /// <summary>
    /// Argument checks (Check*) throw the usual argument exceptions; state checks (Verify*) return
    /// the value they were given, or throw InvalidOperationException.
    /// </summary>
    internal static class Contracts
    {
        public static void CheckNonEmpty(string value, string paramName)
        {
            // Null is tested first so it surfaces as ArgumentNullException. Only a non-null string
            // reaches the length test, and a string of spaces such as "  " passes because its
            // length is 2.
            CheckValue(value, paramName);
            if (value.Length == 0)
            {
                throw new ArgumentException("The value must not be empty.", paramName);
            }
        }

        public static void CheckValue<T>(T value, string paramName)
            where T : class
        {
            if (value == null)
            {
                throw new ArgumentNullException(paramName);
            }
        }

        public static string VerifyNonEmpty(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new InvalidOperationException("A non-empty string was expected.");
            }

            return value;
        }

        public static T VerifyValue<T>(T value)
            where T : class
        {
            if (value == null)
            {
                throw new InvalidOperationException("A value was expected.");
            }

            return value;
        }
    }
}
