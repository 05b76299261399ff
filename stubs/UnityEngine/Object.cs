// Stand-in for UnityEngine.Object (Unity engine, not served by any registry): name, instance id, Unity's null semantics for destroyed objects, Instantiate (deep clone), Destroy, FindObjectOfType.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextId;
        [NonSerialized] internal int m_InstanceID = NextInstanceID();

        internal static int NextInstanceID() => ++s_NextId;
        [NonSerialized] internal string m_Name = "";
        [NonSerialized] internal bool m_Destroyed;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) { m_Name = value ?? ""; }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => m_InstanceID;

        /// <summary>True for a real null reference and for an object that has been destroyed.</summary>
        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null), yNull = ReferenceEquals(y, null);
            if (xNull && yNull) return true;
            if (yNull) return x.m_Destroyed;
            if (xNull) return y.m_Destroyed;
            return x.m_InstanceID == y.m_InstanceID;
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public override bool Equals(object other)
        {
            if (other == null) return m_Destroyed;
            return other is Object o && this == o;
        }

        public override int GetHashCode() => m_InstanceID;

        public override string ToString() => m_Destroyed ? "null" : $"{name} ({GetType().FullName})";

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            return Cloner.Clone(original);
        }

        // ---- Destroy ----

        /// <summary>Destroys at the end of the current frame (the object stays usable until then).</summary>
        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

        /// <summary>
        /// allowDestroyingAssets is ignored, so assets and scene objects are destroyed alike; Unity
        /// refuses to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        // ---- Find ----

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Engine.LiveGameObjects)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.m_Components)
                    if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
    }
}
