// Stand-in for UnityEngine.MonoBehaviour (Unity engine, not served by any registry): script base; its messages are called by Engine, its coroutines run on Engine's frames.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new System.ArgumentNullException(nameof(routine));
            if (m_GameObject == null || !m_GameObject.activeInHierarchy || m_Destroyed)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, routine);

        public void StopAllCoroutines() => Engine.StopCoroutines(this, null);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(System.Type type) => CreateInstance(type, null);

        /// <summary>Creates the instance, fills its fields (as Unity deserializes an asset), then sends Awake and OnEnable.</summary>
        internal static ScriptableObject CreateInstance(System.Type type, System.Action<ScriptableObject> populate)
        {
            var so = (ScriptableObject)System.Activator.CreateInstance(type, true);
            so.m_Name = "";
            populate?.Invoke(so);
            Engine.SendMessage(so, "Awake");
            Engine.SendMessage(so, "OnEnable");
            return so;
        }
    }
}
