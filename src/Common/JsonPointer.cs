namespace Microsoft.AppMagic.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Microsoft.PowerFx.Core.Localization;

    /// <summary>
    /// Represents JSON Pointer as defined by RFC 6901 
    /// Supports only pointers from the root 
    /// Supports implicit conversions from and to strings
    /// </summary>
    internal struct JsonPointer : IEquatable<JsonPointer>
    {
        /// <summary>
        /// Path is empty at the root. A default-constructed struct has a null path, but Path maps
        /// null to empty, so it equals RootPointer.
        /// </summary>
        public static readonly JsonPointer RootPointer = new JsonPointer(string.Empty);

        // Regex to validate Json Pointers 
        private static readonly Regex JsonPointerRegex = new Regex("^(/([^/~]|(~[01]))*)*$", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);

        // Only supports absolute pointers from the json document root
        private readonly string path;

        private string Path => path ?? string.Empty;

        private JsonPointer(string path)
        {
            this.path = path;
        }

        public static bool operator ==(JsonPointer ptrA, JsonPointer ptrB)
        {
            return ptrA.Equals(ptrB);
        }

        public static bool operator !=(JsonPointer ptrA, JsonPointer ptrB)
        {
            return !ptrA.Equals(ptrB);
        }

        /// <summary>
        /// The property name is encoded before it is appended. For example, Root + "a/b" gives
        /// "/a~1b".
        /// </summary>
        public static JsonPointer operator +(JsonPointer basePtr, string propertyName)
        {
            return new JsonPointer(basePtr.Path + "/" + EncodeReferenceToken(propertyName));
        }

        /// <summary>
        /// The index is appended as written by ToString and is not checked for sign.
        /// </summary>
        public static JsonPointer operator +(JsonPointer basePtr, int index)
        {
            return new JsonPointer(basePtr.Path + "/" + index.ToString());
        }

        /// <summary>
        /// Validate a given string as a valid Json Pointer from the Json document root 
        /// </summary>
        public static bool IsValidJsonPointerString(string pointerStr)
        {
            // Throws ArgumentNullException on null. TryParse checks for null before calling this.
            return JsonPointerRegex.IsMatch(pointerStr);
        }

        public static JsonPointer Parse(string pointerStr)
        {
            if (!TryParse(pointerStr, out var jsonPtr))
            {
                throw new FormatException(StringResources.Get("ErrInvalidJsonPointer"));
            }

            return jsonPtr;
        }

        public static bool TryParse(string pointerStr, out JsonPointer jsonPtr)
        {
            if (pointerStr != null && IsValidJsonPointerString(pointerStr))
            {
                jsonPtr = new JsonPointer(pointerStr);
                return true;
            }

            // On failure the out value is RootPointer, so callers must check the return value
            // rather than the pointer.
            jsonPtr = RootPointer;
            return false;
        }

        private static string DecodeReferenceToken(string encodedRefToken)
        {
            // "~1" is decoded before "~0". For example, "~01" becomes "~1" and not "/"; decoding
            // in the other order would turn it into "/".
            return encodedRefToken.Replace("~1", "/").Replace("~0", "~");
        }

        private static string EncodeReferenceToken(string decodedRefToken)
        {
            // "~" is encoded before "/", so the "~1" produced for a slash is not encoded again.
            // For example, "a~/b" becomes "a~0~1b".
            return decodedRefToken.Replace("~", "~0").Replace("/", "~1");
        }

        internal bool TryPopFirstDecodedReferenceToken(out string firstToken, out JsonPointer nextPointer)
        {
            // The root has no tokens left to pop, so this returns false and sets a null token.
            if (Path.Length == 0)
            {
                firstToken = null;
                nextPointer = RootPointer;
                return false;
            }

            // Each token starts with '/'. Get the first token between
            // the first '/' and the second '/'. Each '/' in the 
            // token is encoded as '~1' and each '~' is encoded as '~0'.
            // Hence, the second '/', if exists, must be the beginning of
            // the next token. 
            var secondSlashIndex = Path.IndexOf('/', 1);
            if (secondSlashIndex == -1)
            {
                // The last token is popped and the remaining pointer is the root. For example,
                // "/x" gives "x" and leaves Root.
                firstToken = Path.Substring(1);
                nextPointer = RootPointer;
            }
            else
            {
                firstToken = Path.Substring(1, secondSlashIndex - 1);
                // The remainder keeps its leading '/'. For example, "/a/b/c" gives "a" and leaves
                // "/b/c".
                nextPointer = new JsonPointer(Path.Substring(secondSlashIndex));
            }
            firstToken = DecodeReferenceToken(firstToken);
            return true;
        }

        /// <summary>
        /// Gets the decoded reference tokens from a JSON Pointer string.
        /// </summary>
        /// <returns>An enumerable of token values.</returns>
        /// <remarks>
        /// Tokens will be unescaped from the encoding specified in RFC 6901.
        /// </remarks>
        public IEnumerable<string> GetDecodedReferenceTokens()
        {
            if (Path == string.Empty)
            {
                return Enumerable.Empty<string>();
            }

            // Skip(1) drops the empty piece before the leading '/'. For example, "/a//b" gives
            // "a", "", "b", because empty tokens are valid.
            return Path.Split('/').AsEnumerable().Skip(1).Select(DecodeReferenceToken);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return Path;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (!(obj is JsonPointer))
            {
                return false;
            }

            return Equals((JsonPointer)obj);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Hashing Path keeps the hash consistent with Equals, and a default struct hashes the
            // same as RootPointer.
            return Path.GetHashCode();
        }
        
        /// <inheritdoc />
        public bool Equals(JsonPointer other)
        {
            // This is an ordinal, encoded-string comparison, so two pointers are equal only when
            // their escaped text matches exactly.
            return this.Path == other.Path;
        }
    }
}
