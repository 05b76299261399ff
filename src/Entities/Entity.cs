using UnityEngine;
using BRIREVAN.Events;
using BRIREVAN.Events.Braletix;

namespace BRIREVAN.Entities
{
    /// <summary>
    /// Entity.
    /// </summary>
    public class Entity : EventHandler, IResetable, IEntity
    {
        /// <summary>
        /// Gets or sets the spawn point.
        /// </summary>
        ///
        /// <value>
        /// The spawn point.
        /// </value>
        public Vector3 SpawnPoint
        {
            get;
            set;
        }

        /// <summary>
        /// True if the entity is grounded 
        /// </summary>
        private bool grounded = false;


        /// <summary>
        /// Maximum movement speed
        /// </summary>
        public float speed = 5.0f;

        /// <summary>
        /// Terminal velocity threshold.  This is the high velocity at which 
        /// the player will die.
        /// </summary>
        public float terminalVelocity = 4.0f;

        
        public bool Grounded
        {
            get { return grounded; }
        }

        private PhysicsEngine physicsEngine;
        protected Rigidbody Rigidbody;
        protected Rigidbody2D Rigidbody2D;

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        ///
        /// <value>
        /// The identifier.
        /// </value>
        public string  Id
        {
            get;
            set;
        }

        public PhysicsEngine PhysicsEngine
        {
            get { return physicsEngine; }
        }

        /// <summary>
        /// Get or set the current velocity
        /// </summary>
        public Vector3 Velocity
        {
            get
            {
                return GetVelocity();
            }

            set
            {
                SetVelocity(value);
            }
        }

        /// <summary>
        /// Awakes this Entity.
        /// </summary>
        void Awake()
        {
            // The local position at Awake becomes where Spawn puts the entity back.
            SpawnPoint = transform.localPosition;
            Rigidbody = GetComponent<Rigidbody>();
            Rigidbody2D = GetComponent<Rigidbody2D>();

            // A 3D Rigidbody takes priority; with neither body present the entity is treated as
            // 2D, and velocity access would then fail.
            if (Rigidbody != null)
            {
                physicsEngine = PhysicsEngine.Physics3D;
            }
            else
            {
                physicsEngine = PhysicsEngine.Physics2D;
            }
        }

        /// <summary>
        /// Subscribe events.
        /// </summary>
        public override void SubscribeEvents()
        {
            Log.Debug(string.Format("Entity.SubscribeEvents()"));
        }

        /// <summary>
        /// Unsubscibe events.
        /// </summary>
        public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("Entity.UnsubscribeEvents()"));
        }

        /// <summary>
        /// Reset this Entity
        /// </summary>
        public void Reset()
        {
        }

        public void Spawn()
        {
            transform.localPosition = SpawnPoint;
        }

        /// <summary>
        /// Only the 3D collision callback is declared, so 2D bodies never reach this death check.
        /// </summary>
        protected virtual void OnCollisionEnter(Collision collision)
        {
            float sqrMagnitude;

            sqrMagnitude = collision.relativeVelocity.sqrMagnitude;

            // Squared speeds are compared to avoid a square root. A terminalVelocity of zero or
            // less turns the check off, and tiny contacts at or below 0.1 are ignored.
            if (terminalVelocity > 0.0f && sqrMagnitude > 0.1f)
            {
                // With terminalVelocity 4, an impact speed over 4 (sqrMagnitude over 16) raises
                // the death event.
                if (sqrMagnitude > terminalVelocity*terminalVelocity)
                {
                    Log.Debug(string.Format("Entity.OnCollisionEnter() terminal velocity exceeded, sqrMagnitude={0}", sqrMagnitude));
                    // The event is raised on every qualifying impact, so several hits can raise it
                    // more than once.
                    Events.Raise(new EntityDiedEvent() { Entity = this });
                }
            } 
        }

        /// <summary>
        /// Grounded becomes true while any collision persists, walls and ceilings included, and
        /// turns false as soon as any single contact ends, even if others remain.
        /// </summary>
        protected virtual void OnCollisionStay ()
        {
            grounded = true;
        }

        protected virtual void OnCollisionExit()
        {
            grounded = false;
        }

        protected virtual Vector3 GetVelocity()
        {
            if (physicsEngine == PhysicsEngine.Physics3D)
            {
                return Rigidbody.velocity;
            }

            return Rigidbody2D.velocity;
        }

        protected virtual void SetVelocity(Vector3 value)
        {
            if (physicsEngine == PhysicsEngine.Physics3D)
            {
                Rigidbody.velocity = value;
            } 
            else
            {
                Rigidbody2D.velocity = value;
            }
        }

        public override string ToString()
        {
            return string.Format("{0}, speed: {1}, terminalVelocity: {2}",
                base.ToString (),
                speed,
                terminalVelocity);
        }
    }
}
