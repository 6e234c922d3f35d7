// Stand-in for the Unity engine: the runner the host calls (frame loop, scenes, lifecycle, placeholders, Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace UnityEngine
{
    /// <summary>
    /// Runs the imitation engine in place of Unity's player loop. A host registers scene builders
    /// and loads them, then calls Step, RunFor or RunUntil to advance frames. Each frame reads
    /// queued key and mouse input, runs Start, Update, coroutines, Invoke calls, frame hooks and
    /// LateUpdate, then carries out queued destroys and any requested scene load. All state lives
    /// in static collections, so Reset is needed between runs. Unlike Unity, it also fills
    /// unassigned references with placeholder objects, so lookups on them don't come back null.
    /// </summary>
    public static class EngineHost
    {
        sealed class Invocation
        {
            public MonoBehaviour owner;
            public string name;
            public float at, rate;
            public bool off;
        }

        const int MaxDepth = 3, MouseCode = (int)KeyCode.Mouse0;
        const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        static readonly Dictionary<int, string> s_buildIndex = new Dictionary<int, string>();
        static readonly List<Component> s_pending = new List<Component>();
        static readonly List<Object> s_destroyQueue = new List<Object>();
        static readonly List<Coroutine> s_routines = new List<Coroutine>();
        static readonly List<Invocation> s_invokes = new List<Invocation>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<(Type, bool), FieldInfo[]> s_fields = new Dictionary<(Type, bool), FieldInfo[]>();
        static readonly HashSet<int> s_held = new HashSet<int>(), s_pulse = new HashSet<int>();
        internal static HashSet<int> s_now = new HashSet<int>(), s_down = new HashSet<int>(), s_up = new HashSet<int>();
        internal static float s_scroll;
        static float s_scrollNext;
        static bool s_building;
        static string s_pendingLoad;

        public static float Speed { get; set; } = 1f;
        public static event Action FrameHook;
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static Action<string> LogSink = Console.WriteLine;
        public static bool QuitRequested { get; internal set; }
        public static string ActiveSceneName { get; private set; } = "";
        public static Vector3 MousePosition { get; set; }
        public static IEnumerable<GameObject> Objects { get { return s_objects.Where(g => !Anchor(g).m_prefab).ToList(); } }

        // ---- scenes
        public static void RegisterScene(string name, Action builder) { s_scenes[name] = builder; }
        public static void SetBuildIndex(int index, string name) { s_buildIndex[index] = name; }
        public static void LoadScene(int index) { LoadScene(SceneName(index)); }
        internal static string SceneName(int index) { return s_buildIndex.TryGetValue(index, out var n) ? n : "#" + index; }
        internal static void RequestLoad(string name) { s_pendingLoad = name; }

        /// <summary>
        /// This loads the scene at once, whereas Unity's SceneManager.LoadScene completes only in
        /// the next frame.
        /// </summary>
        public static void LoadScene(string name)
        {
            if (!s_scenes.TryGetValue(name, out var builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered");
                return;
            }
            DestroyAll(g => { var a = Anchor(g); return !a.m_keep && !a.m_prefab; });
            ActiveSceneName = name;
            s_building = true;
            try { builder(); }
            catch (Exception e) { Report(e); }
            finally { s_building = false; }
            var added = s_pending.ToArray();
            s_pending.Clear();
            foreach (var c in added) if (!c.m_destroyed) Fill(c);
            foreach (var c in added) if (c is MonoBehaviour b) UpdateLife(b);
        }

        public static GameObject NewPrefab(string name) { return new GameObject(name) { m_prefab = true }; }

        // ---- frame loop
        public static void Step(float deltaTime = 1f / 30f)
        {
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            var now = new HashSet<int>(s_held);
            now.UnionWith(s_pulse);
            s_down = new HashSet<int>(now.Except(s_now).Concat(s_pulse));
            s_up = new HashSet<int>(s_now.Except(now));
            s_now = now;
            s_pulse.Clear();
            s_scroll = s_scrollNext;
            s_scrollNext = 0f;

            var live = s_objects.SelectMany(g => g.m_components).OfType<MonoBehaviour>().Where(b => b.m_live).ToArray();
            var routines = s_routines.ToArray(); // one started in this frame's Start or Update goes on from the next frame
            foreach (var b in live) if (b.m_live && !b.m_started) { b.m_started = true; Call(b, "Start"); }
            // Step never calls FixedUpdate, which Unity runs on its fixed timestep, so fixed-rate
            // game code does not run under this stub.
            foreach (var b in live) if (b.m_live && b.m_started) Call(b, "Update");
            foreach (var c in routines) if (!c.m_done && Ready(c)) Advance(c);
            RunInvokes();
            if (FrameHook != null) foreach (Action h in FrameHook.GetInvocationList()) Guard(h);
            foreach (var b in live) if (b.m_live) Call(b, "LateUpdate");
            while (s_destroyQueue.Count > 0)
            {
                var list = s_destroyQueue.ToArray();
                s_destroyQueue.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            if (s_pendingLoad != null)
            {
                var n = s_pendingLoad;
                s_pendingLoad = null;
                LoadScene(n);
            }
        }

        public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
        {
            var clock = Stopwatch.StartNew();
            for (double game = 1.0 / 30; clock.Elapsed.TotalSeconds < timeoutSeconds; game += 1.0 / 30)
            {
                Step();
                if (condition()) return true;
                Pace(clock, game);
            }
            return false;
        }

        public static void RunFor(float gameSeconds)
        {
            var clock = Stopwatch.StartNew();
            for (double game = 1.0 / 30; game <= gameSeconds + 1e-4; game += 1.0 / 30)
            {
                Step();
                Pace(clock, game);
            }
        }

        static void Pace(Stopwatch clock, double game)
        {
            var wait = game / Speed - clock.Elapsed.TotalSeconds;
            if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
        }

        public static void Reset()
        {
            DestroyAll(g => true);
            s_pending.Clear();
            s_destroyQueue.Clear();
            s_routines.Clear();
            s_invokes.Clear();
            s_held.Clear();
            s_pulse.Clear();
            s_now.Clear();
            s_down.Clear();
            s_up.Clear();
            s_scroll = s_scrollNext = 0f;
            s_building = false;
            s_pendingLoad = null;
            PlayerPrefs.DeleteAll();
            Time.time = Time.deltaTime = 0f;
            Time.timeScale = 1f;
            ActiveSceneName = "";
            MousePosition = Vector3.zero;
            QuitRequested = false;
            Exceptions.Clear();
        }

        // ---- input and clicks
        public static void PressKey(KeyCode key) { s_pulse.Add((int)key); }
        public static void HoldKey(KeyCode key, bool held) { if (held) s_held.Add((int)key); else s_held.Remove((int)key); }
        public static void HoldMouse(int button, bool held) { HoldKey((KeyCode)(MouseCode + button), held); }
        public static void Scroll(float amount) { s_scrollNext += amount; }
        internal static bool Mouse(HashSet<int> set, int button) { return set.Contains(MouseCode + button); }

        public static void Click(GameObject go)
        {
            var button = go.m_components.OfType<UI.Button>().FirstOrDefault();
            if (button != null)
            {
                if (button.interactable) Guard(button.onClick.Invoke);
                return;
            }
            var toggle = go.m_components.OfType<UI.Toggle>().FirstOrDefault();
            if (toggle != null)
            {
                // A toggle that is on and belongs to any group ignores the click here. Unity lets
                // it switch off when the group's allowSwitchOff is set.
                if (toggle.interactable && !(toggle.isOn && toggle.group != null)) Guard(() => toggle.isOn = !toggle.isOn);
                return;
            }
            foreach (var m in new[] { "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton" })
                foreach (var b in go.m_components.OfType<MonoBehaviour>().ToArray()) if (b.enabled) Call(b, m);
        }

        // ---- messages, lifecycle
        internal static MethodInfo Method(Type t, string name)
        {
            if (s_methods.TryGetValue((t, name), out var m)) return m;
            for (var k = t; k != null && m == null; k = k.BaseType) m = k.GetMethod(name, AllInstance, null, Type.EmptyTypes, null);
            return s_methods[(t, name)] = m;
        }

        static void Call(MonoBehaviour b, string name)
        {
            var m = Method(b.GetType(), name);
            if (m != null) Guard(() => { if (m.Invoke(b, null) is IEnumerator e) StartRoutine(b, e); });
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Report(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
        }

        static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogError(e);
        }

        internal static GameObject Anchor(GameObject g)
        {
            while (true)
            {
                g = g.m_transform.root.m_gameObject;
                if (ReferenceEquals(g.m_owner, null)) return g;
                g = g.m_owner;
            }
        }

        internal static bool Findable(GameObject g) { return !g.m_blank && g.activeInHierarchy && !Anchor(g).m_prefab; }

        internal static T Singleton<T>(string name) where T : Component
        {
            if (s_singletons.TryGetValue(typeof(T), out var known) && known is T hit && hit && !hit.gameObject.m_blank && hit.gameObject.activeInHierarchy) return hit;
            return (T)(s_singletons[typeof(T)] = s_objects.Where(g => g.activeInHierarchy && !Anchor(g).m_prefab).OrderBy(g => g.m_blank)
                .SelectMany(g => g.m_components).OfType<T>().FirstOrDefault() ?? Blank(name, null).AddComponent<T>());
        }
        static readonly Dictionary<Type, Component> s_singletons = new Dictionary<Type, Component>();

        internal static void Added(Component c)
        {
            if (s_building) { s_pending.Add(c); return; }
            Fill(c);
            if (c is MonoBehaviour b) UpdateLife(b);
        }

        internal static void Refresh(GameObject g)
        {
            if (s_building) return;
            foreach (var c in g.m_components.ToArray()) if (c is MonoBehaviour b) UpdateLife(b);
            foreach (var t in g.m_transform.m_children.ToArray()) Refresh(t.m_gameObject);
        }

        internal static void UpdateLife(MonoBehaviour b)
        {
            var g = b.m_gameObject;
            if (s_building) return;
            bool eligible = !b.m_destroyed && !g.m_blank && !Anchor(g).m_prefab;
            if (!g.activeInHierarchy) StopRoutines(b);
            if (eligible && g.activeInHierarchy && !b.m_awoken)
            {
                b.m_awoken = true;
                Call(b, "Awake");
            }
            bool live = eligible && g.activeInHierarchy && b.m_enabled && !b.m_destroyed;
            if (live == b.m_live) return;
            b.m_live = live;
            Call(b, live ? "OnEnable" : "OnDisable");
        }

        // ---- coroutines and invokes
        internal static Coroutine StartRoutine(MonoBehaviour b, IEnumerator routine)
        {
            if (!b.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine not started: " + b.name + " is inactive");
                return null;
            }
            var c = new Coroutine { m_owner = b };
            c.m_stack.Push(routine);
            b.m_routines.Add(c);
            s_routines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            try
            {
                while (c.m_stack.Count > 0 && !c.m_done)
                {
                    var top = c.m_stack.Peek();
                    if (!top.MoveNext()) { c.m_stack.Pop(); continue; }
                    if (top.Current is IEnumerator nested) { c.m_stack.Push(nested); continue; }
                    c.m_wait = top.Current;
                    if (c.m_wait is WaitForSeconds w) c.m_until = Time.time + w.m_seconds;
                    return;
                }
            }
            catch (Exception e) { Report(e); }
            Finish(c);
        }

        static bool Ready(Coroutine c)
        {
            switch (c.m_wait)
            {
                case WaitForSeconds _: return Time.time >= c.m_until;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case AsyncOperation op: return op.isDone;
                case Coroutine r: return r.m_done;
                // Any other yielded value, such as null or an end-of-frame or fixed-update
                // instruction, resumes in the next Step's coroutine pass after Update. Unity
                // resumes the latter two at frame end and after physics.
                default: return true;
            }
        }

        static void Finish(Coroutine c)
        {
            c.m_done = true;
            c.m_owner.m_routines.Remove(c);
            s_routines.Remove(c);
        }

        internal static void StopRoutines(MonoBehaviour b) { foreach (var c in b.m_routines.ToArray()) Finish(c); }

        internal static void AddInvoke(MonoBehaviour b, string name, float delay, float rate)
        {
            s_invokes.Add(new Invocation { owner = b, name = name, at = Time.time + delay, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour b, string name)
        {
            foreach (var i in s_invokes) if (i.owner == b && (name == null || i.name == name)) i.off = true;
            s_invokes.RemoveAll(i => i.off);
        }

        static void RunInvokes()
        {
            foreach (var i in s_invokes.ToArray())
            {
                if (i.off || i.at > Time.time) continue;
                var m = Method(i.owner.GetType(), i.name);
                // A missing method is dropped silently here, whereas Unity logs an error that the
                // method couldn't be called.
                if (i.owner.m_destroyed || m == null) { i.off = true; continue; }
                Guard(() => m.Invoke(i.owner, null));
                if (i.rate > 0f) i.at += i.rate; else i.off = true;
            }
            s_invokes.RemoveAll(i => i.off);
        }

        // ---- destruction
        internal static void QueueDestroy(Object o) { if (!ReferenceEquals(o, null) && !s_destroyQueue.Contains(o)) s_destroyQueue.Add(o); }

        static void Collect(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (var t in g.m_transform.m_children) Collect(t.m_gameObject, into);
            foreach (var o in g.m_owned) Collect(o, into);
        }

        static void DestroyNow(Object o)
        {
            if (o.m_destroyed) return;
            if (o is GameObject g)
            {
                var all = new List<GameObject>();
                Collect(g, all);
                g.m_transform.m_parent?.m_children.Remove(g.m_transform);
                g.m_owner?.m_owned.Remove(g);
                DestroyList(all);
            }
            else if (o is Component c)
            {
                // Destroying a Transform is ignored without a message here, while Unity logs an
                // error that this is not permitted.
                if (c is Transform) return;
                Kill(new[] { c });
                c.m_gameObject.m_components.Remove(c);
            }
            else o.m_destroyed = true;
        }

        static void DestroyAll(Func<GameObject, bool> which) { DestroyList(s_objects.Where(which).ToList()); }

        static void DestroyList(List<GameObject> all)
        {
            Kill(all.SelectMany(g => g.m_components).ToArray());
            var set = new HashSet<GameObject>(all);
            foreach (var g in all) g.m_destroyed = true;
            s_objects.RemoveAll(set.Contains);
        }

        static void Kill(Component[] comps)
        {
            foreach (var b in comps.OfType<MonoBehaviour>()) if (b.m_live) { b.m_live = false; Call(b, "OnDisable"); }
            foreach (var b in comps.OfType<MonoBehaviour>()) if (b.m_awoken) Call(b, "OnDestroy");
            foreach (var c in comps)
            {
                c.m_destroyed = true;
                if (c is MonoBehaviour b) StopRoutines(b);
            }
        }

        // ---- placeholders
        internal static GameObject Blank(string name, GameObject owner)
        {
            var g = new GameObject(name) { m_blank = true, m_owner = owner, m_depth = owner == null ? 1 : owner.m_depth + 1 };
            owner?.m_owned.Add(g);
            return g;
        }

        internal static Transform BlankChild(Transform parent, string name)
        {
            var g = Blank(name, null);
            g.m_depth = parent.m_gameObject.m_depth;
            g.m_transform.SetParent(parent, false);
            return g.m_transform;
        }

        static void Fill(Component c) { if (!c.m_cloned && c.m_gameObject.m_depth < MaxDepth) FillFields(c, c.m_gameObject, 0); }

        static void FillFields(object target, GameObject owner, int level)
        {
            foreach (var f in Fields(target.GetType(), false))
            {
                if (f.GetValue(target) != null) continue;
                var t = f.FieldType;
                object v = null;
                // In Unity an unassigned object reference stays null. Here a null field of an
                // engine Object type gets a placeholder instead: a blank GameObject, its
                // Transform, a new component on it, or a named asset instance. Fields of abstract
                // types stay null, and MaxDepth in Fill limits how deep placeholders of
                // placeholders nest.
                if (typeof(Object).IsAssignableFrom(t)) v = Placeholder(t, f.Name, owner);
                else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (IsList(t)) v = Activator.CreateInstance(t);
                else if (level < 5 && IsSerializableClass(t) && t.GetConstructor(AllInstance, null, Type.EmptyTypes, null) != null)
                {
                    v = Activator.CreateInstance(t, true);
                    FillFields(v, owner, level + 1);
                }
                if (v != null) f.SetValue(target, v);
            }
        }

        static object Placeholder(Type t, string name, GameObject owner)
        {
            if (t.IsAbstract) return null;
            if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t))
            {
                var asset = (Object)Activator.CreateInstance(t, true);
                asset.name = name;
                return asset;
            }
            var g = Blank(name, owner);
            if (t == typeof(GameObject)) return g;
            return typeof(Transform).IsAssignableFrom(t) ? g.m_transform : g.AddComponent(t);
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static bool IsSerializableClass(Type t)
        {
            var ns = t.Namespace ?? "";
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t)
                && !typeof(Delegate).IsAssignableFrom(t) && !ns.StartsWith("System") && !ns.StartsWith("Newtonsoft");
        }

        internal static bool CanSerialise(Type t)
        {
            if (t.IsArray) return CanSerialise(t.GetElementType());
            if (IsList(t)) return CanSerialise(t.GetGenericArguments()[0]);
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsSerializableClass(t);
        }

        internal static bool Serialised(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && CanSerialise(f.FieldType);
        }

        // Serialised fields: Unity's rule for the game's types; for the engine's own types (copy only) every field not [NonSerialized].
        internal static FieldInfo[] Fields(Type type, bool copy)
        {
            if (s_fields.TryGetValue((type, copy), out var found)) return found;
            var list = new List<FieldInfo>();
            for (var k = type; k != null; k = k.BaseType)
            {
                bool engine = k.Assembly == typeof(Object).Assembly;
                foreach (var f in k.GetFields(AllInstance))
                    if (engine ? copy && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) : Serialised(f)) list.Add(f);
            }
            return s_fields[(type, copy)] = list.ToArray();
        }

        // ---- Instantiate
        internal static Object Clone(Object original, Transform parent)
        {
            // Assets are shallow-copied and keep their name unchanged, whereas Unity appends
            // "(Clone)" to every instantiated object.
            if (!(original is GameObject) && !(original is Component)) return original.CloneAsset();
            var srcRoot = original as GameObject ?? ((Component)original).m_gameObject;
            var src = new List<GameObject>();
            Collect(srcRoot, src);
            var map = new Dictionary<Object, Object>();
            foreach (var s in src)
            {
                var d = new GameObject(s.name) { tag = s.tag, m_activeSelf = s.m_activeSelf, m_blank = s.m_blank, m_depth = s.m_depth };
                map[s] = d;
                foreach (var c in s.m_components) map[c] = c is Transform ? d.m_transform : d.AddRaw(c.GetType());
            }
            var root = (GameObject)map[srcRoot];
            root.name += "(Clone)";
            foreach (var s in src)
            {
                var d = (GameObject)map[s];
                foreach (var child in s.m_transform.m_children)
                {
                    var dc = (Transform)map[child];
                    dc.m_parent = d.m_transform;
                    d.m_transform.m_children.Add(dc);
                }
                foreach (var o in s.m_owned)
                {
                    var od = (GameObject)map[o];
                    od.m_owner = d;
                    d.m_owned.Add(od);
                }
                foreach (var c in s.m_components) CopyFields(c, map[c], map, 0);
            }
            var comps = src.SelectMany(s => s.m_components).Select(c => (Component)map[c]).ToArray();
            foreach (var c in comps) c.m_cloned = true;
            if (s_building) s_pending.AddRange(comps);
            if (!ReferenceEquals(parent, null)) root.m_transform.SetParent(parent, false);
            foreach (var c in comps) if (c is MonoBehaviour b) UpdateLife(b);
            return map[original];
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int level)
        {
            foreach (var f in Fields(from.GetType(), true)) f.SetValue(to, CopyValue(f.GetValue(from), map, level));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int level)
        {
            switch (v)
            {
                case null: return null;
                case string _: return v;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Delegate d:
                    return Delegate.Combine(d.GetInvocationList().Select(x => x.Target is Object t && map.TryGetValue(t, out var mt)
                        ? Delegate.CreateDelegate(x.GetType(), mt, x.Method) : x).ToArray());
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map, level), i);
                    return array;
                case IList l when IsList(v.GetType()):
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) list.Add(CopyValue(x, map, level));
                    return list;
            }
            if (!IsSerializableClass(v.GetType()) || level >= 10) return v;
            var copy = Activator.CreateInstance(v.GetType(), true);
            CopyFields(v, copy, map, level + 1);
            return copy;
        }
    }
}
