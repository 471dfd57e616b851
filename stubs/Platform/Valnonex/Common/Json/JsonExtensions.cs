// Stand-in for the application platform.
using System;
using Newtonsoft.Json;

namespace Valnonex.Common.Json
{
    /// <summary>JSON helpers over Newtonsoft.Json.</summary>
    public static class JsonExtensions
    {
        public static T FromJson<T>(this string json) => json == null ? default(T) : JsonConvert.DeserializeObject<T>(json);
    
        public static object FromJson(this string json, Type type) => json == null ? null : JsonConvert.DeserializeObject(json, type);
    
        public static string ToJson(this object value) => JsonConvert.SerializeObject(value);

        public static Newtonsoft.Json.Linq.JObject ToJObject(this object value) => Newtonsoft.Json.Linq.JObject.FromObject(value);
    }
}
