// Stand-in for the Unity engine: a plain host that lets the game's scripts run outside Unity.
// It holds only the members that the scripts and the example call; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // The object and its children leave the scene at the end of the frame.
        public static void Destroy(Object obj) => ((GameObject)obj).destroyed = true;

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = ((GameObject)(Object)original).Copy(null);
            copy.name += "(Clone)";
            // The copy is always active, whereas Unity's clone keeps the original's active state.
            copy.active = true;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return (T)(Object)copy;
        }

        public static T[] FindObjectsOfType<T>() => Engine.Live().SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true, destroyed;
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        internal bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool gone => destroyed || transform.parent != null && transform.parent.gameObject.gone;

        public T AddComponent<T>() where T : Component, new() => Add(new T());

        T Add<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        /// <summary>
        /// Only sets the flag: no OnEnable or OnDisable message is sent, as Unity would send.
        /// </summary>
        public void SetActive(bool value) => active = value;
        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() where T : class => GetComponentsInChildren<T>().FirstOrDefault();
        /// <summary>
        /// Inactive children are searched too, whereas Unity's default skips them.
        /// </summary>
        public T[] GetComponentsInChildren<T>() where T : class => Tree().SelectMany(g => g.components.OfType<T>()).ToArray();
        public T GetComponentInParent<T>() where T : class => GetComponent<T>() ?? transform.parent?.gameObject.GetComponentInParent<T>();
        public static GameObject Find(string name) => Engine.Live().FirstOrDefault(g => g.name == name);

        IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);

        internal GameObject Copy(Transform parent)
        {
            var copy = new GameObject(name) { active = active };
            copy.components.Clear();
            foreach (var c in components)
                copy.Add(c.Clone());
            copy.transform = (Transform)copy.components[0];
            copy.transform.parent = parent;
            foreach (var child in transform.children)
                child.gameObject.Copy(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool started;

        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() where T : class => gameObject.GetComponentInParent<T>();

        internal virtual void Begin() { }

        internal virtual Component Clone()
        {
            // Fields are copied as they are, so references to objects in the copied hierarchy
            // still point at the originals; Unity's Instantiate redirects them to the copies.
            var copy = (Component)MemberwiseClone();
            copy.started = false;
            return copy;
        }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(new Engine.Routine { owner = this, body = routine });

        internal override void Begin() => Call("Start");

        // The engine calls a script's messages by name, public or not.
        internal void Call(string method, params object[] args) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        // Keeps the local position and rotation.
        public Transform parent
        {
            get => parentTransform;
            // Unity's parent setter keeps the world position instead, changing the local one.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public void Translate(Vector3 translation) => position += rotation * translation;
        public void Rotate(Vector3 eulers) => localRotation *= Quaternion.Euler(eulers.x, eulers.y, eulers.z);

        internal override Component Clone()
        {
            var copy = (Transform)base.Clone();
            copy.parentTransform = null;
            copy.children = new List<Transform>();
            return copy;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The aspect is fixed at 9:16, where Unity derives it from the screen.
        /// </summary>
        public float orthographicSize = 5, aspect = 9 / 16f, nearClipPlane = 0.3f, farClipPlane = 1000;
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault();
    }

    public static class GeometryUtility
    {
        // The six inward planes of the orthographic box that the camera sees.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Vector3 p = camera.transform.position;
            float h = camera.orthographicSize, w = h * camera.aspect;
            return new[]
            {
                new Plane(new Vector3(1, 0, 0), w - p.x), new Plane(new Vector3(-1, 0, 0), p.x + w),
                new Plane(new Vector3(0, 1, 0), h - p.y), new Plane(new Vector3(0, -1, 0), p.y + h),
                new Plane(new Vector3(0, 0, 1), -p.z - camera.nearClipPlane), new Plane(new Vector3(0, 0, -1), p.z + camera.farClipPlane),
            };
        }

        // False when the box lies wholly outside one plane.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds) => planes.All(plane =>
            Far(plane.normal.x, bounds.min.x, bounds.max.x) + Far(plane.normal.y, bounds.min.y, bounds.max.y)
            + Far(plane.normal.z, bounds.min.z, bounds.max.z) + plane.distance >= 0);

        static float Far(float n, float min, float max) => n * (n > 0 ? max : min);
    }

    public class Renderer : Component
    {
        public Vector2 size; // the blank art placeholder's size, set by the scene
        public Bounds bounds => new Bounds(transform.position, size);
    }

    public class SpriteRenderer : Renderer { }

    public class BoxCollider2D : Component
    {
        public Vector2 size;
    }

    public class Rigidbody2D : Component
    {
        float fallSpeed;

        /// <summary>
        /// Falls at a fixed 9.81 per second squared with no mass, gravity scale or collision
        /// response, unlike Unity's physics.
        /// </summary>
        internal void Fall()
        {
            fallSpeed += 9.81f * Time.deltaTime;
            transform.position -= new Vector3(0, fallSpeed * Time.deltaTime);
        }
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public ContactPoint2D[] contacts;
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForFixedUpdate { }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts 0.02 s, while Unity's deltaTime varies with the frame rate.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time => Engine.frame * deltaTime;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
        public static float Range(float min, float max) => min + (max - min) * random.Next((1 << 24) + 1) / (1 << 24);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Only ints, kept as key=value lines in a file in the working directory; nothing is
        /// written until Save, whereas Unity also saves on quit.
        /// </summary>
        const string FileName = "PlayerPrefs.txt";
        static Dictionary<string, int> values;

        static PlayerPrefs() => Load();

        internal static void Load() => values = File.Exists(FileName)
            ? File.ReadAllLines(FileName).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void Save() => File.WriteAllLines(FileName, values.Select(p => p.Key + "=" + p.Value));
    }

    // The host's loop: one Step is one frame, which is one fixed step.
    public static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public object wait;
            public int frame;
            public float due;
        }

        internal static List<GameObject> scene = new List<GameObject>();
        internal static int frame;
        static List<Routine> routines = new List<Routine>();
        static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        internal static GameObject[] Live() => scene.Where(g => g.activeInHierarchy).ToArray();

        // A fresh start of the player: an empty scene, the clock at 0, the saved values read again.
        public static void Reset()
        {
            scene.Clear();
            routines.Clear();
            touching.Clear();
            frame = 0;
            PlayerPrefs.Load();
            Advertisements.Advertisement.ready = false;
        }

        /// <summary>
        /// No FixedUpdate or LateUpdate message is sent, unlike Unity.
        /// </summary>
        public static void Step()
        {
            var fresh = Object.FindObjectsOfType<Component>().Where(c => !c.started).ToArray();
            foreach (var m in fresh.OfType<MonoBehaviour>())
                m.Call("Awake");
            foreach (var c in fresh)
            {
                c.started = true;
                c.Begin();
            }
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
                body.Fall();
            Collide();
            Run(r => r.wait is WaitForFixedUpdate);
            foreach (var m in Object.FindObjectsOfType<MonoBehaviour>().Where(m => m.started))
                m.Call("Update");
            Run(r => !(r.wait is WaitForFixedUpdate) && Time.time >= r.due - 1e-4f);
            foreach (var animation in Object.FindObjectsOfType<Animation>())
                animation.Tick();
            scene.RemoveAll(g => g.gone);
            routines.RemoveAll(r => r.owner.gameObject.gone);
            frame++;
        }

        // Runs a coroutine up to its next yield; it resumes in a later frame.
        internal static void Resume(Routine routine)
        {
            routines.Remove(routine);
            if (!routine.body.MoveNext())
                return;
            routine.wait = routine.body.Current;
            routine.frame = frame;
            routine.due = Time.time + ((routine.wait as WaitForSeconds)?.seconds ?? 0);
            routines.Add(routine);
        }

        static void Run(Func<Routine, bool> due)
        {
            foreach (var r in routines.Where(r => r.frame < frame && !r.owner.gameObject.gone && due(r)).ToArray())
                Resume(r);
        }

        // Two colliders whose boxes newly overlap tell each side's scripts of the other.
        static void Collide()
        {
            // Only OnCollisionEnter2D is sent: overlapping boxes never push each other apart and
            // no Stay or Exit message follows, unlike Unity.
            var boxes = Object.FindObjectsOfType<BoxCollider2D>();
            var bounds = boxes.Select(box => new Bounds(box.transform.position, box.size)).ToArray();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Length; i++)
                for (int j = i + 1; j < boxes.Length; j++)
                {
                    Bounds a = bounds[i], b = bounds[j];
                    float x0 = Math.Max(a.min.x, b.min.x), x1 = Math.Min(a.max.x, b.max.x);
                    float y0 = Math.Max(a.min.y, b.min.y), y1 = Math.Min(a.max.y, b.max.y);
                    if (x0 >= x1 || y0 >= y1 || !now.Add((boxes[i], boxes[j])) || touching.Contains((boxes[i], boxes[j])))
                        continue;
                    var contact = new[] { new ContactPoint2D { point = new Vector2((x0 + x1) / 2, (y0 + y1) / 2) } };
                    Send(boxes[i].gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = boxes[j].gameObject, contacts = contact });
                    Send(boxes[j].gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = boxes[i].gameObject, contacts = contact });
                }
            touching = now;
        }

        internal static void Send(GameObject target, string method, params object[] args)
        {
            foreach (var m in target.components.OfType<MonoBehaviour>().ToArray())
                m.Call(method, args);
        }
    }
}
