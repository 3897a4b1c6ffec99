/*
 * Keeps one shared instance per primitive WADL type in a static dictionary built when the class is
 * first used, and the private constructor makes Get the only source of instances. ComputeDType
 * converts the stored WADL type through ToDType and never reports truncation, since a primitive
 * has no columns to drop. Only the root pointer resolves to the type itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppMagic.Common;
using Microsoft.PowerFx.Core.Types;
using Microsoft.PowerFx.Core.Utils;

namespace Microsoft.AppMagic.Authoring.Importers.ServiceConfig
{
    internal class RuntimePrimitiveType : IServiceRuntimeDataType
    {
        public WadlDType WadlDType { get; private set; }

        /// <summary>
        /// This array lists the same kinds as the singleton table, but nothing reads it.
        /// </summary>
        private static readonly WadlDType[] PrimitiveDTypes =
        {
            WadlDType.Boolean, WadlDType.Number, WadlDType.String, WadlDType.Guid,
            WadlDType.Hyperlink, WadlDType.Blob, WadlDType.BlobUrl, WadlDType.Image,
            WadlDType.ImageUrl, WadlDType.Media, WadlDType.MediaUrl,
            WadlDType.DateTime, WadlDType.DateTimeNoTimeZone, WadlDType.Date, WadlDType.Currency, WadlDType.Decimal
        };

        /// <summary>
        /// Each kind appears once; a repeated kind would make ToDictionary throw, the static
        /// constructor would fail, and every later use of the class would throw
        /// TypeInitializationException.
        /// </summary>
        static RuntimePrimitiveType()
        {
            _singletons = new List<RuntimePrimitiveType>
            {
                new RuntimePrimitiveType(WadlDType.Boolean),
                new RuntimePrimitiveType(WadlDType.Number),
                new RuntimePrimitiveType(WadlDType.String),
                new RuntimePrimitiveType(WadlDType.Guid),
                new RuntimePrimitiveType(WadlDType.Hyperlink),
                new RuntimePrimitiveType(WadlDType.Blob),
                new RuntimePrimitiveType(WadlDType.BlobUrl),
                new RuntimePrimitiveType(WadlDType.Image),
                new RuntimePrimitiveType(WadlDType.ImageUrl),
                new RuntimePrimitiveType(WadlDType.Media),
                new RuntimePrimitiveType(WadlDType.MediaUrl),
                new RuntimePrimitiveType(WadlDType.DateTime),
                new RuntimePrimitiveType(WadlDType.DateTimeNoTimeZone),
                new RuntimePrimitiveType(WadlDType.Date),
                new RuntimePrimitiveType(WadlDType.Currency),
                new RuntimePrimitiveType(WadlDType.Decimal)
            }.ToDictionary(t => t.WadlDType);
        }

        private RuntimePrimitiveType(WadlDType dtype)
        {
            this.WadlDType = dtype;
        }

        /// <summary>
        /// Has no initializer, so it is set only by the static constructor above, which runs before
        /// Get can read it.
        /// </summary>
        static private IDictionary<WadlDType, RuntimePrimitiveType> _singletons;

        /// <summary>
        /// Used to retrieve the singleton for a particular wadl type.
        /// DO NOT USE THIS IN CODE WHICH IS SUPPORTING CDP (this is an App-only feature).
        /// </summary>
        internal static RuntimePrimitiveType Get(WadlDType wadlDType)
        {
            // A kind missing from the table makes the dictionary indexer throw
            // KeyNotFoundException, so a new primitive kind needs its own entry in the static
            // constructor.
            return _singletons[wadlDType];
        }

        public override string ToString()
        {
            return this.WadlDType.ToString();
        }

        public DTypeInfo ComputeDType(int maxSchemaDepth, bool useLazyLoading = false)
        {
            // Depth and lazy loading do not affect a primitive.
            return new DTypeInfo(this.WadlDType.ToDType(), false);
        }

        public bool TryGetValueTypeAt(JsonPointer pointer, out IServiceRuntimeDataType valueType)
        {
            if (pointer == JsonPointer.RootPointer)
            {
                valueType = this;
                return true;
            }

            valueType = null;
            return false;
        }
    }
}
