// Stand-in for UnityEngine.GameObject (Unity engine, not served by any registry): components, active state with Awake/OnEnable/OnDisable, tag, layer, Find by name or path.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_ActiveSelf = true;
        /// <summary>True for prefab templates (assets): they are not in the scene and get no messages.</summary>
        [NonSerialized] internal bool m_IsAsset;
        [NonSerialized] internal bool m_DontDestroyOnLoad;
        /// <summary>The scene this object was created in (set from Engine.CurrentScene; used by scene loading).</summary>
        [NonSerialized] internal object m_Scene;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, Array.Empty<Type>()) { }

        public GameObject(string name, params Type[] components)
        {
            m_Name = name ?? "";
            m_IsAsset = Engine.BuildingAsset;
            m_Scene = Engine.CurrentScene;
            bool rect = components.Contains(typeof(RectTransform));
            var t = rect ? new RectTransform() : new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            if (!m_IsAsset) Engine.Register(this);
            foreach (Type c in components)
                if (c != typeof(RectTransform) && c != typeof(Transform)) AddComponent(c);
        }

        public Transform transform => (Transform)m_Components[0];
        public GameObject gameObject => this;

        /// <summary>
        /// Any string is accepted as a tag here, including one never defined, and null becomes
        /// "Untagged"; Unity throws when it is given a tag that is not defined.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }
        /// <summary>
        /// Any int is kept as the layer here; Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool CompareTag(string tag) => m_Tag == tag;

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf) return false;
                Transform p = transform.m_Parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            Engine.HierarchyActivityChanged(this, before);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
                return transform as RectTransform ?? ReplaceTransform();
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only the first type a RequireComponent names is added here; Unity's
                // RequireComponent can name up to three and adds each one.
                Type rt = req.m_Type0;
                if (rt != null && !rt.IsAbstract && GetComponent(rt) == null) AddComponent(rt);
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        private RectTransform ReplaceTransform()
        {
            Transform old = transform;
            var rt = new RectTransform { m_GameObject = this };
            rt.m_Parent = old.m_Parent;
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Children.AddRange(old.m_Children);
            foreach (Transform ch in rt.m_Children) ch.m_Parent = rt;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            m_Components[0] = rt;
            old.m_Destroyed = true;
            return rt;
        }

        public Component GetComponent(Type type) => m_Components.FirstOrDefault(c => type.IsInstanceOfType(c));

        public T GetComponent<T>() => (T)(object)m_Components.FirstOrDefault(c => c is T);

        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (T c in EnumerateInChildren<T>(includeInactive)) return c;
            return default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => EnumerateInChildren<T>(includeInactive).ToArray();

        private IEnumerable<T> EnumerateInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (Component c in m_Components.ToArray())
                if (c is T t) yield return t;
            foreach (Transform child in transform.m_Children.ToArray())
                foreach (T t in child.gameObject.EnumerateInChildren<T>(includeInactive))
                    yield return t;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.m_Parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                foreach (Component c in t.gameObject.m_Components)
                    if (c is T found) return found;
            }
            return default;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (Transform t = transform; t != null; t = t.m_Parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.m_Components.OfType<T>());
            return list.ToArray();
        }

        // ---- finding ----

        /// <summary>Finds an active object by name, or by path "a/b/c" (a leading '/' means a root).</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.LiveGameObjects)
            {
                if (go.m_Name != parts[0] || !go.activeInHierarchy) continue;
                if (rooted && go.transform.m_Parent != null) continue;
                Transform t = go.transform;
                for (int i = 1; i < parts.Length && t != null; i++)
                    t = t.m_Children.FirstOrDefault(ch => ch.gameObject.m_Name == parts[i] && ch.gameObject.activeInHierarchy);
                if (t != null) return t.gameObject;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        public static GameObject FindGameObjectWithTag(string tag)
            => Engine.LiveGameObjects.FirstOrDefault(go => go.m_Tag == tag && go.activeInHierarchy);
    }
}
