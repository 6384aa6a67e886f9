/*
 * Builds contracts whose JSON properties come from the type's public instance properties, found by
 * reflection in place of the base resolver's member list. Each property gets a
 * NullToEmptyStringValueProvider, so null string properties are written as empty strings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace FenleNex.Win.SharedDependencies.Utilities.Json
{
    public class NullToEmptyStringResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            return type.GetProperties().Select<PropertyInfo, JsonProperty>(propertyInfo =>
            {
                JsonProperty property = this.CreateProperty(propertyInfo, memberSerialization);
                // Swapping the provider here replaces the default accessor, so every read and
                // write of this property goes through reflection.
                property.ValueProvider = new NullToEmptyStringValueProvider(propertyInfo);
                return property;
            }).ToList<JsonProperty>();
        }

        protected override JsonProperty CreateProperty(
          MemberInfo member,
          MemberSerialization memberSerialization)
        {
            return base.CreateProperty(member, memberSerialization);
        }
    }
}
