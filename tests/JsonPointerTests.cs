/*
 * Exercises JsonPointer parsing, building, equality and lookup of runtime types along a pointer
 * path. Tokens escape "/" as "~1" and "~" as "~0", and decoding reverses that. The lookup test
 * walks a table whose rows hold a record with a text field and a file field.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppMagic.Authoring.Importers.ServiceConfig;
using Microsoft.AppMagic.Common;
using Xunit;
using static MetadataParser.Tests.TypeTests;

namespace MetadataParser.Tests
{
    public class JsonPointerTests
    {
        [Fact]
        public void Parse_ReadsValidPointersAndRejectsOthers()
        {
            // Following the JSON Pointer decoding rule, "~01" decodes to "~1" and not to "/". An
            // empty segment between two slashes yields an empty token.
            Assert.Equal(new[] { "a/b", "~1", "", "0" }, JsonPointer.Parse("/a~1b/~01//0").GetDecodedReferenceTokens());
            Assert.Empty(JsonPointer.Parse("").GetDecodedReferenceTokens());
            Assert.Equal("The string is not a valid JSON pointer.", Assert.Throws<FormatException>(() => JsonPointer.Parse("a")).Message);
            // Only ~0 and ~1 are valid escapes, so ~2 fails to parse.
            Assert.Throws<FormatException>(() => JsonPointer.Parse("/a~2"));
            // A failed TryParse still sets the out value, to the root pointer.
            Assert.False(JsonPointer.TryParse(null, out var pointer));
            Assert.Equal(JsonPointer.RootPointer, pointer);
        }

        [Fact]
        public void Append_EscapesNamesAndAddsIndexes()
        {
            // Strings are escaped as they are appended, and an integer appends its decimal index,
            // giving "/a~1b/c~0d/3".
            var pointer = JsonPointer.RootPointer + "a/b" + "c~d" + 3;

            Assert.Equal("/a~1b/c~0d/3", pointer.ToString());
            Assert.Equal(new[] { "a/b", "c~d", "3" }, pointer.GetDecodedReferenceTokens());
            Assert.True(pointer == JsonPointer.Parse("/a~1b/c~0d/3"));
            Assert.Equal(pointer.GetHashCode(), JsonPointer.Parse("/a~1b/c~0d/3").GetHashCode());
            // default(JsonPointer) compares equal to RootPointer.
            Assert.True(default(JsonPointer) == JsonPointer.RootPointer);
            // Comparing with a string holding the pointer's own text is false.
            Assert.False(pointer.Equals("/a~1b/c~0d/3"));
        }

        [Fact]
        public void TryGetValueTypeAt_WalksTablesRecordsAndFiles()
        {
            var file = new FileTypeDefinition(new InlinedType(Object(("Value", new JsonUriTypeDefinition()))), TypeFlag.None, "cds", "ds", "t", new[] { "id" }, null, 0);
            // Record fields sit under each row's Value token, and a file's content under its own
            // Value field. Both 0 and -1 resolve as row tokens in the lookups below.
            var table = new JsonArrayTypeDefinition(new InlinedType(Object(("name", Text()), ("file", file)))).GetRuntimeType();

            bool Find(string pointer, out IServiceRuntimeDataType type) => table.TryGetValueTypeAt(JsonPointer.Parse(pointer), out type);

            Assert.True(Find("/0/Value/name", out var name));
            Assert.Equal("String", name.ToString());
            Assert.True(Find("/-1/Value/file/Value", out var uri));
            Assert.Equal("Hyperlink", uri.ToString());
            Assert.True(Find("/0/Value/file", out var fileType));
            // Stopping at the file field yields its record-shaped runtime type.
            Assert.IsType<RuntimeComplexType>(fileType);
            Assert.True(Find("", out var root));
            Assert.Same(table, root);
            // A non-numeric row token fails and leaves the out type null.
            Assert.False(Find("/x/Value", out var missing));
            Assert.Null(missing);
            Assert.False(Find("/0/Value/other", out _));
            // A path that goes past a primitive fails, as does a member absent from the file
            // record, which holds only Value.
            Assert.False(Find("/0/Value/name/deeper", out _));
            Assert.False(Find("/0/Value/file/Size", out _));
            // An untyped object has no declared members, so the path /a below its root fails.
            Assert.False(new JsonUntypedObjectTypeDefinition().GetRuntimeType().TryGetValueTypeAt(JsonPointer.Parse("/a"), out _));
        }
    }
}
