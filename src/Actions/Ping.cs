/*
 * Spawns a copy of a prefab loaded from Resources at the centre of a named object. Its Delay
 * between targets is 0.4 seconds instead of the base 0.2.
 */
using System;

using UnityEngine;

using DG.Tweening;

namespace BRIREVAN.Actions
{
    public class Ping : Action
    {
        /// <summary>
        /// Cached by ObjectToSpawn. The load is retried on every access while this stays null, for
        /// example when no resource exists at filename.
        /// </summary>
        private GameObject objectToSpawn;
		public string filename = "Base/Ping";

        public GameObject ObjectToSpawn
        {
            get
            {
                if (objectToSpawn == null)
                {
                    objectToSpawn = Resources.Load(filename) as GameObject;
                }
                return objectToSpawn;
            }
        }
		
        public Ping() {
			Delay = 0.4f;
		}

		public override void ByName(string name)
        {
            Log.Debug(string.Format("Ping.ByName(name: {0})", name));

            GameObject spawnedObject = null;
            GameObject moveParent = GameObject.Find(name);
            if (moveParent != null)
            {
                if (ObjectToSpawn != null)
                {
                    spawnedObject = Component.Instantiate(ObjectToSpawn);
                    spawnedObject.name = "Ping";

                    RectTransform parentRectTransform = moveParent.GetComponent<RectTransform>();
                    // UI targets give the world position of their rect centre, and the spawned
                    // object is not parented, so it does not follow the target. Other targets get
                    // the spawn parented to them at their local origin.
                    if (parentRectTransform != null)
                    {
                        Vector2 center = parentRectTransform.rect.center;
                        Vector3 globalCenter = parentRectTransform.TransformPoint(center);
                        spawnedObject.transform.position = globalCenter;
                    }
                    else
                    {
                        // worldPositionStays is true, but the local position is overwritten
                        // straight after, so only the new parent matters.
                        spawnedObject.transform.SetParent(moveParent.transform, true);
                        spawnedObject.transform.localPosition = Vector3.zero;
                    }
                    // Scale and rotation are reset after placement; for parented spawns they are
                    // relative to the target.
                    spawnedObject.transform.localScale = Vector3.one;
                    spawnedObject.transform.localRotation = Quaternion.identity;
                }
            }
            else
            {
                Log.Warning(string.Format("Ping.ByName(name: {0}) name not found", name));
            }
        }
    }
}
