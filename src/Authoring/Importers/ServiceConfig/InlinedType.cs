using System.Text.Json.Serialization;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    /// <summary>
    /// A type written in place, where it is used.
    /// </summary>
    internal class InlinedType : ITypedDefinitionMetadata
    {
        public InlinedType(IJsonDataTypeDefinition typeDefinition)
        {
            TypeDefinition = typeDefinition;
        }

        [JsonPropertyName("type")]
        public IJsonDataTypeDefinition TypeDefinition { get; set; }

        public virtual ITypedDefinitionMetadata CloneWithType(string guid, string prefix, IJsonDataTypeDefinition type)
        {
            return new InlinedType(type);
        }
    }

    /// <summary>
    /// The type of one property of a table row or of a record built for it.
    /// </summary>
    internal sealed class CdsObjectPropertyType : InlinedType
    {
        public CdsObjectPropertyType(IJsonDataTypeDefinition typeDefinition)
            : base(typeDefinition)
        {
        }

        public override ITypedDefinitionMetadata CloneWithType(string guid, string prefix, IJsonDataTypeDefinition type)
        {
            return new CdsObjectPropertyType(type);
        }
    }
}
