using UnityEngine;

namespace BRIREVAN
{
    /// <summary>
    /// One instance of T for the whole application. Instance returns the one in the scene, or
    /// creates it on a new GameObject named after T. The instance is kept across scene loads, and
    /// a second one that a scene brings along removes itself. Initialize runs once, on the
    /// instance only.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        private bool initialized;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    var found = (T)FindObjectOfType(typeof(T));
                    if (found == null)
                    {
                        // Adding the component runs its Awake, which already claims it.
                        found = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                    Claim(found as Singleton<T>);
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            if (instance == null || instance == this)
            {
                Claim(this);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        protected virtual void Initialize()
        {
        }

        private static void Claim(Singleton<T> singleton)
        {
            instance = singleton as T;
            if (!singleton.initialized)
            {
                singleton.initialized = true;
                DontDestroyOnLoad(singleton.gameObject);
                singleton.Initialize();
            }
        }
    }
}
