// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model: each GameObject owns a component list and a RectTransform.
    /// Adding components, toggling activity, enabling behaviours and reparenting all report back to
    /// EngineHost, which sends the lifecycle messages.
    /// </summary>
    public class Object
    {
        [NonSerialized] internal bool m_destroyed;
        [NonSerialized] string m_name = "";

        public virtual string name { get { return m_name; } set { m_name = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        internal Object CloneAsset() { var o = (Object)MemberwiseClone(); o.m_destroyed = false; return o; }

        public static T Instantiate<T>(T original) where T : Object { return (T)EngineHost.Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)EngineHost.Clone(original, parent); }
        public static void Destroy(Object obj) { EngineHost.QueueDestroy(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            var g = target is Component c ? c.m_gameObject : target as GameObject;
            if (!ReferenceEquals(g, null)) EngineHost.Anchor(g).m_keep = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal readonly List<GameObject> m_owned = new List<GameObject>();
        internal readonly RectTransform m_transform;
        internal bool m_activeSelf = true, m_blank, m_prefab, m_keep;
        internal int m_depth;
        internal GameObject m_owner;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            m_transform = (RectTransform)AddRaw(typeof(RectTransform));
            EngineHost.s_objects.Add(this);
        }

        public string tag { get; set; } = "Untagged";
        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy { get { return m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.m_gameObject.activeInHierarchy); } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            EngineHost.Refresh(this);
        }

        internal Component AddRaw(Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            c.m_gameObject = this;
            m_components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            var c = AddRaw(t);
            EngineHost.Added(c);
            return c;
        }

        Component AddIfBlank(Type t)
        {
            return m_blank && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract ? AddComponent(t) : null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type t)
        {
            // On a placeholder object a missing component is created and returned, where Unity's
            // GetComponent gives null. GetComponentInChildren, Transform.Find and GetChild
            // likewise create what is missing on placeholders.
            return m_components.FirstOrDefault(t.IsInstanceOfType) ?? AddIfBlank(t);
        }
        public T[] GetComponents<T>() { return m_components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return (T)(object)(InChildren(this, typeof(T), false).FirstOrDefault() ?? (m_blank ? GetComponent(typeof(T)) : null)); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return InChildren(this, typeof(T), includeInactive).Cast<T>().ToArray(); }
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; !ReferenceEquals(t, null); t = t.m_parent)
                if (t.m_gameObject.activeInHierarchy && t.m_gameObject.m_components.FirstOrDefault(typeof(T).IsInstanceOfType) is T found) return found;
            return default(T);
        }

        static IEnumerable<Component> InChildren(GameObject g, Type t, bool includeInactive)
        {
            if (!includeInactive && !g.activeInHierarchy) yield break;
            foreach (var c in g.m_components.Where(t.IsInstanceOfType).ToArray()) yield return c;
            foreach (var child in g.m_transform.m_children.ToArray())
                foreach (var c in InChildren(child.m_gameObject, t, includeInactive)) yield return c;
        }

        public static GameObject Find(string name)
        {
            var parts = name.Trim('/').Split('/');
            return EngineHost.s_objects.FirstOrDefault(g => Matches(g.m_transform, parts) && EngineHost.Findable(g));
        }
        static bool Matches(Transform t, string[] parts)
        {
            for (int i = parts.Length - 1; i >= 0; i--, t = t.m_parent)
                if (ReferenceEquals(t, null) || t.name != parts[i]) return false;
            return true;
        }
        /// <summary>
        /// An undefined tag yields an empty array here, whereas Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) { return EngineHost.s_objects.Where(g => g.tag == tag && EngineHost.Findable(g)).ToArray(); }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_gameObject;
        [NonSerialized] internal bool m_cloned;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.m_transform; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour b) EngineHost.UpdateLife(b);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_awoken, m_live, m_started;
        [NonSerialized] internal readonly List<Coroutine> m_routines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartRoutine(this, routine); }
        /// <summary>
        /// A method name that doesn't exist throws a NullReferenceException here, whereas Unity
        /// logs an error that the coroutine couldn't be started.
        /// </summary>
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine((IEnumerator)EngineHost.Method(GetType(), methodName).Invoke(this, null)); }
        public void Invoke(string methodName, float time) { EngineHost.AddInvoke(this, methodName, time, 0f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { EngineHost.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { EngineHost.CancelInvoke(this, methodName); }
        public static void print(object message) { Debug.Log(message); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;
        internal float m_until;
        internal bool m_done;
    }

    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_parent;
        [NonSerialized] internal readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 position
        {
            // Position is only the sum of local positions up the hierarchy, ignoring the parents'
            // rotation and scale, which Unity applies.
            get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
            set { localPosition = m_parent == null ? value : value - m_parent.position; }
        }
        public Transform parent { get { return m_parent; } set { SetParent(value); } }
        public Transform root { get { var t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount { get { return m_children.Count; } }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            var world = position;
            m_parent?.m_children.Remove(this);
            m_parent = p;
            p?.m_children.Add(this);
            if (worldPositionStays) position = world;
            EngineHost.Refresh(m_gameObject);
        }

        public void DetachChildren()
        {
            foreach (var c in m_children.ToList()) c.SetParent(null);
        }

        public Transform GetChild(int index)
        {
            while (m_gameObject.m_blank && m_children.Count <= index) EngineHost.BlankChild(this, "Child" + m_children.Count);
            return m_children[index];
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                var next = t.m_children.FirstOrDefault(c => c.name == part);
                if (next == null)
                {
                    if (!t.m_gameObject.m_blank) return null;
                    next = EngineHost.BlankChild(t, part);
                }
                t = next;
            }
            return t;
        }

        void SetSiblingIndex(int index)
        {
            if (m_parent == null) return;
            m_parent.m_children.Remove(this);
            m_parent.m_children.Insert(Math.Max(0, Math.Min(index, m_parent.m_children.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        /// <summary>
        /// relativeTo is ignored and the move always goes into localPosition, whereas Unity moves
        /// along world or local axes depending on it.
        /// </summary>
        public void Translate(Vector3 translation, Space relativeTo) { localPosition += translation; }
        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
        public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// The rect is centred on the origin and built from sizeDelta alone, whereas Unity's also
        /// depends on the pivot and on how far apart the anchors are.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); } }
    }
}
