/*
 * Turns an enum value into display text by reflecting on the field that has the value's name. One
 * path reads a DescriptionAttribute and the other an EnumMemberAttribute, and each falls back to
 * the value's name when the attribute is missing. The lookup steps store the attribute in a ref
 * parameter and choose the following step through next, while the returning steps set exit: 4 on
 * the description path and 0 on the enum-member path.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;

namespace FenleNex.Win.SharedDependencies.Utilities.Enums
{
    public static partial class EnumHelper
    {
        private static nint[] m_StaticData;

        static EnumHelper() => InitializeStaticData();

        private static string ReadDescriptionAttribute(ref int next, ref int exit, ref int jump, ref DescriptionAttribute attribute, Enum value)
        {
            var Type = value.GetType();
            // GetField returns null when the value matches no named member, such as a combined
            // flags value like "A, B" or an undefined number like 42; the attribute is then null,
            // and the name fallback is taken.
            var MemField = Type.GetField(value.ToString());
            attribute = MemField != null ? MemField.GetCustomAttribute<DescriptionAttribute>() : null;
            // An attribute that is present gives next = 0*1+1 = 1, and a missing one gives next =
            // 2.
            next = ((attribute != null) ? 0 : 1) * 1 + 1;
            return default;
        }

        private static string ReturnEnumMemberValue(ref int next, ref int exit, ref int jump, ref EnumMemberAttribute attribute, Enum value)
        {
            var Text = attribute.Value;
            exit = 0;
            return Text;
        }

        private static string ReturnNameForDescription(ref int next, ref int exit, ref int jump, ref DescriptionAttribute attribute, Enum value)
        {
            var Text = value.ToString();
            exit = 4;
            return Text;
        }

        private static string ReadEnumMemberAttribute(ref int next, ref int exit, ref int jump, ref EnumMemberAttribute attribute, Enum value)
        {
            var Type = value.GetType();
            var MemField = Type.GetField(value.ToString());
            attribute = MemField != null ? MemField.GetCustomAttribute<EnumMemberAttribute>() : null;
            // An attribute that is present gives next = 0+4 = 4, and a missing one gives 5.
            next = ((attribute != null) ? 0 : 1) * 1 + 4;
            return default;
        }

        private static string ReturnDescription(ref int next, ref int exit, ref int jump, ref DescriptionAttribute attribute, Enum value)
        {
            var Text = attribute.Description;
            exit = 4;
            return Text;
        }

        private static string ReturnNameForEnumMember(ref int next, ref int exit, ref int jump, ref EnumMemberAttribute attribute, Enum value)
        {
            var Text = value.ToString();
            exit = 0;
            return Text;
        }
    }
}
