/*
 * Builds a template name by appending "Template" to a control name. For example, "Gallery1"
 * becomes "Gallery1Template".
 */
using Microsoft.AppMagic.Authoring;
using Microsoft.PowerFx.Core.Entities;
using Microsoft.Xrm.Sdk.Metadata;

namespace Microsoft.AppMagic
{
    internal static class DataverseUtils
    {
        internal const string TemplateNameSuffix = "Template";

        public static string GetTemplateNameForControlName(string controlName)
        {
            return controlName + TemplateNameSuffix;
        }
    }
}
