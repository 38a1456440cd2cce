// Stand-in for the Pacore attribute library: inspector marks, and instances created before the first scene.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace PashaBibko.Pacore.Attributes
{
    /// <summary>
    /// Marks a field shown read-only in the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class InspectorReadOnlyAttribute : Attribute
    {
        public InspectorReadOnlyAttribute(string name = null)
        {
        }
    }

    /// <summary>
    /// Marks a method offered as a button in the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class InspectorCallableAttribute : Attribute
    {
        public InspectorCallableAttribute(string name)
        {
        }
    }

    /// <summary>
    /// A component of this class is created on its own object before the first scene loads, and kept across
    /// scene loads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateInstanceOnStartAttribute : Attribute
    {
    }

    internal static class CreateInstanceOnStartLoader
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void CreateInstances()
        {
            var types = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "Pacore"))
                .SelectMany(a => a.GetTypes())
                .Where(t => t.IsDefined(typeof(CreateInstanceOnStartAttribute)));

            foreach (var type in types)
            {
                var holder = new GameObject(type.Name);
                holder.AddComponent(type);
                UnityEngine.Object.DontDestroyOnLoad(holder);
            }
        }
    }
}
