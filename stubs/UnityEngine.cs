// Stand-in for the game engine, which can't be had here. It is not the engine: it holds only the
// members that src/, the start (example/) and the tests call, each doing its work in the plainest way.
// There is no rendering and no physics engine: a dynamic body moves by its velocity and slows by its
// drag, and box colliders report their overlaps as triggers. The start registers its scene in
// Engine.scenes and runs the frames with Engine.Frame().
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator *(Vector2 v, float f) => new Vector2(v.x * f, v.y * f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
        public static float Distance(Vector3 a, Vector3 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
    }

    public struct Quaternion { public static Quaternion identity => new Quaternion(); }

    public class Object
    {
        static int lastId;
        readonly int id = ++lastId;
        public string name;

        public int GetInstanceID() => id;

        /// <summary>Clones the component's object with its components and their public and [SerializeField]
        /// fields (lists copied, not shared), places and parents it, and runs its Awake.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Component
        {
            GameObject source = original.gameObject;
            GameObject clone = new GameObject(source.name + "(Clone)") { tag = source.tag };
            clone.transform.localScale = source.transform.localScale;
            // Child objects are not cloned, and fields that refer to the source's own components
            // keep pointing at the originals, unlike Unity, which copies the whole hierarchy and
            // redirects such references to the copies.
            foreach (Component component in source.components.Skip(1))
            {
                Component copy = (Component)Activator.CreateInstance(component.GetType());
                copy.gameObject = clone;
                clone.components.Add(copy);
                for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        {
                            object value = field.GetValue(component);
                            field.SetValue(copy, value is IList list && value.GetType().IsGenericType ? Activator.CreateInstance(value.GetType(), list) : value);
                        }
                    }
                }
            }
            clone.transform.SetParent(parent);
            clone.transform.position = position;
            Engine.AwakeNew();
            return (T)clone.components[source.components.IndexOf(original)];
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

        /// <summary>The object is gone at the end of the frame; until then it can still be read.</summary>
        public static void Destroy(Object obj) => Engine.toDestroy.Add((GameObject)obj);
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only the flag changes: no OnEnable or OnDisable is sent, unlike Unity, and a behaviour
        /// activated for the first time gets its Awake at the next frame.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            // Awake is not called here, unlike Unity, which runs it at once on an active object;
            // the next Engine.AwakeNew does it instead, at Instantiate or at the start of the next
            // frame.
            T component = new T { gameObject = this, name = name };
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Transform : Component
    {
        Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Transform parent { get; private set; }

        public Vector3 position
        {
            // Parent rotation and scale are ignored: the world position is the parent's plus the
            // local offset, unlike Unity.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            parent = newParent;
            position = worldPosition;
        }

        internal bool IsUnder(Transform other) => this == other || (parent != null && parent.IsUnder(other));
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>Calls a message such as Awake, Update or OnTriggerEnter2D by name, as the engine does.</summary>
        internal void SendMessage(string method, params object[] args) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args.Length == 0 ? null : args);

        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Routine { owner = this, method = methodName, resumeAt = Time.time + time });

        /// <summary>Runs the routine up to its first yield now, the rest in later frames.</summary>
        public void StartCoroutine(IEnumerator routine) => new Engine.Routine { owner = this, routine = routine }.Step();

        public void StopAllCoroutines() => Engine.routines.RemoveAll(r => r.owner == this);
    }

    public class YieldInstruction { internal float seconds; }
    public class WaitForSeconds : YieldInstruction { public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    /// <summary>The game is never paused here, so real time and game time are the same.</summary>
    public class WaitForSecondsRealtime : YieldInstruction { public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; } }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity, drag;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        internal readonly HashSet<Collider2D> contacts = new HashSet<Collider2D>();

        /// <summary>
        /// Torque is added straight to angular velocity, with no mass or inertia, and nothing
        /// rotates the body, unlike Unity.
        /// </summary>
        public void AddTorque(float torque) => angularVelocity += torque;
    }

    /// <summary>A box, centred on its object; every collider acts as a trigger.</summary>
    public class Collider2D : Behaviour
    {
        public Vector2 size = new Vector2(1, 1);

        internal bool Overlaps(Collider2D other) =>
            Math.Abs(transform.position.x - other.transform.position.x) < (size.x + other.size.x) / 2 &&
            Math.Abs(transform.position.y - other.transform.position.y) < (size.y + other.size.y) / 2;
    }

    /// <summary>Orthographic, on a fixed screen of 1920 by 1080 pixels.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => Engine.objects.FirstOrDefault(o => o.tag == "MainCamera" && o.activeInHierarchy)?.GetComponent<Camera>();

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            return new Vector3(offset.x / (orthographicSize * 2 * 1920 / 1080) + 0.5f, offset.y / (orthographicSize * 2) + 0.5f, offset.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * 1920, viewport.y * 1080, viewport.z);
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// No state machine runs and the parameter is only printed, unlike Unity's Animator.
        /// </summary>
        public void SetBool(string name, bool value) => Console.WriteLine($"[animation] {gameObject.name} {name} {value}");
    }

    public class AudioClip : Object { }

    /// <summary>Plays nothing: it prints which clip plays.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop, playOnAwake, isPlaying;

        public void Play()
        {
            // isPlaying stays true until Stop, even after a clip that would have ended, unlike
            // Unity.
            isPlaying = true;
            Console.WriteLine($"[sound] {clip.name}");
        }

        public void Stop() => isPlaying = false;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static void OpenURL(string url) => Console.WriteLine($"[open] {url}");
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts a fixed 0.02 seconds, whereas Unity measures each frame; Time.time is
        /// the frame count times that.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time => Engine.frameCount * deltaTime;
    }

    /// <summary>The mouse as the start sets it: a press and a release count for the next frame only.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseButtonDown, mouseButtonUp;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseButtonDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseButtonUp;
    }

    /// <summary>Kept in a file, one key=value a line, so they survive a restart of the program.</summary>
    public static class PlayerPrefs
    {
        public static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "coin-flick-prefs.txt");

        static Dictionary<string, int> Read() => File.Exists(path)
            ? File.ReadAllLines(path).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Read().TryGetValue(key, out int value) ? value : defaultValue;

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> values = Read();
            values[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Each SetInt writes the file at once, whereas Unity may keep changes in memory until
            // PlayerPrefs.Save or quitting.
            File.WriteAllLines(path, values.Select(pair => pair.Key + "=" + pair.Value));
        }
    }

    /// <summary>The frame loop the start drives, and the scenes it registers.</summary>
    public static class Engine
    {
        public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>(), invokes = new List<Routine>();
        internal static readonly HashSet<GameObject> toDestroy = new HashSet<GameObject>();
        internal static int frameCount, sceneToLoad = -1;

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public string method;
            public float resumeAt;

            public void Step()
            {
                routines.Remove(this);
                if (routine.MoveNext())
                {
                    resumeAt = Time.time + ((routine.Current as YieldInstruction)?.seconds ?? 0);
                    routines.Add(this);
                }
            }
        }

        /// <summary>Awake on each behaviour of an active object that has not had it yet.</summary>
        internal static void AwakeNew()
        {
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>().Where(b => !b.awoken))
            {
                behaviour.awoken = true;
                behaviour.SendMessage("Awake");
            }
        }

        /// <summary>One frame: physics, Start and Update, coroutines and invokes (tweens run as coroutines),
        /// then the destroys and a scene load asked for in it.</summary>
        public static void Frame()
        {
            frameCount++;
            AwakeNew();
            List<Collider2D> colliders = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToList();
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>().Where(b => b.bodyType == RigidbodyType2D.Dynamic))
            {
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
                body.velocity = body.velocity * (1 / (1 + body.drag * Time.deltaTime));
                Collider2D own = body.GetComponent<Collider2D>();
                if (own == null || !colliders.Contains(own)) continue;
                List<MonoBehaviour> receivers = body.gameObject.components.OfType<MonoBehaviour>().ToList();
                foreach (Collider2D other in colliders.Where(c => c != own && c.Overlaps(own)))
                {
                    if (body.contacts.Add(other)) receivers.ForEach(r => r.SendMessage("OnTriggerEnter2D", other));
                    receivers.ForEach(r => r.SendMessage("OnTriggerStay2D", other));
                }
                foreach (Collider2D gone in body.contacts.Where(c => !colliders.Contains(c) || !c.Overlaps(own)).ToList())
                {
                    body.contacts.Remove(gone);
                    receivers.ForEach(r => r.SendMessage("OnTriggerExit2D", gone));
                }
            }
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled))
            {
                // Start runs just before this behaviour's first Update, between other behaviours'
                // Updates and after the physics step, whereas Unity runs every pending Start
                // before any Update of the frame.
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.SendMessage("Start");
                }
                behaviour.SendMessage("Update");
            }
            Input.mouseButtonDown = Input.mouseButtonUp = false;
            foreach (Routine routine in routines.ToList().Where(r => routines.Contains(r) && r.resumeAt <= Time.time + 0.001f)) routine.Step();
            foreach (Routine invoke in invokes.Where(r => r.resumeAt <= Time.time + 0.001f).ToList())
            {
                invokes.Remove(invoke);
                invoke.owner.SendMessage(invoke.method);
            }
            foreach (GameObject gone in objects.Where(o => toDestroy.Any(d => o.transform.IsUnder(d.transform))).ToList())
            {
                gone.destroyed = true;
                objects.Remove(gone);
            }
            toDestroy.Clear();
            routines.RemoveAll(r => r.owner.gameObject.destroyed);
            if (sceneToLoad >= 0)
            {
                objects.ForEach(o => o.destroyed = true);
                objects.Clear();
                routines.Clear();
                invokes.Clear();
                scenes[sceneToLoad]();
                sceneToLoad = -1;
                AwakeNew();
            }
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Nothing here is called; the namespace exists because Sound.cs imports it.</summary>
    internal static class AudioNamespace { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => listeners.ForEach(call => call());
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour { public bool interactable = true; }
    public class Text : Behaviour { public string text; }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame every object is destroyed and the registered scene built
        /// again; statics are kept.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.sceneToLoad = sceneBuildIndex;
    }
}
