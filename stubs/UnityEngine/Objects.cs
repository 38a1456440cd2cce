// Stand-in for the engine's object model: objects, game objects, components, behaviours and assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string ObjectName = "";

        [NonSerialized] internal bool IsDestroyed;

        public virtual string name
        {
            get => ObjectName;
            set => ObjectName = value;
        }

        /// <summary>
        /// A destroyed object compares equal to null, as in the engine.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            var aGone = a is null || a.IsDestroyed;
            var bGone = b is null || b.IsDestroyed;
            return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other is null && IsDestroyed;

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Copies the whole hierarchy under parent, keeping the original's local position, and wakes it.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
            => (T)(Object)Cloner.Clone(original as GameObject, parent);

        /// <summary>
        /// Destroys the object at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => Engine.DestroyLater(obj);

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var root = (target as GameObject ?? (target as Component).gameObject).transform;
            while (root.parent != null)
            {
                root = root.parent;
            }
            root.gameObject.Persistent = true;
        }

        /// <summary>
        /// Every component of type T on a live, active object, in creation order.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Objects
            .Where(o => o.activeInHierarchy)
            .SelectMany(o => o.Components.OfType<T>())
            .ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new();
        internal bool Persistent;
        private bool ActiveSelf = true;

        public int layer { get; set; }

        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.Objects.Add(this);
        }

        public bool activeSelf => ActiveSelf;

        public bool activeInHierarchy => !IsDestroyed && ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// An object that becomes active for the first time wakes its components.
        /// </summary>
        public void SetActive(bool value)
        {
            if (ActiveSelf == value)
            {
                return;
            }
            ActiveSelf = value;
            if (value && activeInHierarchy)
            {
                Engine.WakeTree(this);
            }
        }

        /// <summary>
        /// Sets the active flag without waking anything, for copies still being built.
        /// </summary>
        internal void SetActiveQuietly(bool value) => ActiveSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Adds the components named by [RequireComponent] first; a RectTransform takes the place of the Transform.
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (var required in type.GetCustomAttributes<RequireComponent>(true))
            {
                if (GetComponent(required.Type) == null)
                {
                    AddComponent(required.Type);
                }
            }

            if (type == typeof(RectTransform))
            {
                if (transform is not RectTransform)
                {
                    MakeRectTransform();
                }
                return transform;
            }

            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            Engine.Wake(component);
            return component;
        }

        internal void Attach(Component component)
        {
            Components.Add(component);
            component.gameObject = this;
        }

        internal void MakeRectTransform()
        {
            var rect = new RectTransform { localPosition = transform.localPosition, localScale = transform.localScale };
            transform.HandOver(rect);
            Components[0] = rect;
            rect.gameObject = this;
            transform = rect;
        }

        public Component GetComponent(Type type) => Components.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        /// <summary>
        /// Searches this object, then its active children depth first.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            // This search returns a component on this object even when the object is inactive, and
            // it filters children only by their own active flag. Unity returns a component only
            // from an object that is active in the hierarchy.
            var found = GetComponent<T>();
            if (found != null)
            {
                return found;
            }
            foreach (var child in transform.Children.Where(c => c.gameObject.activeSelf))
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal bool Awoken;
        [NonSerialized] internal bool Started;

        [field: NonSerialized]
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled here only stores the flag and calls nothing. Unity calls OnEnable or
        /// OnDisable on a change, and a disabled behaviour stops getting Update.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// This only runs the type's constructor, private ones included. Unity's CreateInstance
        /// also calls Awake and OnEnable on the new instance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public sealed class Coroutine
    {
    }

    public class Material : Object
    {
    }
}
