using UnityEngine;

namespace BRIREVAN.Behaviours
{
    /// <summary>
    /// Turns its transform about the local Z axis every frame, speed degrees per second; a
    /// negative speed turns the other way.
    /// </summary>
    public class RotateTransform : MonoBehaviour
    {
        public float speed;

        private void Update()
        {
            // The turn of this frame as a quaternion about Z: (0, 0, sin(a/2), cos(a/2)).
            double half = speed * Time.deltaTime * System.Math.PI / 360.0;
            var turn = new Quaternion(0f, 0f, (float)System.Math.Sin(half), (float)System.Math.Cos(half));
            transform.localRotation = transform.localRotation * turn;
        }
    }
}
