// Stand-in for UnityEngine.JsonUtility: hands on to Newtonsoft.Json, writing public and [SerializeField] fields.
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class FieldsResolver : DefaultContractResolver
        {
            /// <summary>
            /// Any field type is written here, including dictionaries and classes without
            /// [Serializable], which Unity's JsonUtility leaves out.
            /// </summary>
            protected override System.Collections.Generic.List<MemberInfo> GetSerializableMembers(System.Type t)
                => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(System.NonSerializedAttribute))).Cast<MemberInfo>().ToList();
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsResolver() };
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        internal static void Overwrite(string json, object obj, JsonConverter converter)
            => JsonConvert.PopulateObject(json, obj, new JsonSerializerSettings { ContractResolver = settings.ContractResolver, Converters = { converter } });
    }
}
