// Stand-in for FullSerializer's fsSerializer (jacobdufault/fullserializer); Newtonsoft.Json does the JSON work.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace FullSerializer
{
    /// <summary>
    /// Serializes as FullSerializer does by default: public fields, [SerializeField]/[fsProperty]
    /// private fields and public auto-properties; never [NonSerialized]/[fsIgnore] members. Enums
    /// are written by name (also as dictionary keys). References to Unity objects are not
    /// followed; a Unity object being serialized itself writes only the game's fields.
    /// </summary>
    public class fsSerializer
    {
        /// <summary>
        /// Newtonsoft's rules stand in for FullSerializer's here. With TypeNameHandling.Auto, a
        /// "$type" holding type and assembly name is written where the runtime type differs from
        /// the declared one, where FullSerializer writes only the type name. A member that refers
        /// back to an object still being written is dropped, not written as the "$id"/"$ref" pair
        /// FullSerializer uses.
        /// </summary>
        private readonly JsonSerializer _json = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new FsContractResolver(),
            TypeNameHandling = TypeNameHandling.Auto,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            DateParseHandling = DateParseHandling.None,
            DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind,
            Converters = { new StringEnumConverter() }
        });

        public fsResult TrySerialize(Type storageType, object instance, out fsData data)
        {
            try
            {
                var writer = new JTokenWriter();
                _json.Serialize(writer, instance, storageType);
                data = new fsData(writer.Token);
                return fsResult.Success;
            }
            catch (JsonException e)
            {
                data = null;
                return fsResult.Fail(e.Message);
            }
        }

        /// <summary>
        /// Reads data into instance: an existing object is filled in place (as FullSerializer
        /// does); collections, values and missing objects are replaced.
        /// </summary>
        public fsResult TryDeserialize<T>(fsData data, ref T instance)
        {
            if (data == null)
            {
                return fsResult.Fail("No data");
            }
            try
            {
                object existing = instance;
                if (existing != null && data.Token is JObject json && _json.ContractResolver.ResolveContract(existing.GetType()) is JsonObjectContract)
                {
                    using (JsonReader reader = json.CreateReader())
                    {
                        _json.Populate(reader, existing);
                    }
                }
                else
                {
                    instance = (T)data.Token.ToObject(typeof(T), _json);
                }
                return fsResult.Success;
            }
            catch (Exception e) when (e is JsonException || e is InvalidCastException || e is ArgumentException || e is FormatException)
            {
                return fsResult.Fail(e.Message);
            }
        }

        private sealed class FsContractResolver : DefaultContractResolver
        {
            private const BindingFlags DeclaredInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                bool isUnityObject = typeof(UnityEngine.Object).IsAssignableFrom(objectType);
                for (Type type = objectType; type != null && type != typeof(object); type = type.BaseType)
                {
                    // The engine's own base classes (Object, ScriptableObject, ...) hold no game data.
                    if (isUnityObject && type.Assembly == typeof(UnityEngine.Object).Assembly)
                    {
                        break;
                    }
                    foreach (FieldInfo field in type.GetFields(DeclaredInstance))
                    {
                        if (field.IsInitOnly || field.IsDefined(typeof(CompilerGeneratedAttribute)) || IsIgnored(field) || IsUnityReference(field.FieldType))
                        {
                            continue;
                        }
                        if (field.IsPublic || field.IsDefined(typeof(SerializeField)) || field.IsDefined(typeof(fsPropertyAttribute)))
                        {
                            members.Add(field);
                        }
                    }
                    foreach (PropertyInfo property in type.GetProperties(DeclaredInstance))
                    {
                        if (property.GetIndexParameters().Length > 0 || property.GetMethod == null || property.SetMethod == null || IsIgnored(property) || IsUnityReference(property.PropertyType))
                        {
                            continue;
                        }
                        bool isAutoProperty = type.GetField("<" + property.Name + ">k__BackingField", DeclaredInstance) != null;
                        if (property.IsDefined(typeof(fsPropertyAttribute)) || property.GetMethod.IsPublic && isAutoProperty)
                        {
                            members.Add(property);
                        }
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (typeof(ScriptableObject).IsAssignableFrom(objectType))
                {
                    contract.DefaultCreator = () => ScriptableObject.CreateInstance(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }
                else if (!objectType.IsValueType && !objectType.IsAbstract && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                {
                    // FullSerializer makes objects without a parameterless constructor uninitialised.
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }
                return contract;
            }

            private static bool IsIgnored(MemberInfo member)
            {
                return member.IsDefined(typeof(NonSerializedAttribute)) || member.IsDefined(typeof(fsIgnoreAttribute));
            }

            /// <summary>A Unity object, or a collection/array of them.</summary>
            private static bool IsUnityReference(Type type)
            {
                if (typeof(UnityEngine.Object).IsAssignableFrom(type))
                {
                    return true;
                }
                if (type.IsArray)
                {
                    return IsUnityReference(type.GetElementType());
                }
                if (type.IsGenericType)
                {
                    foreach (Type argument in type.GetGenericArguments())
                    {
                        if (IsUnityReference(argument))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
    }
}
