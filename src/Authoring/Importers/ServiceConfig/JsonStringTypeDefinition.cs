/*
 * Holds two JSON type definitions used when importing a service configuration.
 * JsonStringTypeDefinition passes its XSD datatype, WADL type, format, default, flags and allowed
 * values to the primitive base as a String, then keeps the optional length limits.
 * JsonUntypedObjectTypeDefinition carries a fixed "deftype" marker for System.Text.Json
 * serialization, reports the UntypedObject kind and hands out the shared RuntimeUntypedObjectType.
 */
using System;
using System.Text.Json;
using System.Xml.Linq;
using Microsoft.PowerFx.Core.App;
using Microsoft.PowerFx.Core.Types;
using Microsoft.PowerFx.Core.Utils;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    /// <summary>
    /// Describes a JSON string with optional length constraints.
    /// </summary>
    internal sealed class JsonStringTypeDefinition : JsonPrimitiveTypeDefinition
    {
        public long? MinLength { get; private set; }

        public long? MaxLength { get; private set; }

        public JsonStringTypeDefinition(
            XName xsdDatatype,
            WadlDType dtype,
            DataFormat? dataFormat = null,
            long? minLength = null,
            long? maxLength = null,
            string defaultValue = null,
            TypeFlag flags = TypeFlag.None,
            string allowedValues = null)
            : base(JsonPrimitiveType.String, xsdDatatype, dtype, dataFormat, defaultValue, flags, allowedValues)
        {
            MinLength = minLength;
            MaxLength = maxLength;
        }
    }

    /// <summary>
    /// Describes a JSON untyped object.
    /// </summary>
    internal sealed class JsonUntypedObjectTypeDefinition : JsonDataTypeDefinition
    {
        /// <summary>
        /// System.Text.Json skips public fields unless they are marked, so JsonInclude is what
        /// writes this constant into the output under the "deftype" name.
        /// </summary>
        [System.Text.Json.Serialization.JsonInclude]
        [System.Text.Json.Serialization.JsonPropertyName("deftype")]
        public readonly string _defType = "JsonUntypedObject";

        public JsonUntypedObjectTypeDefinition(TypeFlag flags = TypeFlag.None, bool supportsExtendedMetadata = false)
            : base(dataFormat: null, flags: flags, supportsExtendedMetadata: supportsExtendedMetadata)
        {
        }

        /// <summary>
        /// Kept out of serialized output; the kind is fixed for this class.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public override DKind DKind => DKind.UntypedObject;

        private RuntimeUntypedObjectType _runtimeType;

        public override IServiceRuntimeDataType GetRuntimeType()
        {
            // Filled on the first call and reused afterwards; GetInstance returns the same shared
            // object every time, so the cached value never differs from it.
            if (_runtimeType == null)
            {
                _runtimeType = RuntimeUntypedObjectType.GetInstance();
            }

            return _runtimeType;
        }
    }
}
