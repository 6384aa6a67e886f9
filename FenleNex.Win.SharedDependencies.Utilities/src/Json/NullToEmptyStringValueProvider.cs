/*
 * Reads and writes one property by reflection. On read, a null string value is replaced with an
 * empty string, and writes pass values through unchanged.
 */
using Newtonsoft.Json.Serialization;
using System.Linq;
using System.Reflection;



namespace FenleNex.Win.SharedDependencies.Utilities.Json
{
    public class NullToEmptyStringValueProvider : IValueProvider
    {
        private PropertyInfo _MemberInfo;

        public NullToEmptyStringValueProvider(PropertyInfo memberInfo)
        {
            this._MemberInfo = memberInfo;
        }

        public object GetValue(object target)
        {
            object value = this._MemberInfo.GetValue(target);
            object result;
            // Only string-typed properties are substituted; a null in a property of any other type
            // is returned as null.
            if (this._MemberInfo.PropertyType != typeof(string) || value != null)
                result = value;
            else
                result = new string(new char[0].ToArray());
            return result;
        }

        public void SetValue(object target, object value)
        {
            this._MemberInfo.SetValue(target, value);
        }
    }
}
