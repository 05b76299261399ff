using UnityEngine;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Rewired;
using Newtonsoft.Json.Linq;
using BRIREVAN.Entities;

namespace BRIREVAN.Controllers
{
    /// <summary>
    /// PlayerController component.
    /// </summary>
    public class PlayerController : BehaviourBase
    {
        /// <summary>
        /// Resolved lazily in FixedUpdate once Rewired reports ready, so it stays null until the
        /// first fixed step after input is ready.
        /// </summary>
        private Rewired.Player input;
        private BRIREVAN.Entities.Entity player;
        private PhysicsEngine physicsEngine;
        private Vector2 inputVector;
        private Rigidbody Rigidbody;
        private Rigidbody2D Rigidbody2D;
        public float maxVelocityChange = 5.0f;
        public bool canJump = true;
        public float jumpHeight = 2.0f;

        /// <summary>
        /// For gravity normalization.
        /// </summary>
        ///
        /// <value>
        /// The gravity.
        /// </value>
        public Vector3 Gravity
        {
            get
            {
                return GetGravity();
            }
            set
            {
                SetGravity(value);
            }
        }

        /// <summary>
        /// Gets the player.
        /// </summary>
        public Entity Player
        {
            get { return player; }
        }

        /// <summary>
        /// Awakes this PlayerController.
        /// </summary>
        void Awake()
        {
            // The Entity on the same GameObject supplies speed, velocity, grounding and the
            // physics engine choice; Start dereferences it without a null check.
            player = GetComponent<Entity>();
            if (player == null)
            {
                Log.Error(string.Format("PlayerController.Awake() unable to find player entity"));
            }
        }

        /// <summary>
        /// Starts this PlayerController.
        /// </summary>
        void Start()
        {
            // Read in Start rather than Awake because Entity decides the engine in its own Awake,
            // which has run for every component before any Start.
            physicsEngine = Player.PhysicsEngine;
            inputVector = new Vector2();
            Rigidbody = GetComponent<Rigidbody>();
            Rigidbody2D = GetComponent<Rigidbody2D>();
            // Only the body matching the chosen engine is touched; the other lookup may be null.
            if (physicsEngine == PhysicsEngine.Physics3D)
            {
                // Lowering the centre of mass keeps the body from tipping over as forces push it
                // along.
                Rigidbody.centerOfMass = new Vector3(0.0f, -0.4f, 0.0f);
            }
            else
            {
                // The Vector3 is narrowed to a Vector2, so the z of zero is dropped.
                Rigidbody2D.centerOfMass = new Vector3(0.0f,-0.4f,0.0f);
            }
        }

        /// <summary>
        /// Fixed update this PlayerController.
        /// </summary>
        void FixedUpdate()
        {
            // Rewired may still be initialising on early frames; skipping avoids using an unready
            // input system.
            if (!ReInput.isReady)
            {
                return;
            }

            if (input == null)
            {
                input = ReInput.players.GetPlayer(0);
            }

            // Steering is only applied while touching something; airborne bodies keep their
            // momentum.
            if (Player.Grounded)
            {
                inputVector.x = input.GetAxis("Horizontal");
                inputVector.y = input.GetAxis("Vertical");

                // With no stick input no force is added, so the body coasts instead of being
                // braked to zero.
                if (inputVector.x != 0.0f || inputVector.y != 0.0f)
                {
                    Vector3 movement;

                    // The stick is rotated so "down" on screen always points along gravity. Exact
                    // vector equality is used, so gravity must be axis aligned; any other
                    // direction, including diagonal, falls to the last branch.
                    if (Gravity.normalized == Vector3.up)
                    {
                        movement = new Vector3(-inputVector.x, -inputVector.y, 0.0f);
                    }
                    else if (Gravity.normalized == Vector3.down)
                    {
                        movement = new Vector3(inputVector.x, inputVector.y, 0.0f);
                    }
                    else if (Gravity.normalized == Vector3.right)
                    {
                        // Gravity pointing right swaps the axes: stick (1,0) becomes movement
                        // (0,1), and stick down (0,-1) becomes (1,0), along gravity.
                        movement = new Vector3(-inputVector.y, inputVector.x, 0.0f);
                    }
                    else
                    {
                        // Reached for gravity to the left and for every direction the branches
                        // above do not match.
                        movement = new Vector3(inputVector.y, -inputVector.x, 0.0f);
                    }

                    // Converts from the player's local frame to world space, so the body's own
                    // rotation also turns the movement.
                    movement = transform.TransformDirection(movement);

                    movement *= Player.speed;
                    Vector3 velocity = Player.Velocity;
                    // The force asked for is the difference between desired and current velocity,
                    // so once the body reaches the target speed the change tends to zero.
                    Vector3 velocityChange = (movement - velocity);
                    // Each axis is clamped on its own: with maxVelocityChange 5, a needed change
                    // of (8,-2) becomes (5,-2).
                    velocityChange.x = Mathf.Clamp(velocityChange.x, -maxVelocityChange, maxVelocityChange);
                    velocityChange.y = Mathf.Clamp(velocityChange.y, -maxVelocityChange, maxVelocityChange);
                    // Movement is kept in the XY plane even for 3D bodies.
                    velocityChange.z = 0;
                    AddForce(velocityChange, ForceMode.VelocityChange);
                }
            }
        }

