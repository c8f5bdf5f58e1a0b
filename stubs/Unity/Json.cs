// Stand-in for UnityEngine.JsonUtility over Newtonsoft.Json, with Unity's rules: fields only (public or [SerializeField]),
// [Serializable] nested classes, lists and arrays; a missing key leaves the field as it was; a JSON scalar read into a
// string field keeps its JSON text; malformed JSON throws ArgumentException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializer serializer = CreateSerializer();

        static JsonSerializer CreateSerializer()
        {
            JsonSerializer s = JsonSerializer.Create(new JsonSerializerSettings
            {
                ContractResolver = new FieldResolver(),
                NullValueHandling = NullValueHandling.Ignore,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                DateParseHandling = DateParseHandling.None,
                FloatParseHandling = FloatParseHandling.Decimal,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
            });
            s.Converters.Add(new ScalarStringConverter());
            s.Error += (sender, e) => e.ErrorContext.Handled = true;
            return s;
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
                return default(T);
            // This stub constructs any type, unlike Unity, which throws ArgumentException for
            // MonoBehaviour and ScriptableObject types.
            object target = Activator.CreateInstance(typeof(T), true);
            Fill(json, target);
            return (T)target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null)
                throw new ArgumentNullException("objectToOverwrite");
            if (!string.IsNullOrEmpty(json))
                Fill(json, objectToOverwrite);
        }

        static void Fill(string json, object target)
        {
            JToken token;
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Decimal;
                    token = JToken.ReadFrom(reader);
                    while (reader.Read())
                    {
                        if (reader.TokenType != JsonToken.Comment)
                            throw new JsonReaderException("Additional text after the JSON value.");
                    }
                }
            }
            catch (JsonReaderException e)
            {
                throw new ArgumentException("Bad JSON: " + e.Message);
            }
            if (!(token is JObject))
                throw new ArgumentException("JSON is not an object");
            using (JsonReader reader = token.CreateReader())
            {
                serializer.Populate(reader, target);
            }
        }

        static bool IsSerializableType(Type t, bool element)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum)
                return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (t.IsArray)
                return !element && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), true);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return !element && IsSerializableType(t.GetGenericArguments()[0], true);
            if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericType)
                return false;
            if (t.IsValueType && t.Namespace == "UnityEngine")
                return true;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> fields = new List<MemberInfo>();
                HashSet<string> seen = new HashSet<string>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !seen.Add(f.Name))
                            continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
                            continue;
                        if (IsSerializableType(f.FieldType, false))
                            fields.Add(f);
                    }
                }
                return fields;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }

        sealed class ScalarStringConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(string);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer s)
            {
                switch (reader.TokenType)
                {
                    case JsonToken.String:
                        return (string)reader.Value;
                    case JsonToken.Boolean:
                        return (bool)reader.Value ? "true" : "false";
                    case JsonToken.Integer:
                    case JsonToken.Float:
                        return Convert.ToString(reader.Value, CultureInfo.InvariantCulture);
                    case JsonToken.Null:
                        return existingValue;
                    default:
                        reader.Skip();
                        return existingValue;
                }
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer s)
            {
                writer.WriteValue((string)value);
            }
        }
    }
}
