// JsonExtension: JSON helpers over Newtonsoft.Json, as extension methods.
using Newtonsoft.Json;

namespace Gravity
{
    public static class JsonExtension
    {
        private static readonly JsonSerializerSettings typeNameSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

        public static string ToJson(this object obj, Formatting formatting = Formatting.None, params JsonConverter[] converters)
        {
            return JsonConvert.SerializeObject(obj, formatting, converters);
        }

        public static T FromJson<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Writes the .NET type name of every value held in a field of a more general type (an object
        /// field holding a LevelData), so FromJsonWithTypeName rebuilds the same classes.
        /// </summary>
        public static string ToJsonWithTypeName(this object obj)
        {
            return JsonConvert.SerializeObject(obj, typeNameSettings);
        }

        public static T FromJsonWithTypeName<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json, typeNameSettings);
        }

        /// <summary>
        /// A deep copy, through JSON: only what serializes is copied.
        /// </summary>
        public static T Clone<T>(this T obj)
        {
            return FromJson<T>(ToJson(obj));
        }
    }
}
