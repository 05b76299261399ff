/*
 * On a left mouse press, casts a ray from the main camera through the cursor position into the 3D
 * physics scene and logs the ray, then the hit point if a collider is hit.
 */
using UnityEngine;

namespace BRIREVAN.Controllers
{
    /// <summary>
    /// Raycast controller.
    /// </summary>
    public class RaycastController : MonoBehaviour
    {
        // Update is called once per frame
        protected virtual void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                Vector3 mousePosition = Input.mousePosition;
                Ray ray = Camera.main.ScreenPointToRay(mousePosition);
                Log.Debug(string.Format("RaycastController.Update() Input.GetMouseButtonDown(0) mousePosition {0}, ray {1}", mousePosition, ray));
                RaycastHit hit;
                // Uses the overload with unlimited distance and default layers, so only 3D
                // colliders are tested.
                if (Physics.Raycast(ray, out hit))
                {
                    Log.Debug(string.Format("RaycastController.Update() Input.GetMouseButtonDown(0) hit.point {0}", hit.point));
                }
            }
        }
    }
}
