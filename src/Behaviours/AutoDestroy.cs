using System.Collections;
using UnityEngine;

namespace BRIREVAN.Behaviours
{
    /// <summary>
    /// Destroys its game object secondsToWait seconds after it starts. The wait begins at Start,
    /// so the time may be set right after AddComponent.
    /// </summary>
    public class AutoDestroy : MonoBehaviour
    {
        public float secondsToWait;

        private IEnumerator Start()
        {
            yield return WaitFor.Seconds(secondsToWait);
            Destroy(gameObject);
        }
    }
}
