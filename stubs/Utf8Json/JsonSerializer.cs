// Stand-in for Utf8Json, which is not available here: JsonSerializer hands on to Newtonsoft.Json,
// honouring [DataMember(Name)] on public members (without [DataContract]) and [IgnoreDataMember].
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Utf8Json
{
    public static class JsonSerializer
    {
        sealed class DataMemberResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                var dataMember = member.GetCustomAttribute<DataMemberAttribute>(true);
                if (dataMember != null && !string.IsNullOrEmpty(dataMember.Name))
                    property.PropertyName = dataMember.Name;
                if (member.IsDefined(typeof(IgnoreDataMemberAttribute), true))
                    property.Ignored = true;
                return property;
            }
        }

        /// <summary>
        /// Newtonsoft binds a key to a member whose name differs only in case when no exact match
        /// exists, whereas Utf8Json's default resolver matches names exactly.
        /// </summary>
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new DataMemberResolver(),
            MissingMemberHandling = MissingMemberHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
        };

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }

        public static T Deserialize<T>(byte[] bytes)
        {
            var text = new UTF8Encoding(false).GetString(bytes);
            if (text.Length > 0 && text[0] == '\uFEFF') text = text.Substring(1);
            return Deserialize<T>(text);
        }
    }
}
