// Stand-in for the Unity engine, which is not rebuilt here: the members that src/ calls, plain box
// physics, and the host's side (Host) that runs frames, loads scenes and sets serialized fields.
// Rotations are not composed along parents, and boxes ignore scale.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Marks a private field that the scene sets.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    /// <summary>
    /// Base of what a scene holds; as a bool it is false when null or destroyed.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object obj) => obj != null && !(obj is Component component ? component.gameObject : obj).destroyed;

        public static void Destroy(GameObject obj) => Host.doomed.Add(obj);

        /// <summary>Copies a prefab's position, children and components with their field values, under parent.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag, layer = original.layer, activeSelf = original.activeSelf };
            copy.transform.SetParent(parent);
            copy.transform.localPosition = original.transform.localPosition;
            foreach (var component in original.components)
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (var child in original.transform.children)
            {
                Instantiate(child.gameObject, copy.transform);
            }
            return copy;
        }
    }

    /// <summary>
    /// An object of the scene: a transform and components.
    /// </summary>
    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal Action onDestroy;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Host.objects.Add(this);
        }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    /// <summary>
    /// A part of a GameObject.
    /// </summary>
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    /// <summary>
    /// A script; the host calls its lifecycle and trigger methods by name.
    /// </summary>
    public class MonoBehaviour : Component
    {
        internal bool started;
    }

    /// <summary>
    /// Place of an object: a child's position is its parent's plus its own offset.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = new Quaternion(0, 0, 0, 1);
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Quaternion rotation
        {
            get => localRotation;
            set => localRotation = value;
        }

        public void SetParent(Transform parent) => (this.parent = parent)?.children.Add(this);
    }

    /// <summary>
    /// A 2D point or vector.
    /// </summary>
    public struct Vector2(float x, float y)
    {
        public float x = x, y = y;

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    }

    /// <summary>
    /// A 3D point or vector.
    /// </summary>
    public struct Vector3(float x, float y, float z)
    {
        public float x = x, y = y, z = z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }

    /// <summary>
    /// A rotation, kept as the four numbers it is made of.
    /// </summary>
    public struct Quaternion(float x, float y, float z, float w)
    {
        public float x = x, y = y, z = z, w = w;

        /// <summary>Turns by z, then x, then y degrees.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            double h = Math.PI / 360;
            double cx = Math.Cos(x * h), sx = Math.Sin(x * h), cy = Math.Cos(y * h), sy = Math.Sin(y * h), cz = Math.Cos(z * h), sz = Math.Sin(z * h);
            return new Quaternion((float)(cy * sx * cz + sy * cx * sz), (float)(sy * cx * cz - cy * sx * sz), (float)(cy * cx * sz - sy * sx * cz), (float)(cy * cx * cz + sy * sx * sz));
        }
    }

    /// <summary>
    /// A colour with alpha.
    /// </summary>
    public struct Color
    {
        public float r, g, b, a;
    }

    /// <summary>
    /// A body that falls and moves by its velocity in the physics step.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
    }

    /// <summary>
    /// A shape for contacts.
    /// </summary>
    public class Collider2D : Component
    {
        public bool isTrigger;
    }

    /// <summary>
    /// A box of size centred on its object.
    /// </summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal bool Overlaps(Vector2 min, Vector2 max)
        {
            Vector2 centre = transform.position;
            return centre.x - size.x / 2 < max.x && min.x < centre.x + size.x / 2 && centre.y - size.y / 2 < max.y && min.y < centre.y + size.y / 2;
        }
    }

    /// <summary>
    /// A set of layers as bits.
    /// </summary>
    public struct LayerMask
    {
        /// <summary>The project's layers, as its tag manager settings name them.</summary>
        public static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Ground" };
        private int value;

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }

    /// <summary>
    /// Queries on the boxes of the scene.
    /// </summary>
    public static class Physics2D
    {
        /// <summary>A box on a layer in layerMask that overlaps the area, else null.</summary>
        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask)
        {
            var min = new Vector2(Math.Min(pointA.x, pointB.x), Math.Min(pointA.y, pointB.y));
            var max = new Vector2(Math.Max(pointA.x, pointB.x), Math.Max(pointA.y, pointB.y));
            return Host.All<BoxCollider2D>().FirstOrDefault(box => (layerMask & 1 << box.gameObject.layer) != 0 && box.Overlaps(min, max));
        }
    }

    /// <summary>
    /// The keys that the host holds this frame: left, right, up, down, space, r.
    /// </summary>
    public static class Input
    {
        internal static string[] now = { };
        internal static string[] before = { };

        public static float GetAxisRaw(string axisName) => axisName == "Horizontal" ? Held("right") - Held("left") : Held("up") - Held("down");

        public static bool GetButton(string buttonName) => now.Contains(Key(buttonName));

        public static bool GetButtonDown(string buttonName) => GetKeyDown(Key(buttonName));

        public static bool GetKeyDown(string name) => now.Contains(name) && !before.Contains(name);

        private static string Key(string buttonName) => buttonName == "Jump" ? "space" : buttonName;

        private static int Held(string name) => now.Contains(name) ? 1 : 0;
    }

    /// <summary>
    /// Game time: a frame is 1/60 s unless a caller sets deltaTime.
    /// </summary>
    public static class Time
    {
        public static float deltaTime = 1f / 60;
    }

    /// <summary>
    /// Float helpers.
    /// </summary>
    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
    }

    /// <summary>
    /// Random numbers.
    /// </summary>
    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
    }

    /// <summary>
    /// Holds the animation flags.
    /// </summary>
    public class Animator : Component
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;

        public bool GetBool(string name) => bools.GetValueOrDefault(name);
    }

    /// <summary>
    /// Draws the sprite in its colour; nothing is drawn here.
    /// </summary>
    public class SpriteRenderer : Component
    {
        public Color color = new Color { r = 1, g = 1, b = 1, a = 1 };
    }

    /// <summary>
    /// A sound asset; no sound is kept.
    /// </summary>
    public class AudioClip : Object
    {
    }

    /// <summary>
    /// The host's side: the scene's objects, the scene builders, the frame loop in Unity's order and
    /// serialized fields set by name.
    /// </summary>
    public static class Host
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static string scene;
        public static int frame;
        /// <summary>The libraries' per-frame work, between Update and LateUpdate.</summary>
        public static event Action libraries;
        internal static string pending;
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        private const BindingFlags Own = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        public static void Frame(params string[] keys)
        {
            Input.before = Input.now;
            Input.now = keys;
            foreach (var behaviour in All<MonoBehaviour>().Where(behaviour => !behaviour.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            Send("FixedUpdate");
            Physics();
            Send("Update");
            libraries?.Invoke();
            Send("LateUpdate");
            doomed.ForEach(Remove);
            doomed.Clear();
            Load();
            frame++;
        }

        /// <summary>Runs the builder of the scene that LoadScene asked for, in place of every object.</summary>
        public static void Load()
        {
            if (pending == null)
            {
                return;
            }
            objects.ToList().ForEach(Remove);
            touching.Clear();
            scene = pending;
            pending = null;
            scenes[scene]();
        }

        /// <summary>Sets fields by name, as a scene loader does: name, value, name, value...</summary>
        public static void Set(object target, params object[] namesAndValues)
        {
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                Find(target.GetType(), type => type.GetField((string)namesAndValues[i], Own)).SetValue(target, namesAndValues[i + 1]);
            }
        }

        internal static List<T> All<T>() => objects.Where(obj => obj.activeInHierarchy).SelectMany(obj => obj.components.OfType<T>()).ToList();

        private static void Send(string method)
        {
            foreach (var behaviour in All<MonoBehaviour>().Where(behaviour => behaviour.started && behaviour.gameObject.activeInHierarchy))
            {
                Call(behaviour, method);
            }
        }

        /// <summary>Calls a method by name, private ones and those of base classes too.</summary>
        private static void Call(MonoBehaviour behaviour, string method, params object[] args) => Find(behaviour.GetType(), type => type.GetMethod(method, Own))?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);

        private static T Find<T>(Type type, Func<Type, T> member) where T : class
        {
            for (; type != null; type = type.BaseType)
            {
                if (member(type) is T found)
                {
                    return found;
                }
            }
            return null;
        }

        private static void Remove(GameObject obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            obj.transform.children.ForEach(child => Remove(child.gameObject));
            obj.destroyed = true;
            obj.onDestroy?.Invoke();
            objects.Remove(obj);
        }

        /// <summary>
        /// Bodies fall, move and are pushed out of solid boxes along the shorter overlap; then boxes on
        /// different objects, one a trigger, get their trigger messages.
        /// </summary>
        private static void Physics()
        {
            var boxes = All<BoxCollider2D>();
            foreach (var body in All<Rigidbody2D>())
            {
                body.velocity.y -= 9.81f * body.gravityScale * Time.deltaTime;
                body.transform.position += new Vector3(body.velocity.x * Time.deltaTime, body.velocity.y * Time.deltaTime, 0);
                var own = body.GetComponent<BoxCollider2D>();
                foreach (var wall in boxes.Where(wall => own != null && !own.isTrigger && !wall.isTrigger && wall != own))
                {
                    Vector2 a = own.transform.position, b = wall.transform.position;
                    float dx = (own.size.x + wall.size.x) / 2 - Math.Abs(a.x - b.x);
                    float dy = (own.size.y + wall.size.y) / 2 - Math.Abs(a.y - b.y);
                    if (dx > 0 && dx < dy)
                    {
                        body.transform.position += new Vector3(Math.Sign(a.x - b.x) * dx, 0, 0);
                        body.velocity.x = 0;
                    }
                    else if (dx > 0 && dy > 0)
                    {
                        body.transform.position += new Vector3(0, Math.Sign(a.y - b.y) * dy, 0);
                        body.velocity.y = 0;
                    }
                }
            }
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    var (a, b) = (boxes[i], boxes[j]);
                    Vector2 half = new Vector2(a.size.x / 2, a.size.y / 2), centre = a.transform.position;
                    if (a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger) && b.Overlaps(centre - half, centre + half))
                    {
                        now.Add((a, b));
                    }
                }
            }
            foreach (var pair in now)
            {
                Message(pair, touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            }
            foreach (var pair in touching.Where(pair => !now.Contains(pair)))
            {
                Message(pair, "OnTriggerExit2D");
            }
            touching = now;
        }

        private static void Message((BoxCollider2D, BoxCollider2D) pair, string method)
        {
            foreach (var (own, other) in new[] { pair, (pair.Item2, pair.Item1) })
            {
                own.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(behaviour => Call(behaviour, method, other));
            }
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// A line of text on the screen.
    /// </summary>
    public class Text : Component
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Asks the host for another scene at the end of the frame.
    /// </summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Host.pending = sceneName;
    }
}

namespace UnityEngine.Experimental.Rendering.Universal
{
    /// <summary>
    /// A 2D light; only its radius is kept.
    /// </summary>
    public class Light2D : Component
    {
        public float pointLightOuterRadius;
    }
}