        /// <summary>
        /// Calculates the jump vertical speed.
        /// </summary>
        ///
        /// <returns>
        /// A float.
        /// </returns>
        protected float CalculateJumpVerticalSpeed()
        {
            // From the jump height and gravity we deduce the upwards speed 
            // for the character to reach at the apex.
            return Mathf.Sqrt(2.0f * jumpHeight * Gravity.magnitude);
        }

        /// <summary>
        /// Add a force to move the player.
        /// </summary>
        ///
        /// <param name="direction">
        /// The direction.
        /// </param>
        protected void AddForce(Vector2 direction, [Optional][DefaultParameterValue(UnityEngine.ForceMode.Force)]   UnityEngine.ForceMode mode)
        {
            // Forwards to the float overload; mode defaults to Force when left out.
            AddForce(direction.x, direction.y, mode);
        }

        /// <summary>
        /// Add a force to the player.
        /// </summary>
        ///
        /// <param name="x">
        /// (Optional) the x coordinate.
        /// </param>
        /// <param name="y">
        /// (Optional) the y coordinate.
        /// </param>
        /// <param name="mode">
        /// (Optional) the mode.
        /// </param>
        protected void AddForce([Optional][DefaultParameterValue(0.0f)] float x, 
            [Optional][DefaultParameterValue(0.0f)]   float y, 
            [Optional][DefaultParameterValue(UnityEngine.ForceMode.Force)]   UnityEngine.ForceMode mode)
        {
            // x and y only; force along z is never applied here.
            if (physicsEngine == PhysicsEngine.Physics3D)
            {
                Rigidbody.AddForce(new Vector3(x, y, 0.0f), mode);
            }
            else
            {
                ForceMode2D force2DMode;
                // ForceMode2D has only Force and Impulse, so Acceleration, Impulse and
                // VelocityChange all map to Impulse. The VelocityChange sent by FixedUpdate
                // therefore scales with the 2D body's mass.
                force2DMode = (mode == ForceMode.Force) ? ForceMode2D.Force : ForceMode2D.Impulse;
                Rigidbody2D.AddForce(new Vector2(x, y), force2DMode);
            }
        }

        /// <summary>
        /// Gets the gravity.
        /// </summary>
        /// <returns>
        /// The gravity.
        /// </returns>
        protected virtual Vector3 GetGravity()
        {
            // Reads the global physics gravity, so the value is shared by every body using that
            // engine, not just this player.
            if (physicsEngine == PhysicsEngine.Physics3D)
            {
                return Physics.gravity;
            }

            return Physics2D.gravity;
        }

        /// <summary>
        /// Sets the gravity.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        protected virtual void SetGravity(Vector3 value)
        {
            // Writes the global gravity; every body using the same engine is affected. A Vector3
            // set on Physics2D drops its z.
            if (physicsEngine == PhysicsEngine.Physics3D)
            {
                Physics.gravity = value;
            }
            else
            {
                Physics2D.gravity = value;
            }
        }


    }
}
