// Stand-in for the Unity engine, written for this project from the calls that its scripts make.

namespace UnityEngine
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Text.Json;

    /// <summary>
    /// The fields that a scene saves: public or [SerializeField], not static, readonly, constant or
    /// [NonSerialized]; lists and [Serializable] values are saved by value.
    /// </summary>
    internal static class SerializedFields
    {
        /// <summary>
        /// Nested [Serializable] values get defaults only down to this depth in this stub, whereas
        /// Unity's serializer stops at ten levels.
        /// </summary>
        private const int MaxDepth = 7;

        internal static IEnumerable<FieldInfo> Of(Type type)
        {
            for (Type current = type; current != null && current != typeof(Object); current = current.BaseType)
            {
                foreach (FieldInfo field in current.GetFields(BindingFlags.Instance | BindingFlags.Public |
                                                              BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Any field that passes these tests is treated as saved, whatever its type.
                    // Unity instead skips types it cannot serialize, such as Dictionary. So
                    // CopyFields hands a clone the same Dictionary instance, where Unity leaves
                    // the clone its own initial value.
                    if (!field.IsInitOnly && !field.IsNotSerialized &&
                        (field.IsPublic || field.IsDefined(typeof(SerializeField), true)))
                    {
                        yield return field;
                    }
                }
            }
        }

        internal static bool IsValueClass(Type type)
        {
            return (type.Attributes & TypeAttributes.Serializable) != 0 && !type.IsAbstract &&
                   type.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(type);
        }

        internal static bool IsList(Type type)
        {
            return type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        /// <summary>
        /// Made through a parameterless constructor of any access, or without one.
        /// </summary>
        internal static object Create(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static Type ItemType(Type listType)
        {
            return listType.IsArray ? listType.GetElementType() : listType.GetGenericArguments()[0];
        }

        /// <summary>
        /// A list, or an array, of the type holding the items.
        /// </summary>
        internal static IList CreateList(Type type, IEnumerable<object> items)
        {
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(ItemType(type)));
            foreach (object item in items)
            {
                list.Add(item);
            }

            if (!type.IsArray)
            {
                return list;
            }

            Array array = Array.CreateInstance(ItemType(type), list.Count);
            list.CopyTo(array, 0);
            return array;
        }

        /// <summary>
        /// Serialized fields left null get the engine's defaults: "" for strings, empty lists and
        /// new [Serializable] values.
        /// </summary>
        internal static void ApplyDefaults(object target, int depth)
        {
            foreach (FieldInfo field in Of(target.GetType()))
            {
                Type type = field.FieldType;
                if (field.GetValue(target) != null)
                {
                    continue;
                }

                if (type == typeof(string))
                {
                    field.SetValue(target, "");
                }
                else if (IsList(type))
                {
                    field.SetValue(target, CreateList(type, Array.Empty<object>()));
                }
                else if (IsValueClass(type) && depth < MaxDepth)
                {
                    object value = Create(type);
                    ApplyDefaults(value, depth + 1);
                    field.SetValue(target, value);
                }
            }
        }

        /// <summary>
        /// Copies the serialized fields, replacing references to originals by their clones.
        /// </summary>
        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in Of(source.GetType()))
            {
                field.SetValue(target, CopyValue(field.GetValue(source), map));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null)
            {
                return null;
            }

            if (value is Object reference)
            {
                return map.TryGetValue(reference, out Object clone) ? clone : reference;
            }

            Type type = value.GetType();
            if (IsList(type))
            {
                return CreateList(type, ((IList)value).Cast<object>().Select(item => CopyValue(item, map)));
            }

            if (IsValueClass(type))
            {
                object copy = Create(type);
                CopyFields(value, copy, map);
                return copy;
            }

            return value;
        }
    }

    /// <summary>
    /// Fills objects from JSON as a scene file fills them.
    /// </summary>
    public static class JsonUtility
    {
        /// <summary>
        /// Sets the serialized fields named in the JSON; references to engine objects are not read.
        /// Enums take their number or their name.
        /// </summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                Fill(objectToOverwrite, document.RootElement);
            }
        }

        private static void Fill(object target, JsonElement element)
        {
            foreach (JsonProperty property in element.EnumerateObject())
            {
                foreach (FieldInfo field in SerializedFields.Of(target.GetType()))
                {
                    if (field.Name == property.Name && !typeof(Object).IsAssignableFrom(field.FieldType))
                    {
                        field.SetValue(target, Read(field.FieldType, property.Value));
                        break;
                    }
                }
            }
        }

        private static object Read(Type type, JsonElement element)
        {
            if (element.ValueKind == JsonValueKind.Null)
            {
                return null;
            }

            if (type == typeof(string))
            {
                return element.GetString();
            }

            if (type == typeof(bool))
            {
                return element.GetBoolean();
            }

            if (type.IsEnum)
            {
                return element.ValueKind == JsonValueKind.String
                    ? Enum.Parse(type, element.GetString())
                    : Enum.ToObject(type, element.GetInt64());
            }

            if (type.IsPrimitive)
            {
                return Convert.ChangeType(element.GetDouble(), type, CultureInfo.InvariantCulture);
            }

            if (SerializedFields.IsList(type))
            {
                Type itemType = SerializedFields.ItemType(type);
                return SerializedFields.CreateList(type, element.EnumerateArray().Select(item => Read(itemType, item)));
            }

            object value = SerializedFields.Create(type);
            Fill(value, element);
            SerializedFields.ApplyDefaults(value, 0);
            return value;
        }
    }
}
