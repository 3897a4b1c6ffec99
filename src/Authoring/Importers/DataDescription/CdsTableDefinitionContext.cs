/*
 * Holds a CDS table's names and read-only flag in readonly fields that are set once in the
 * constructor, with no null checks.
 */
using System.Text.Json;

namespace Microsoft.AppMagic.Authoring.Importers.DataDescription
{
    internal class CdsTableDefinitionContext
    {
        public readonly string LogicalName;
        public readonly string DisplayName;
        public readonly string EntitySetName;
        public readonly string SchemaName;
        public readonly bool IsReadOnly;

        public CdsTableDefinitionContext(string logicalName, string displayName, string entitySetName, string schemaName, bool isReadOnly)
        {
            LogicalName = logicalName;
            DisplayName = displayName;
            EntitySetName = entitySetName;
            SchemaName = schemaName;
            IsReadOnly = isReadOnly;
        }
    }
}
