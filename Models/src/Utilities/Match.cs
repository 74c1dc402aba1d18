/*
 * Filters a list by field criteria. The criteria become a name-to-value dictionary, and each
 * item's field is read according to the kind of item: reflected model, JSON object or plain
 * object. Values are compared loosely, and an item is kept only when every criterion matches.
 */
using System.Collections;
using System.Collections.Generic;
using Models.Entities;
using Models.Entities.Patches;
using Newtonsoft.Json.Linq;

namespace Utilities
{
    public static class Match
    {
        public static class Object
        {
            /// <summary>
            /// Returns the items of the list whose fields equal every entry of the criteria. The
            /// criteria are a dictionary, a JSON object or any object whose properties name the
            /// fields; a model's field is found by its property or JSON name.
            /// </summary>
            public static List<object> findObjectMatches(object criteria, IList list)
            {
                Dictionary<string, object> wanted = toDictionary(criteria);
                var matches = new List<object>();
                foreach (object item in list)
                {
                    // Null items never match, even with no criteria; after the first failed field
                    // the inner loop stops.
                    bool isMatch = item != null;
                    foreach (var entry in wanted)
                    {
                        if (!isMatch) break;
                        isMatch = valuesEqual(fieldValue(item, entry.Key), entry.Value);
                    }
                    if (isMatch)
                    {
                        matches.Add(item);
                    }
                }
                return matches;
            }

            private static Dictionary<string, object> toDictionary(object criteria)
            {
                if (criteria is JObject)
                {
                    return ((JObject)criteria).ToObject<Dictionary<string, object>>();
                }
                if (criteria is IDictionary<string, object>)
                {
                    return new Dictionary<string, object>((IDictionary<string, object>)criteria);
                }
                // Anything else, such as an anonymous object, is flattened by
                // Patcher.ToPropertyDictionary.
                return criteria == null ? new Dictionary<string, object>() : Patcher.ToPropertyDictionary(criteria);
            }

            private static object fieldValue(object item, string field)
            {
                if (item is ReflectedModel)
                {
                    return ((ReflectedModel)item)[field];
                }
                if (item is JObject)
                {
                    JToken token = ((JObject)item)[field];
                    // A JSON scalar is unwrapped to its .NET value so it can compare with the
                    // criteria; a missing key gives null, and objects or arrays stay tokens.
                    return token is JValue ? ((JValue)token).Value : token;
                }
                var property = item.GetType().GetProperty(field);
                // A plain object lacking the property reads as null, which matches only a null
                // criterion.
                return property == null ? null : property.GetValue(item, null);
            }

            private static bool valuesEqual(object actual, object expected)
            {
                if (expected is JValue) expected = ((JValue)expected).Value;
                if (actual == null || expected == null) return actual == null && expected == null;
                // Falling back to text lets differing types match: a long 5 from JSON and an int
                // criterion 5 are not Equals, but both give "5".
                return Equals(actual, expected) || actual.ToString() == expected.ToString();
            }
        }
    }
}
