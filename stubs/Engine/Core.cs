// Stand-in of the Unity engine (UnityEngine): the object model, the player loop, time, input,
// PlayerPrefs and logging, with only the members that the game's scripts and the host use.
// Unity itself is not rebuilt; this runs the scripts the way its player loop would.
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
        internal bool destroyed;

        // Unity's rule: a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name;
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            Engine.Destroy(obj, t);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Engine.Instantiate(original, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Engine.Instantiate(original, position, rotation);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.SceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }

    public class ScriptableObject : Object
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab;
        private bool active = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; }

        public GameObject gameObject => this;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        // True for objects of the loaded scene; prefabs are kept outside it.
        internal bool InScene
        {
            get
            {
                var root = transform;
                while (!(root.parent is null))
                    root = root.parent;
                return !destroyed && !root.gameObject.prefab;
            }
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            Attach(c);
            if (!Engine.loading && InScene && activeInHierarchy)
                Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            if (value == active)
                return;
            var before = Engine.Tree(this).Where(g => g.activeInHierarchy).ToList();
            active = value;
            if (!value)
            {
                foreach (var c in before.SelectMany(g => g.components).ToList())
                    if (c.awoken)
                        Engine.Call(c, "OnDisable");
            }
            else if (!Engine.loading && InScene)
            {
                // Only Awake is sent on activation: this stub never calls OnEnable, unlike Unity,
                // which sends it each time a component becomes active and enabled, right after
                // Awake the first time.
                Engine.WakeActive(Engine.Tree(this));
            }
        }

        // Calls the method on every component of this object that has it.
        public void SendMessage(string methodName, object value = null)
        {
            // A message that no component handles is dropped silently here, unlike Unity, whose
            // default RequireReceiver option logs an error for it.
            foreach (var c in components.ToList())
                Engine.Call(c, methodName, value);
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get; private set; }

        public Vector3 position
        {
            get => parent is null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent is null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent is null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 right => rotation * Vector3.right;

        public Vector3 up => rotation * Vector3.up;

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var p = position;
            var r = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // Finds a descendant by a path of names, such as "a/b/c".
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t is null)
                    return null;
            }
            return t;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parent is null ? local : parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(localRotation) * ((parent is null ? p : parent.InverseTransformPoint(p)) - localPosition);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }

        public Vector3 TransformDirection(Vector3 d)
        {
            return rotation * d;
        }

        public Vector3 InverseTransformDirection(Vector3 d)
        {
            return Quaternion.Inverse(rotation) * d;
        }

        public void LookAt(Vector3 target)
        {
            rotation = Quaternion.LookRotation(target - position, Vector3.up);
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public string tag
        {
            get => gameObject.tag;
            set => gameObject.tag = value;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: setting it sends neither OnEnable nor OnDisable, unlike Unity, where
        /// changing enabled on an active object calls them.
        /// </summary>
        public bool enabled = true;

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
        internal int frame;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public enum KeyCode
    {
        K,
        M,
        N,
        F10,
        F11,
        F12
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.keysDown.Contains(key);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    // Kept in a file (Engine.PrefsPath) so that the values last between launches.
    public static class PlayerPrefs
    {
        private static Dictionary<string, int> values;
        private static string loadedFrom;

        private static Dictionary<string, int> Values
        {
            get
            {
                if (values == null || loadedFrom != Engine.PrefsPath)
                {
                    loadedFrom = Engine.PrefsPath;
                    values = File.Exists(loadedFrom)
                        ? File.ReadAllLines(loadedFrom).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                        : new Dictionary<string, int>();
                }
                return values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            // Written to the file on every set in this stub, unlike Unity, which writes
            // PlayerPrefs to disk only on PlayerPrefs.Save or when the application quits.
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        private static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(loadedFrom)));
            File.WriteAllLines(loadedFrom, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    // The player loop: Unity's scene loading, frames, coroutines and destruction.
    public static class Engine
    {
        public const float FrameTime = 1f / 30f;

        // The PlayerPrefs file: the PLAYERPREFS_FILE setting, or one in the user's data folder.
        public static string PrefsPath = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GazeShooter", "playerprefs.txt");

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static bool loading;
        private static HashSet<KeyCode> keysNext = new HashSet<KeyCode>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float due)> pendingDestroy = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // Builds a scene the way Unity loads one: every object is made and set up, then woken.
        public static void Load(Action build)
        {
            loading = true;
            try
            {
                build();
            }
            finally
            {
                loading = false;
            }
            WakeActive(SceneObjects());
        }

        // A GameObject kept outside the scene, to be copied with Instantiate.
        public static GameObject Prefab(string name)
        {
            return new GameObject(name) { prefab = true };
        }

        public static void Press(KeyCode key)
        {
            keysNext.Add(key);
        }

        // Runs one frame of fixed length.
        public static void Step()
        {
            keysDown = keysNext;
            keysNext = new HashSet<KeyCode>();
            Time.unscaledDeltaTime = FrameTime;
            Time.unscaledTime += FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;

            var live = Behaviours();
            foreach (var b in live)
                if (!b.started && Live(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            foreach (var b in live)
                if (b.started && Live(b))
                    Call(b, "Update");

            foreach (var r in coroutines.ToList())
            {
                if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy)
                    coroutines.Remove(r);
                else if (r.frame < frameCount && Time.time >= r.resumeAt && !Advance(r))
                    coroutines.Remove(r);
            }

            foreach (var d in pendingDestroy.Where(d => d.due <= Time.time).ToList())
            {
                pendingDestroy.Remove(d);
                DestroyNow(d.obj);
            }
            frameCount++;
        }

        // Runs frames for the given seconds of unscaled time.
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - FrameTime / 2; t += FrameTime)
                Step();
        }

        public static void Quit()
        {
            foreach (var c in SceneObjects().SelectMany(g => g.components).ToList())
                Call(c, "OnApplicationQuit");
        }

        // Clears the scene and the engine's state, for a new scene.
        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            keysDown.Clear();
            keysNext.Clear();
            Time.time = Time.unscaledTime = Time.deltaTime = 0;
            Time.timeScale = 1;
            frameCount = 0;
            Random.InitState(0);
            Facebook.Unity.FB.Reset();
            Assets.FibrumAPI.Scripts.FibrumAPI.Reset();
        }

        internal static int frameCount;

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(g => g.InScene).ToList();
        }

        internal static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (var child in root.transform.children.ToList())
                foreach (var g in Tree(child.gameObject))
                    yield return g;
        }

        private static List<Behaviour> Behaviours()
        {
            return SceneObjects().SelectMany(g => g.components).OfType<Behaviour>().ToList();
        }

        private static bool Live(Behaviour b)
        {
            return !b.destroyed && b.awoken && b.isActiveAndEnabled && b.gameObject.InScene;
        }

        // Wakes the components not yet woken of the objects that are active.
        internal static void WakeActive(IEnumerable<GameObject> objects)
        {
            foreach (var c in objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToList())
                if (!c.awoken)
                    Wake(c);
        }

        internal static void Wake(Component c)
        {
            c.awoken = true;
            Call(c, "Awake");
        }

        // Finds a method by name on the whole type chain, private ones of base classes included.
        internal static void Call(Component c, string name, object arg = null)
        {
            var type = c.GetType();
            if (!methods.TryGetValue((type, name), out var m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                methods[(type, name)] = m;
            }
            if (m == null)
                return;
            try
            {
                m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                // The script's exception is rethrown and ends the whole frame, unlike Unity, which
                // logs it and goes on to the next script and callback.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Coroutine { owner = owner, routine = routine };
            if (Advance(r))
                coroutines.Add(r);
            return r;
        }

        // Runs a coroutine to its next yield: null or a number waits a frame, WaitForSeconds scaled time.
        private static bool Advance(Coroutine r)
        {
            if (!r.routine.MoveNext())
                return false;
            r.frame = frameCount;
            // Any other yielded value, a Coroutine included, resumes on the next frame, unlike
            // Unity, which waits until a yielded coroutine has finished.
            r.resumeAt = r.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
            return true;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (!(obj is null))
                pendingDestroy.Add((obj, Time.time + t));
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            var comps = obj is GameObject go
                ? Tree(go).Reverse().SelectMany(g => g.components).ToList()
                : new List<Component> { (Component)obj };
            foreach (var c in comps.Where(c => c.awoken))
            {
                if (c.gameObject.activeInHierarchy)
                    Call(c, "OnDisable");
                Call(c, "OnDestroy");
            }
            foreach (var c in comps)
                c.destroyed = true;
            if (obj is GameObject g2)
            {
                foreach (var g in Tree(g2).ToList())
                {
                    g.destroyed = true;
                    objects.Remove(g);
                }
                g2.transform.SetParent(null);
            }
            else
            {
                ((Component)obj).gameObject.components.Remove((Component)obj);
            }
        }

        // Copies an object like Unity: new components, public and serialized fields copied, lists
        // and arrays copied anew, references into the copied hierarchy pointed at the copy.
        internal static T Instantiate<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            // Only a GameObject or a Component can be copied in this stub, unlike Unity, where
            // Instantiate also copies assets such as materials and ScriptableObjects.
            var source = original is Component oc ? oc.gameObject : original as GameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(source, null, map);
            copy.name = source.name + "(Clone)";
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation.Value;
            }
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                for (var t = pair.Key.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                            f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
            if (!loading)
                WakeActive(Tree(copy));
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.SetActive(source.activeSelf);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children.ToList())
                CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o when map.TryGetValue(o, out var copy):
                    return copy;
                case Array a:
                    var array = (Array)a.Clone();
                    for (int i = 0; i < array.Length; i++)
                        array.SetValue(Remap(a.GetValue(i), map), i);
                    return array;
                case IList l:
                    var list = (IList)Activator.CreateInstance(l.GetType());
                    foreach (var item in l)
                        list.Add(Remap(item, map));
                    return list;
                // Dictionaries are copied too, unlike Unity, which does not serialize them, so
                // there a copy keeps only what its field initializer builds.
                case IDictionary d:
                    var dict = (IDictionary)Activator.CreateInstance(d.GetType());
                    foreach (DictionaryEntry e in d)
                        dict[e.Key] = Remap(e.Value, map);
                    return dict;
                default:
                    // Other objects, such as instances of a System.Serializable class, are shared
                    // between original and copy here, unlike Unity, which copies them by value.
                    return value;
            }
        }
    }
}
