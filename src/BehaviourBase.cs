/*
 * Gives every derived MonoBehaviour shorthand access to shared managers. Each property fetches its
 * instance on every access and stores nothing itself.
 */
namespace BRIREVAN
{
    using Audio;
    using Events;
    using Network;
    using Products;
    using UnityEngine;

    /// <summary>
    /// For monobehaviour scripts that need to access commonly used components.
    /// </summary>
    public class BehaviourBase : MonoBehaviour
    {
        public GameManager Game
        {
            get { return Singleton<GameManager>.Instance; }
        }

        public EventManager Events
        {
            get { return EventManager.Instance; }
        }

        public NetworkManager NetworkManager
        {
            get { return NetworkManager.Instance; }
        }

        public AudioManager AudioManager
        {
            // The audio manager comes from the product instance, not from its own singleton.
            get { return Product.Instance.AudioManager; }
        }

        public ObjectPool ObjectPool
        {
            get { return ObjectPool.Instance; }
        }

        /// <summary>
        /// Type and InstanceID as string.
        /// </summary>
        public override string ToString()
        {
            // Instance IDs tell apart objects of the same type in logs.
            return string.Format("{0}, InstanceID {1}", this.GetType().ToString(), GetInstanceID());
        }
    }
}
