// Stand-in for the Unity engine (UnityEngine): no engine runs here, so this keeps the scene in
// memory and does the engine's work for the members the game calls: the object hierarchy, Awake
// and Update, coroutines by game time, delayed destroys, resources and scene loads. PlayerLoop
// runs the frames; the console player and the tests drive it.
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
        public virtual string name { get; set; }
        internal bool destroyed;

        /// <summary>As in the engine, a destroyed object counts as null.</summary>
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Builds a fresh hierarchy from a prefab's layout, then wakes its active behaviours.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent = null)
        {
            var nodes = new Dictionary<string, GameObject>();
            var root = new GameObject(original.name);
            GameObject Node(string path)
            {
                if (path == ".") return root;
                if (nodes.TryGetValue(path, out var node)) return node;
                int slash = path.LastIndexOf('/');
                node = new GameObject(path.Substring(slash + 1));
                node.transform.SetParent((slash < 0 ? root : Node(path.Substring(0, slash))).transform, false);
                return nodes[path] = node;
            }
            // A line: [-]path Component... [= text or sprite]; "-" marks a node that starts inactive.
            foreach (var line in original.layout)
            {
                var parts = line.Split(" = ", 2);
                var words = parts[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                var go = Node(words[0].TrimStart('-'));
                // "path trigger: +node -node": the clip that the path's animator plays for the trigger.
                if (words.Length > 1 && words[1].EndsWith(':'))
                {
                    go.GetComponent<Animator>().clips[words[1].TrimEnd(':')] = words.Skip(2).ToArray();
                    continue;
                }
                go.active = !words[0].StartsWith("-");
                foreach (var word in words.Skip(1))
                    go.Add(PlayerLoop.FindType(word));
                if (parts.Length > 1 && go.GetComponent<UI.Text>() is UI.Text text) text.text = parts[1];
                else if (parts.Length > 1) go.GetComponent<UI.Image>().sprite = Resources.Load<Sprite>(parts[1]);
            }
            root.transform.SetParent(parent, false);
            PlayerLoop.Wake(root);
            return root;
        }

        public static void Destroy(Object obj, float t = 0) => PlayerLoop.destroys.Add((obj, Time.time + t));

        public static void DestroyImmediate(Object obj) => PlayerLoop.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;
    }

    public class GameObject : Object
    {
        internal bool active = true, kept;
        internal string[] layout;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Add(typeof(RectTransform));
            PlayerLoop.roots.Add(this);
        }

        /// <summary>A prefab: a layout that Instantiate builds; it is not in the scene.</summary>
        internal GameObject(string name, string[] layout) : this(name)
        {
            this.layout = layout;
            PlayerLoop.roots.Remove(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            if (value) PlayerLoop.Wake(this);
            else PlayerLoop.coroutines.RemoveAll(c => !c.owner.gameObject.activeInHierarchy);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Components of this object and of its active descendants.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            void Collect(Transform t)
            {
                found.AddRange(t.gameObject.components.OfType<T>());
                foreach (var child in t.children.Where(c => c.gameObject.active)) Collect(child);
            }
            Collect(transform);
            return found.ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Add(typeof(T));
            PlayerLoop.Wake(this);
            return component;
        }

        internal Component Add(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour) PlayerLoop.behaviours.Add(behaviour);
            return component;
        }

        public static GameObject Find(string name) => PlayerLoop.roots.Find(root => root.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name => gameObject.name;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            PlayerLoop.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(IEnumerator routine) => PlayerLoop.coroutines.RemoveAll(c => c.routine == routine);

        public void StopAllCoroutines() => PlayerLoop.coroutines.RemoveAll(c => c.owner == this);

        /// <summary>Calls the engine message (Awake, Update) that the behaviour's class declares.</summary>
        internal void Send(string message)
        {
            if (!messages.TryGetValue((GetType(), message), out var method))
            {
                for (var type = GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                messages[(GetType(), message)] = method;
            }
            method?.Invoke(this, null);
        }

        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = Vector3.one;

        public Transform parent => parentTransform;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>Follows a path of child names; hidden children are found too.</summary>
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
                if ((t = t.children.Find(c => c.name == part)) == null) return null;
            return t;
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            else PlayerLoop.roots.Remove(gameObject);
            parentTransform = parent;
            if (parent != null) parent.children.Add(this);
            else PlayerLoop.roots.Add(gameObject);
        }

        public void SetAsLastSibling()
        {
            parentTransform.children.Remove(this);
            parentTransform.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Random
    {
        private static System.Random random = new System.Random();
        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        private float resumeTime;
        private int resumeFrame;

        internal bool Ready => Time.time >= resumeTime - 1e-4f && PlayerLoop.frameCount >= resumeFrame;

        /// <summary>Runs the routine to its next yield; a WaitForSeconds waits in game time, anything else a frame.</summary>
        internal void Step()
        {
            if (!routine.MoveNext())
            {
                PlayerLoop.coroutines.Remove(this);
                return;
            }
            resumeTime = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
            resumeFrame = PlayerLoop.frameCount + 1;
        }
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        internal readonly Dictionary<string, string[]> clips = new Dictionary<string, string[]>();

        /// <summary>Plays the trigger's clip, if the layout gives one: it shows the "+" nodes and hides the "-" ones.</summary>
        public void SetTrigger(string name)
        {
            foreach (var node in clips.GetValueOrDefault(name, new string[0]))
                transform.Find(node.Substring(1)).gameObject.SetActive(node[0] == '+');
        }

        /// <summary>Only the layout's trigger clips play here; no clip reads a parameter.</summary>
        public void SetInteger(string name, int value) { }
    }

    /// <summary>Blank placeholder for art: named by its resource path. Nothing is drawn, so no shader reads its values.</summary>
    public class Material : Object
    {
        public void SetFloat(string name, float value) { }
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    /// <summary>No sound device here: the source keeps the last clip it was asked to play.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public void PlayOneShot(AudioClip clip) => this.clip = clip;
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>The Resources folder beside the program: layouts and data are .txt files; art is a blank placeholder.</summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            if (loaded.TryGetValue(typeof(T).Name + ":" + path, out var asset)) return (T)asset;
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            if (typeof(T) == typeof(GameObject))
                asset = File.Exists(file) ? new GameObject(Path.GetFileName(path), File.ReadAllLines(file)) : null;
            else if (typeof(T) == typeof(TextAsset))
                asset = File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
            else
                asset = (Object)Activator.CreateInstance(typeof(T));
            if (asset != null && !(asset is GameObject)) asset.name = path;
            return (T)(loaded[typeof(T).Name + ":" + path] = asset);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("error: " + message);
    }

    public static class Application
    {
        /// <summary>Where saves go: outside the repository; tests point it at a folder of their own.</summary>
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "CardBattle");
    }

    /// <summary>The engine's frame loop: Update, coroutines, tweens, destroys and scene loads, one frame a call.</summary>
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        internal static string sceneToLoad;
        internal static int frameCount;
        private static double clock;
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public static void Frame(float deltaTime)
        {
            frameCount++;
            clock += deltaTime;
            Time.deltaTime = deltaTime;
            Time.time = (float)clock;
            foreach (var behaviour in behaviours.ToArray())
                if (behaviour && behaviour.awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                    behaviour.Send("Update");
            foreach (var coroutine in coroutines.ToArray())
                if (coroutines.Contains(coroutine) && coroutine.Ready) coroutine.Step();
            DG.Tweening.Tween.UpdateAll(deltaTime);
            foreach (var due in destroys.Where(d => d.time <= Time.time + 1e-4f).ToArray())
            {
                destroys.Remove(due);
                DestroyNow(due.obj);
            }
            if (sceneToLoad != null)
            {
                // Loading a scene unloads the objects of the last one, all but the kept ones.
                foreach (var root in roots.Where(r => !r.kept).ToArray()) DestroyNow(root);
                Debug.Log("scene " + sceneToLoad + " loaded");
                sceneToLoad = null;
            }
        }

        /// <summary>Runs frames of 1/30 s for the given game time.</summary>
        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 30); i > 0; i--) Frame(1 / 30f);
        }

        /// <summary>Clears the scene and the clock, so that a test starts as a new process does.</summary>
        public static void Reset()
        {
            foreach (var root in roots.ToArray()) DestroyNow(root);
            coroutines.Clear();
            destroys.Clear();
            DG.Tweening.Tween.active.Clear();
            Time.time = 0;
            clock = 0;
            sceneToLoad = null;
        }

        /// <summary>Awake, once, for each behaviour of an object that is active in the hierarchy.</summary>
        internal static void Wake(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var behaviour in go.GetComponentsInChildren<MonoBehaviour>().Where(b => !b.awoken).ToArray())
            {
                behaviour.awoken = true;
                behaviour.Send("Awake");
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            var go = (GameObject)obj;
            foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            go.transform.SetParent(null);
            roots.Remove(go);
            go.destroyed = true;
            foreach (var component in go.components) component.destroyed = true;
            behaviours.RemoveAll(b => b.gameObject == go);
            coroutines.RemoveAll(c => c.owner.gameObject == go);
        }

        /// <summary>A component class named in a layout: the engine's, the UI's, the tweens' or the game's.</summary>
        internal static Type FindType(string name)
        {
            if (!types.TryGetValue(name, out var type))
                types[name] = type = typeof(PlayerLoop).Assembly.GetTypes().First(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
            return type;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>As in the engine, the scene loads at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => PlayerLoop.sceneToLoad = sceneName;
    }
}
