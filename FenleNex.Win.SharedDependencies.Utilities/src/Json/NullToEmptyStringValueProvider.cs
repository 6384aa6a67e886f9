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
            object obj1 = this._MemberInfo.GetValue(target);
            object obj2;
            // Only string properties are changed; null values of other types pass through as null.
            if (this._MemberInfo.PropertyType != typeof(string) || obj1 != null)
                obj2 = obj1;
            else
                obj2 = new string(new char[0].ToArray());
            return obj2;
        }

        public void SetValue(object target, object value)
        {
            // Sets the value as given, so a null read from JSON stays null.
            this._MemberInfo.SetValue(target, value);
        }
    }
}
