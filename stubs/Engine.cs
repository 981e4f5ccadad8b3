/*
 * Stand-in for the Unity engine's object model and player loop: objects and components, scene
 * loading through builders that the host registers, Instantiate's deep copy, end-of-frame
 * Destroy, the message methods (Awake, Start, FixedUpdate, Update, ...) and coroutines.
 * Engine is the host-facing side: the example registers scenes, loads one and runs frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public static bool operator ==(Object a, Object b) =>
            a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other && this == other;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Only GameObjects can be copied here: a component original fails the cast, whereas Unity
        /// copies the component's whole object and returns the copy's component.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject copy = Engine.Clone((GameObject)(Object)original);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            if (!Engine.loading) Engine.AwakenTree(copy);
            return (T)(Object)copy;
        }

        public static void Destroy(Object obj, float t = 0) => Engine.destroys.Add((obj, Time.time + t));
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        /// <summary>
        /// A component fails the cast here, whereas Unity keeps the component's GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) => ((GameObject)obj).keep = true;

        public static T FindObjectOfType<T>() where T : Object =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        public Transform transform;
        public string tag = "Untagged";
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, keep, scene = true;

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            // Only RectTransform is taken from the type list; Unity also adds every other listed
            // component.
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Activating wakes new behaviours but sends no OnEnable or OnDisable, which Unity
            // does.
            active = value;
            if (value && scene && !Engine.loading) Engine.AwakenTree(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (scene && !Engine.loading && activeInHierarchy) Engine.Awaken(this);
            return c;
        }

        public bool CompareTag(string t) => tag == t;
        /// <summary>
        /// Compares whole names only; Unity also accepts a path with slashes.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string t) => Engine.objects.FirstOrDefault(o => o.tag == t && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string t) => gameObject.tag == t;
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: changing it sends no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine };
            Engine.Step(c);
            return c;
        }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float until;
        internal bool done;
    }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public static class Engine
    {
        /// <summary>What the stand-ins report to the host: scene loads, links, ads, shares, quit.</summary>
        public static readonly List<string> Events = new List<string>();
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static Action<Exception> OnError = e => ExceptionDispatchInfo.Capture(e).Throw();
        public static string scene;
        public static bool quit;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        internal static bool loading;
        internal static string pendingLevel;
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static IEnumerable<GameObject> Objects => objects;

        public static void Reset()
        {
            foreach (GameObject o in objects.ToArray()) DestroyNow(o);
            routines.Clear(); destroys.Clear(); Events.Clear();
            pendingLevel = null; quit = false; Time.frames = 0;
            PlayerPrefs.DeleteAll(); Input.Reset(); Resources.Clear(); PhotonNetwork.Reset(); Application.captures.Clear();
        }

        /// <summary>Marks a built object as an asset: it leaves the scene and never runs.</summary>
        public static GameObject Prefab(GameObject root)
        {
            foreach (GameObject o in Tree(root)) { o.scene = false; objects.Remove(o); }
            return root;
        }

        public static void Load(string name)
        {
            if (!Scenes.TryGetValue(name, out Action build)) { Events.Add("no scene " + name); return; }
            foreach (GameObject o in objects.Where(o => o.transform.parent == null && !o.keep).ToArray()) DestroyNow(o);
            scene = name;
            Events.Add("scene " + name);
            loading = true;
            try { build(); } finally { loading = false; }
            foreach (GameObject o in objects.ToArray()) if (o.activeInHierarchy) Awaken(o);
        }

        public static void Frame()
        {
            Time.frames++;
            PhotonNetwork.Tick();
            foreach (MonoBehaviour b in Live()) if (!b.started && Alive(b)) { b.started = true; Send(b, "Start"); }
            // FixedUpdate runs exactly once per frame here, whereas Unity runs it as many times as
            // fixed steps fit in the frame, possibly none.
            foreach (MonoBehaviour b in Live()) if (b.started && Alive(b)) Send(b, "FixedUpdate");
            Physics.Step();
            // No LateUpdate follows Update here, unlike Unity.
            foreach (MonoBehaviour b in Live()) if (b.started && Alive(b)) Send(b, "Update");
            Resume(false);
            Resume(true);
            Application.WriteCaptures();
            foreach (var d in destroys.Where(d => d.time <= Time.time + 0.001f).ToArray()) { destroys.Remove(d); DestroyNow(d.obj); }
            if (pendingLevel != null) { string level = pendingLevel; pendingLevel = null; Load(level); }
            Input.EndFrame();
        }

        /// <summary>Calls a message method on every active behaviour that has it.</summary>
        public static void Broadcast(string method, params object[] args)
        {
            foreach (MonoBehaviour b in Live()) if (Alive(b)) Send(b, method, args);
        }

        /// <summary>Calls a method by name, whatever its access; false when the component has none.</summary>
        public static bool Send(Component c, string method, params object[] args)
        {
            MethodInfo m = Method(c.GetType(), method);
            if (m == null) return false;
            try { m.Invoke(c, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { OnError(e.InnerException); }
            return true;
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == name && !m.IsGenericMethod);
            return methods[(type, name)] = found;
        }

        static List<MonoBehaviour> Live() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();

        static bool Alive(MonoBehaviour b) => !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;

        /// <summary>The object and all below it, parents first.</summary>
        public static IEnumerable<GameObject> Tree(GameObject root) =>
            new[] { root }.Concat(root.transform.children.ToArray().SelectMany(c => Tree(c.gameObject)));

        internal static void Awaken(GameObject o)
        {
            foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToArray())
                if (!b.awoken && !b.destroyed) { b.awoken = true; Send(b, "Awake"); }
        }

        internal static void AwakenTree(GameObject root)
        {
            foreach (GameObject o in Tree(root)) if (o.activeInHierarchy && o.scene) Awaken(o);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is Component c) { c.destroyed = true; c.gameObject.components.Remove(c); return; }
            var root = (GameObject)obj;
            if (root.destroyed) return;
            root.transform.parent?.children.Remove(root.transform);
            foreach (GameObject o in Tree(root))
            {
                o.destroyed = true;
                objects.Remove(o);
                foreach (Component part in o.components) part.destroyed = true;
            }
        }

        internal static void Step(Coroutine c)
        {
            routines.Remove(c);
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { OnError(e); more = false; }
            if (!more) { c.done = true; return; }
            c.wait = c.routine.Current;
            if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
            routines.Add(c);
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { routines.Remove(c); continue; }
                bool ready = c.wait is WaitForEndOfFrame ? endOfFrame
                    : !endOfFrame && (c.wait is WaitForSeconds ? Time.time >= c.until - 0.001f : !(c.wait is Coroutine inner) || inner.done);
                if (ready) Step(c);
            }
        }

        internal static GameObject Clone(GameObject source)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, map);
            foreach (Component c in map.Values.OfType<Component>().Where(c => !(c is Transform)).ToArray()) Fix(c, map);
            return root;
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var o = new GameObject(source.name) { tag = source.tag, active = source.active };
            var t = (Transform)Copy(source.transform);
            t.gameObject = o;
            t.parentTransform = null;
            t.children = new List<Transform>();
            o.transform = t;
            o.components[0] = t;
            map[source] = o;
            map[source.transform] = t;
            foreach (Component part in source.components.Skip(1))
            {
                var copy = (Component)Copy(part);
                copy.gameObject = o;
                if (copy is MonoBehaviour b) b.awoken = b.started = false;
                o.components.Add(copy);
                map[part] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                Transform copy = CloneTree(child.gameObject, map).transform;
                copy.parentTransform = t;
                t.children.Add(copy);
            }
            return o;
        }

        static object Copy(object o) =>
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);

        /// <summary>Points a copied component's fields into the copy: references into the copied hierarchy
        /// go to their copies, arrays and the stand-ins' plain data (curves, materials, events) are copied.</summary>
        static void Fix(object o, Dictionary<object, object> map)
        {
            for (Type t = o.GetType(); t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.FieldType.IsValueType) f.SetValue(o, Map(f.GetValue(o), map));
        }

        static object Map(object v, Dictionary<object, object> map)
        {
            if (v == null || v is Delegate || v is string) return v;
            if (map.TryGetValue(v, out object mapped)) return mapped;
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) copy.SetValue(Map(a.GetValue(i), map), i);
                return copy;
            }
            if (v is Object || v.GetType().Assembly != typeof(Engine).Assembly) return v;
            object data = Copy(v);
            Fix(data, map);
            return data;
        }
    }
}
