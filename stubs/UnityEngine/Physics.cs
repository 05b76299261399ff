// Stand-in for UnityEngine's physics (Unity engine, not served by any registry): raycasts against the bounds of enabled colliders on the asked layers, layer names,
// rigidbodies that hold their values (no simulation).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] s_Names = new string[32];

        static LayerMask()
        {
            s_Names[0] = "Default"; s_Names[1] = "TransparentFX"; s_Names[2] = "Ignore Raycast"; s_Names[4] = "Water"; s_Names[5] = "UI";
        }

        /// <summary>Host hook: names a layer (8..31 are the user layers).</summary>
        public static void SetLayerName(int layer, string name) => s_Names[layer] = name;

        public static int NameToLayer(string layerName) => Array.IndexOf(s_Names, layerName);
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; } = true;
        /// <summary>The world-space box the raycasts test.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    /// <summary>A box (center and size in local space) whose world bounds enclose its eight transformed corners.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds => Bounds.Enclose(transform, center, size);
    }

    public class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
            => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

        /// <summary>The nearest enabled collider on an active object of the mask's layers whose bounds the ray enters.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.bounds.IntersectRay(ray, out float d) && d <= maxDistance && d < best)
                {
                    best = d;
                    hitInfo = new RaycastHit { collider = c, point = ray.GetPoint(d) };
                }
            }
            return hitInfo.collider != null;
        }

        private static IEnumerable<Collider> Colliders()
        {
            foreach (GameObject go in Engine.LiveGameObjects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component comp in go.m_Components)
                    if (comp is Collider c && c.enabled) yield return c;
            }
        }
    }

    public class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
    }

    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 centerOfMass { get; set; }
        public float mass { get; set; } = 1f;

        /// <summary>No simulation: an impulse or velocity change goes straight into velocity; a force or acceleration over one fixed step.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.VelocityChange: velocity += force; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                default: velocity += force / mass * Time.fixedDeltaTime; break;
            }
        }
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public Vector2 centerOfMass { get; set; }
        public float mass { get; } = 1f;

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            velocity += mode == ForceMode2D.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
        }
    }

    public class Collision
    {
        public Vector3 relativeVelocity { get; internal set; }
    }
}
