// Stand-in for the engine's JsonUtility, handing the work on to System.Text.Json.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    /// <summary>
    /// Writes and reads public and [SerializeField] fields (no properties), enums as numbers; objects are made
    /// without running a constructor, and keys missing from the text keep their defaults.
    /// </summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions Compact = Options(false);
        private static readonly JsonSerializerOptions Indented = Options(true);

        public static string ToJson(object obj, bool prettyPrint) => JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? Indented : Compact);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Compact);

        private static JsonSerializerOptions Options(bool indented) => new()
        {
            WriteIndented = indented,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UseFields } },
        };

        private static void UseFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }

            info.Properties.Clear();
            info.CreateObject = () => RuntimeHelpers.GetUninitializedObject(info.Type);
            for (var type = info.Type; type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsDefined(typeof(NonSerializedAttribute)) && (field.IsPublic || field.IsDefined(typeof(SerializeField))))
                    {
                        var property = info.CreateJsonPropertyInfo(field.FieldType, field.Name);
                        property.Get = field.GetValue;
                        property.Set = field.SetValue;
                        info.Properties.Add(property);
                    }
                }
            }
        }
    }
}
