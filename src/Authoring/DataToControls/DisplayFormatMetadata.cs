/*
 * Holds a data source's display hints: title, subtitle and thumbnail column names, three property
 * orders, and layout options per control. It turns these into a column order for a given control.
 * The template overload of GetOrderedProperties resolves the control to one of the three orders
 * through TryGetPropertyOrder, then passes that order to the list overload, which merges it with
 * the table schema's root columns. All state is set once in the constructor and only read
 * afterwards.
 */
namespace Microsoft.AppMagic.Authoring.DataToControls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.AppMagic.Authoring.Importers.ServiceConfig;
    using Microsoft.PowerFx.Core.Entities;
    using Microsoft.PowerFx.Core.Localization;
    using Microsoft.PowerFx.Core.Types;
    using Microsoft.PowerFx.Core.Utils;
    using Microsoft.PowerFx.Dataverse.Parser.Document;

    internal sealed class DisplayFormatMetadata
    {
        private const string GalleryTemplateName = "galleryTemplate";
        private const string FormTemplateName = "formTemplate";
        private const string FormViewerTemplateName = "formViewerTemplate";
        private const string DataGridTemplateName = "dataGridTemplate";

        public DisplayFormatMetadata(
            ColumnMetadata[] columnsMetadata,
            string titleColumnName,
            string subtitleColumnName,
            string thumbnailColumnName,
            string[] propertiesDisplayOrder = null,
            string[] propertiesCompactDisplayOrder = null,
            string[] propertiesTabularDisplayOrder = null,
            IDictionary<string, IEnumerable<IExternalControlLayoutOption>> templates = null)
        {
            columnsMetadata.ToDictionary(col => col.Name);

            TitleColumnName = titleColumnName;
            SubtitleColumnName = subtitleColumnName;
            ThumbnailColumnName = thumbnailColumnName;

            PropertiesDisplayOrder = propertiesDisplayOrder;
            PropertiesCompactDisplayOrder = propertiesCompactDisplayOrder;
            PropertiesTabularDisplayOrder = propertiesTabularDisplayOrder;

            // This is the template choice index by <displayField, template>
            Templates = templates;
        }

        public string TitleColumnName { get; }

        public string SubtitleColumnName { get; }

        public string[] PropertiesDisplayOrder { get; }

        public string[] PropertiesCompactDisplayOrder { get; }

        public string[] PropertiesTabularDisplayOrder { get; }

        public string ThumbnailColumnName { get; }

        // Key: control name; Value: the list of possible Layouts for that control
        public IDictionary<string, IEnumerable<IExternalControlLayoutOption>> Templates { get; }

        /// <summary>
        /// When the control matches no known template, or its order is null or empty, this returns
        /// an empty sequence rather than the schema's columns, so callers must treat empty as
        /// meaning there is no preferred order.
        /// </summary>
        public IEnumerable<TypedName> GetOrderedProperties(string templateName, DType tableSchema)
        {
            if (!TryGetPropertyOrder(templateName, out var propertyOrder))
            {
                // Return default order
                return Enumerable.Empty<TypedName>();
            }

            return GetOrderedProperties(propertyOrder, tableSchema);
        }

        /// <summary>
        /// Puts the schema's root columns that are named in propertyOrder first, in that order,
        /// then appends every other root column. Names absent from the schema are skipped, and a
        /// repeated name is placed once. Example: columns A, B, C with order [C, X, A, C] give C,
        /// A, then B. Matching is exact and case-sensitive.
        /// </summary>
        public IEnumerable<TypedName> GetOrderedProperties(IEnumerable<string> propertyOrder, DType tableSchema)
        {
            var ordered = new List<TypedName>();

            var names = tableSchema.GetNames(DPath.Root);

            // Create a look-up dictionary for O(1) checks. GetNames returns unique names.
            var columnsByName = new Dictionary<string, TypedName>();
            foreach (var name in names)
            {
                columnsByName[name.Name] = name;
            }

            foreach (var propName in propertyOrder)
            {
                if (columnsByName.TryGetValue(propName, out var column))
                {
                    ordered.Add(column);
                    // Removing a placed column keeps it out of the leftovers and makes any later
                    // repeat of its name in propertyOrder miss the lookup.
                    columnsByName.Remove(propName);
                }
            }

            // Unlisted columns follow in the dictionary's enumeration order, which has no tie to
            // propertyOrder.
            var leftovers = columnsByName.Select(item => item.Value);
            ordered.AddRange(leftovers);

            return ordered;
        }

        /// <summary>
        /// Gallery templates use the compact order, form and form viewer templates use the full
        /// display order, and data grid templates use the tabular order. Names are compared
        /// case-sensitively after DataverseUtils maps the control name; any other name leaves order
        /// null.
        /// </summary>
        private bool TryGetPropertyOrder(string templateName, out IEnumerable<string> propertyOrder)
        {
            templateName = DataverseUtils.GetTemplateNameForControlName(templateName);
            IEnumerable<string> order = null;

            if (string.Equals(templateName, GalleryTemplateName))
            {
                order = PropertiesCompactDisplayOrder;
            }
            else if (string.Equals(templateName, FormTemplateName) || string.Equals(templateName, FormViewerTemplateName))
            {
                order = PropertiesDisplayOrder;
            }
            else if (string.Equals(templateName, DataGridTemplateName))
            {
                order = PropertiesTabularDisplayOrder;
            }

            // An empty array counts as having no order, so the caller returns empty rather than a
            // list made only of leftovers.
            if (order != null && order.Any())
            {
                propertyOrder = order;
                return true;
            }

            propertyOrder = null;
            return false;
        }
    }
}
