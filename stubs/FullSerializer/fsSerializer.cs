// Stand-in for FullSerializer's fsSerializer (FullSerializer, not served by any registry): hands on to Newtonsoft.Json with FullSerializer's member rules ([fsObject]/[fsProperty]) and "$type" where the runtime type differs from the declared one.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace FullSerializer
{
    public class fsSerializer
    {
        private readonly JsonSerializer _json;

        public fsSerializer()
        {
            // Enums are the only type given a converter here, and they are written by name; this
            // stub has no counterpart to FullSerializer's AddConverter or processors.
            _json = JsonSerializer.Create(new JsonSerializerSettings
            {
                ContractResolver = new fsContractResolver(),
                SerializationBinder = new fsTypeBinder(),
                TypeNameHandling = TypeNameHandling.Auto,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                DateParseHandling = DateParseHandling.None,
                Converters = { new StringEnumConverter() }
            });
        }

        public fsResult TrySerialize<T>(T instance, out fsData data)
        {
            data = null;
            try
            {
                using (var writer = new JTokenWriter())
                {
                    // A reference loop is an error under Newtonsoft.Json's defaults, so a cyclic
                    // graph comes back as a failed result, where FullSerializer writes $id and
                    // $ref instead.
                    _json.Serialize(writer, instance, typeof(T));
                    data = new fsData(writer.Token);
                }
                return fsResult.Success;
            }
            catch (Exception e)
            {
                return fsResult.Fail(e.Message);
            }
        }

        public fsResult TryDeserialize<T>(fsData data, ref T instance)
        {
            object result = instance;
            var r = TryDeserialize(data, typeof(T), ref result);
            if (!r.Failed)
            {
                instance = (T)result;
            }
            return r;
        }

        /// <summary>
        /// Reads data into result: an existing reference-type instance of the same type is filled
        /// in place, otherwise a new instance (of "$type" when given) is created.
        /// </summary>
        public fsResult TryDeserialize(fsData data, Type storageType, ref object result)
        {
            if (data == null)
            {
                return fsResult.Fail("No data to deserialize");
            }
            try
            {
                var token = data.Token;
                var obj = token as JObject;
                if (result != null && obj != null && !result.GetType().IsValueType &&
                    (obj["$type"] == null || (string)obj["$type"] == result.GetType().FullName))
                {
                    var copy = (JObject)obj.DeepClone();
                    copy.Remove("$type");
                    using (var reader = copy.CreateReader())
                    {
                        _json.Populate(reader, result);
                    }
                }
                else
                {
                    using (var reader = token.CreateReader())
                    {
                        result = _json.Deserialize(reader, storageType);
                    }
                }
                return fsResult.Success;
            }
            catch (Exception e)
            {
                return fsResult.Fail(e.Message);
            }
        }
    }

    /// <summary>
    /// Picks the members FullSerializer would: with [fsObject(MemberSerialization = OptIn)] only
    /// those marked [fsProperty]; otherwise public fields, public properties that have a setter,
    /// and anything marked [fsProperty]. [NonSerialized] fields are skipped.
    /// </summary>
    internal sealed class fsContractResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var options = type.GetCustomAttribute<fsObjectAttribute>(true);
            bool optIn = options != null && options.MemberSerialization == fsMemberSerialization.OptIn;
            var properties = new List<JsonProperty>();
            var seen = new HashSet<string>();

            var hierarchy = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                hierarchy.Insert(0, t);
            }
            foreach (var t in hierarchy)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                foreach (var member in t.GetFields(flags).Cast<MemberInfo>().Concat(t.GetProperties(flags)))
                {
                    if (!member.IsDefined(typeof(fsPropertyAttribute), true) && (optIn || !IsDefaultMember(member)))
                    {
                        continue;
                    }
                    if (!seen.Add(member.Name))
                    {
                        continue; // an override, or a member hidden by a subclass
                    }
                    var property = CreateProperty(member, memberSerialization);
                    property.PropertyName = member.Name;
                    property.Readable = true;
                    property.Writable = member is PropertyInfo p ? p.GetSetMethod(true) != null : !((FieldInfo)member).IsInitOnly;
                    properties.Add(property);
                }
            }
            return properties;
        }

        private static bool IsDefaultMember(MemberInfo member)
        {
            if (member is FieldInfo field)
            {
                return field.IsPublic && !field.IsDefined(typeof(NonSerializedAttribute)) && !field.IsInitOnly;
            }
            var property = (PropertyInfo)member;
            // Any public property with a getter and a setter counts here, where FullSerializer by
            // default skips properties that are not auto-implemented unless they are marked
            // [fsProperty].
            return property.GetIndexParameters().Length == 0
                && property.GetGetMethod() != null
                && property.GetSetMethod(true) != null;
        }
    }

    /// <summary>Writes "$type" as the type's full name, as FullSerializer does, and finds it in any loaded assembly.</summary>
    internal sealed class fsTypeBinder : ISerializationBinder
    {
        private static readonly ConcurrentDictionary<string, Type> Types = new ConcurrentDictionary<string, Type>();

        public void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            assemblyName = null;
            typeName = serializedType.FullName;
        }

        public Type BindToType(string assemblyName, string typeName)
        {
            return Types.GetOrAdd(typeName, name =>
                Type.GetType(name) ??
                AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null) ??
                throw new JsonSerializationException("Unknown $type " + name));
        }
    }
}
