/*
 * A DescriptionAttribute that takes its text from a ResourceManager, looked up under
 * m_ResourceKey, and runs InitializeStaticData once in its static constructor. ReturnResource
 * returns the stored description with exit 0.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Resources;

namespace FenleNex.Win.SharedDependencies.Utilities.Enums
{
    public partial class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private ResourceManager m_ResourceManager;
        private string m_ResourceKey;
        private static nint[] m_StaticData;

        static LocalizedDescriptionAttribute() => InitializeStaticData();

        private static string LookUpResource(ref int next, ref int exit, ref int jump, ref string description, ref object context, LocalizedDescriptionAttribute attribute)
        {
            var Text = attribute.m_ResourceManager.GetString(attribute.m_ResourceKey);
            description = Text;
            // Found text gives next = 0+2 = 2; a null, empty or whitespace-only lookup gives next
            // = 3.
            next = (string.IsNullOrWhiteSpace(description) ? 1 : 0) * 1 + 2;
            return default;
        }

        private static string ReturnResource(ref int next, ref int exit, ref int jump, ref string description, ref object context, LocalizedDescriptionAttribute attribute)
        {
            var Text = description;
            exit = 0;
            return Text;
        }
    }
}
