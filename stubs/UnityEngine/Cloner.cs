// Stand-in for the engine's Instantiate: copies a hierarchy with its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        /// <summary>
        /// Copies the original's hierarchy under parent, named "name(Clone)", with every component's serialized
        /// fields; references inside the original point at the copy. Awake then runs on the copy.
        /// </summary>
        public static GameObject Clone(GameObject original, Transform parent)
        {
            var copies = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copy = CopyTree(original, copies);
            copy.name = original.name + "(Clone)";
            copy.SetActiveQuietly(original.activeSelf);
            copy.transform.SetParent(parent, false);

            foreach (var (source, target) in copies)
            {
                if (source is Component)
                {
                    CopyFields(source, target, copies);
                }
            }

            if (copy.activeInHierarchy)
            {
                Engine.WakeTree(copy);
            }
            return copy;
        }

        private static GameObject CopyTree(GameObject original, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name) { layer = original.layer };
            if (original.transform is RectTransform)
            {
                copy.MakeRectTransform();
            }
            copies[original] = copy;
            copies[original.transform] = copy.transform;

            foreach (var component in original.Components)
            {
                if (component is not Transform)
                {
                    var added = (Component)Activator.CreateInstance(component.GetType(), true);
                    copy.Attach(added);
                    copies[component] = added;
                }
            }

            foreach (var child in original.transform.Children)
            {
                var childCopy = CopyTree(child.gameObject, copies);
                childCopy.SetActiveQuietly(child.gameObject.activeSelf);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        /// <summary>
        /// The engine's own classes keep all their state; the game's keep public and [SerializeField] fields.
        /// </summary>
        private static void CopyFields(object source, object target, Dictionary<Object, Object> copies)
        {
            for (var type = source.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var engineOwn = type.Assembly == typeof(Object).Assembly;
                    if (!field.IsDefined(typeof(NonSerializedAttribute)) && (engineOwn || (field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsInitOnly))
                    {
                        field.SetValue(target, CopyValue(field.GetValue(source), copies));
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> copies)
        {
            switch (value)
            {
                case Object obj:
                    return copies.TryGetValue(obj, out var copy) ? copy : obj;
                case UnityEvent unityEvent:
                    return unityEvent.CopyFor(copies);
                case Array array:
                    var arrayCopy = (Array)array.Clone();
                    for (var i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), copies), i);
                    }
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType:
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                    {
                        listCopy.Add(CopyValue(item, copies));
                    }
                    return listCopy;
                case not null when value.GetType().IsClass && value.GetType().IsDefined(typeof(SerializableAttribute), false) && value is not string:
                    var objectCopy = RuntimeHelpers.GetUninitializedObject(value.GetType());
                    CopyFields(value, objectCopy, copies);
                    return objectCopy;
                default:
                    return value;
            }
        }
    }
}
