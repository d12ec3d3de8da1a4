using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ELNERA.XRSerializer
{
    /// <summary>
    /// Writes and reads an object through the members Unity would save for it
    /// (SerializationUtils.GetSerializableMembers), private ones included, rather than its public
    /// properties.
    /// </summary>
    public class UnityLikeContractResolver : DefaultContractResolver
    {
        public static UnityLikeContractResolver Instance { get; } = new UnityLikeContractResolver();

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            return objectType.GetSerializableMembers().ToList();
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            property.Readable = true;
            property.Writable = true;
            property.Ignored = false;
            return property;
        }
    }
}
