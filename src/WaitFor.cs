using System.Collections;
using UnityEngine;

namespace BRIREVAN
{
    public static class WaitFor
    {
        /// <summary>
        /// Waits in a coroutine for the given game time. Frames count with Time.deltaTime, so
        /// Time.timeScale speeds the wait up or slows it down.
        /// </summary>
        public static IEnumerator Seconds(float seconds)
        {
            for (float elapsed = 0f; elapsed < seconds; elapsed += Time.deltaTime)
            {
                yield return null;
            }
        }
    }
}
