// Stand-in for UnityEngine's Component and Behaviour (Unity engine, not served by any registry): the parts of a GameObject; Behaviour.enabled raises OnEnable/OnDisable.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;

        internal override string GetName() => m_GameObject != null ? m_GameObject.name : m_Name;
        internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; else m_Name = value ?? ""; }

        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => m_GameObject.GetComponentsInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.SyncEnabled(this);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && !m_Destroyed && m_GameObject != null && m_GameObject.activeInHierarchy;

        /// <summary>Awake has been called.</summary>
        [NonSerialized] internal bool m_Awoken;
        /// <summary>OnEnable has been called with no OnDisable since.</summary>
        [NonSerialized] internal bool m_EnableCalled;
        /// <summary>Start has been called.</summary>
        [NonSerialized] internal bool m_Started;
    }
}
