// Stand-in for UnityEngine's JsonUtility, through Newtonsoft.Json with Unity's field rules (engine not available here).
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Ignore,
        };

        public static string ToJson(object obj) => ToJson(obj, false);

        /// <summary>
        /// A primitive or an array is written here as a JSON value or array, whereas Unity's ToJson
        /// writes the public fields of the object itself, giving {} for both.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type) =>
            string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject(json, type, settings);

        // Public and [SerializeField] fields only (no properties, no [NonSerialized], no Object references);
        // a null string, array, list or plain class is written as Unity writes it: "", [], {}.
        sealed class UnityFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                new List<MemberInfo>(Cloner.Fields(objectType, true));

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                p.Ignored = false;
                p.ValueProvider = new UnityValues(p.ValueProvider, ((FieldInfo)member).FieldType);
                return p;
            }
        }

        sealed class UnityValues : IValueProvider
        {
            readonly IValueProvider inner;
            readonly Type type;

            public UnityValues(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }

            public void SetValue(object target, object value) => inner.SetValue(target, value);
            public object GetValue(object target) => inner.GetValue(target) ?? Cloner.DefaultFor(type, 0);
        }
    }
}
