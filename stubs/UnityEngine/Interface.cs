// Stand-in for the engine's UI, input, camera, textures, line renderer, animator and scene loading.
// Nothing is drawn: what would be shown is held in fields for the start to print.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        WorldSpace
    }

    public enum FilterMode
    {
        Point,
        Bilinear
    }

    public enum KeyCode
    {
        R
    }

    public enum RuntimeInitializeLoadType
    {
        BeforeSceneLoad
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        /// <summary>
        /// The size of the screen that an overlay canvas covers.
        /// </summary>
        private static readonly Vector2 ScreenSize = new(3840, 2160);

        private RenderMode Mode = RenderMode.WorldSpace;

        public RenderMode renderMode
        {
            get => Mode;
            set
            {
                Mode = value;
                if (value == RenderMode.ScreenSpaceOverlay)
                {
                    ((RectTransform)transform).sizeDelta = ScreenSize;
                }
            }
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// A screen point is the same point in the canvas; the ray runs along +z from the camera's depth.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) => new(new Vector3(position.x, position.y, transform.position.z - 10), new Vector3(0, 0, 1));
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    /// <summary>
    /// Set by the start from what is typed; a press or release shows for one frame.
    /// </summary>
    public static class Input
    {
        private static bool Held;
        private static bool Pressed;
        private static bool Released;
        private static readonly HashSet<KeyCode> Keys = new();

        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButton(int button) => button == 0 && Held;

        public static bool GetMouseButtonDown(int button) => button == 0 && Pressed;

        public static bool GetMouseButtonUp(int button) => button == 0 && Released;

        public static bool GetKeyDown(KeyCode key) => Keys.Contains(key);

        /// <summary>
        /// Presses or releases the left button until the next change.
        /// </summary>
        public static void SetMouseButton(bool held)
        {
            if (held != Held)
            {
                Held = held;
                Pressed |= held;
                Released |= !held;
            }
        }

        /// <summary>
        /// Presses a key for the next frame.
        /// </summary>
        public static void PressKey(KeyCode key) => Keys.Add(key);

        internal static void EndFrame()
        {
            Pressed = false;
            Released = false;
            Keys.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            Held = false;
            mousePosition = Vector3.zero;
        }
    }

    public class Texture2D : Object
    {
        private Color[] Pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            Pixels = new Color[width * height];
        }

        public int width { get; }

        public int height { get; }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        public Color[] GetPixels() => (Color[])Pixels.Clone();

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (var row = 0; row < blockHeight; row++)
            {
                Array.Copy(colors, row * blockWidth, Pixels, (y + row) * width + x, blockWidth);
            }
        }

        /// <summary>
        /// Nothing to upload without a renderer: the pixels are already held.
        /// </summary>
        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new() { texture = texture };
    }

    public class LineRenderer : Behaviour
    {
        private Vector3[] Positions = Array.Empty<Vector3>();

        public Material material { get; set; }

        public float widthMultiplier { get; set; } = 1;

        public int positionCount
        {
            get => Positions.Length;
            set => Array.Resize(ref Positions, value);
        }

        public void SetPosition(int index, Vector3 position) => Positions[index] = position;

        public Vector3 GetPosition(int index) => Positions[index];
    }

    /// <summary>
    /// Plays one looping clip whose length and named events the start sets, calling each event's method on the
    /// object when the play position passes its time.
    /// </summary>
    public class Animator : Behaviour
    {
        private float Length;
        private (float Time, string Method)[] Events = Array.Empty<(float, string)>();
        private float Position;

        public float speed { get; set; } = 1;

        public void SetClip(float length, params (float Time, string Method)[] events)
        {
            Length = length;
            Events = events;
        }

        public void Play(int stateNameHash, int layer, float normalizedTime) => Position = normalizedTime * Length;

        internal void Advance(float deltaTime)
        {
            if (Length <= 0)
            {
                return;
            }

            var from = Position;
            var to = Position + deltaTime * speed;
            while (true)
            {
                foreach (var animationEvent in Events.Where(e => e.Time > from && e.Time <= Math.Min(to, Length)))
                {
                    Engine.SendMessage(gameObject, animationEvent.Method);
                }
                if (to < Length)
                {
                    break;
                }
                to -= Length;
                from = -1;
            }
            Position = to;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
            Type = type;
        }

        internal Type Type { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType)
        {
            LoadType = loadType;
        }

        internal RuntimeInitializeLoadType LoadType { get; }
    }

    /// <summary>
    /// Answers a scene load: once activation is allowed, the scene loads at the end of a frame and completed is raised.
    /// </summary>
    public class AsyncOperation
    {
        internal AsyncOperation(string scene)
        {
            Scene = scene;
        }

        internal string Scene { get; }

        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed;

        internal void Complete() => completed?.Invoke(this);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>
        /// Null for a scene the start did not register.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.HasScene(sceneName) ? Engine.RequestLoad(sceneName) : null;

        public static Scene GetActiveScene() => new() { name = Engine.ActiveScene };
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> Listeners = new();

        public void AddListener(UnityAction call) => Listeners.Add(call);

        public void Invoke()
        {
            foreach (var listener in Listeners.ToArray())
            {
                listener();
            }
        }

        /// <summary>
        /// A copy whose listeners on copied objects are bound to their copies, as for listeners saved in a prefab.
        /// </summary>
        internal UnityEvent CopyFor(IReadOnlyDictionary<Object, Object> copies)
        {
            var copy = new UnityEvent();
            foreach (var listener in Listeners)
            {
                copy.Listeners.Add(listener.Target is Object target && copies.TryGetValue(target, out var mapped)
                    ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), mapped, listener.Method)
                    : listener);
            }
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;

        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";

        public int fontSize { get; set; } = 14;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick { get; set; } = new();

        public bool interactable { get; set; } = true;
    }
}
