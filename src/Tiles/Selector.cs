using System.Collections;
using BRIREVAN.Events;
using UnityEngine;
using BRIREVAN.Events.UI;

namespace BRIREVAN.Tiles
{
    /// <summary>
    /// A selector represents the selected location of an Tile container.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class Selector : EventHandler
    {
        /// <summary>
        /// Animations sets up the animation parameters for the animation effect when the cursor changes positions.
        /// </summary>
        public class Animations
        {
            /// <summary>
            /// The ease type defines acceleration so the animation begins slowly, accelerates to full speed. Or it begins quickly, eases to a stop, et cetera.
            /// </summary>
            public AutoMotion.EaseType cursorPositionEaseType;
            /// <summary>
            /// Duration of each phase of the animation
            /// </summary>
            public float cursorPositionDuration = 0.2f;
            /// <summary>
            /// amount to scale the selector for the animation effect
            /// </summary>
            public float cursorPositionScaleFactor = /*5% */ 1.05f;
        }

        /// <summary>
        /// The visibility that was last requested. The renderer is shown only when this is true and
        /// NeedsSelector is true.
        /// </summary>
        private bool visible = false;
        /// <summary>
        /// Raw flag; NeedsSelector also reports false whenever the game is not in Normal mode.
        /// </summary>
        protected bool needsSelector;
        /// <summary>
        /// Must be assigned before Awake runs, because setting Visible in Awake reads its Renderer.
        /// </summary>
        public SpriteRenderer sprite;

        /// <summary>
        /// Settings for animation effects.
        /// </summary>
        public Animations animations = new Animations();

        /// <summary>
        /// Whether or not the selector position is visible.
        /// </summary>
        public bool Visible
        {
            get { return GetVisible(); }
            set { SetVisible(value); }
        }

        /// <summary>
        /// Selector's position, in local coordinates.
        /// </summary>
        public Vector2 Position
        {
            get { return GetPosition(); }
            set { SetPosition(value); }
        }

        public Coordinate Coordinate
        {
            get { return GetCoordinate(); }
            set { SetCoordinate(value); }
        }

        public bool NeedsSelector
        {
            get { return GetNeedsSelector(); }
            set { SetNeedsSelector(value); }
        }

        #region setup

        /// <summary>
        /// Called when the script instance is being loaded.
        /// </summary>
        /// <remarks>
        /// See Unity Execution Order diagram
        /// <a href="https://unity3d.com/learn/tutorials/topics/scripting/order-execution-and-default-values">Execution Order of Event Functions</a>
        /// </remarks>
        protected void Awake()
        {
            Log.Debug($"Selector.Awake()");

            // Hides the renderer at start until Visible is set again.
            Visible = false;
            NeedsSelector = false;
        }
        #endregion
        #region events

        /// <summary>
        /// This function is called when the object becomes enabled and active.
        /// </summary>
        protected override void OnEnable()
        {
            Log.Debug($"Selector.OnEnable()");

            base.OnEnable();
            // Subscribes before reading the mode, so a change right after enabling is not missed.
            ConfigureInputMode();
        }

        /// <summary>
        /// Add event listeners
        /// </summary>
        public override void SubscribeEvents()
        {
            Log.Debug($"Selector.SubscribeEvents()");
            
            Events.AddListener<InputModeChangeEvent>(OnInputModeChange);
        }

        /// <summary>
        /// Remove event listeners
        /// </summary>
        public override void UnsubscribeEvents()
        {
            Log.Debug($"Selector.UnsubscribeEvents()");
            
            Events.RemoveListener<InputModeChangeEvent>(OnInputModeChange);
        }

        /// <summary>
        /// event handler for input mode change events
        /// </summary>
        protected virtual void OnInputModeChange(InputModeChangeEvent e)
        {
            Log.Debug($"Selector.OnInputModeChange({e})");

            ConfigureInputMode(e.InputMode);
        }

        #endregion
        #region implementation

        /// <summary>
        /// Turn on or off the cursor when the input device is changed.
        /// </summary>
        protected virtual void ConfigureInputMode(InputMode inputMode = InputMode.None)
        {
            Log.Debug($"Selector.ConfigureInputMode(inputMode: {inputMode})");

            if (inputMode == InputMode.None && Game != null)
            {
                inputMode = Game.InputMode;
            }
            
            switch (inputMode)
            {
                // Mouse users point directly, so the cursor is hidden.
                case InputMode.Mouse:
                {
                    NeedsSelector = false;
                    break;
                }
                case InputMode.Keyboard:
                case InputMode.Controller:
                {
                    NeedsSelector = true;
                    break;
                }
                default:
                {
                    // Also reached when Game is null and the mode is None; NeedsSelector then
                    // keeps its previous value.
                    Log.Error($"Selector.ConfigureInputMode(inputMode: {inputMode}) unexpected inputMode");
                    break;
                }
            }
            
            // Reapplies the stored visibility so the renderer follows the new NeedsSelector. This
            // also stops any running pulse.
            Visible = visible;  // update the visible state to pick up on the input mode change
        }
        
        /// <summary>
        /// Animates the scale of the selector (slightly enlarged then back to the explicitly set size) when
        /// when Position is set.
        /// </summary>
        /// <remarks>
        /// Animation is configurable via the inspector, see Animations.
        /// </remarks>
        public IEnumerator AnimatePosition()
        {
            Log.Debug($"Selector.AnimatePosition() this={this}");

            // Snaps to unit scale first so a pulse that was interrupted does not leave the
            // selector enlarged.
            yield return StartCoroutine(AutoMotion.Auto.ScaleTo(transform, /*to*/ Vector3.one, /*duration*/ 0f));

            // The duration covers both phases, so each half gets half of it: 0.2 gives 0.1 s up to
            // 1.05 and 0.1 s back to 1.
            float duration = animations.cursorPositionDuration/2f;
            float scaleFactor = animations.cursorPositionScaleFactor;
            yield return StartCoroutine(AutoMotion.Auto.ScaleTo(transform, new Vector3(scaleFactor,scaleFactor,scaleFactor), duration, animations.cursorPositionEaseType));
            yield return StartCoroutine(AutoMotion.Auto.ScaleTo(transform, /*to*/ Vector3.one, duration, animations.cursorPositionEaseType));
        }

        /// <summary>
        /// Get Visible state.
        /// </summary>
        /// <remarks>
        /// Check before continuing Update loop to save processing.
        /// </remarks>
        bool GetVisible()
        {
            return visible;
        }

        void SetVisible(bool value)
        {
            Log.Verbose($"Selector.SetVisible(value: {value}) NeedsSelector={NeedsSelector}, this={this}");
            visible = value;
            
            // Ends any position pulse too, leaving the scale wherever it stopped until the next
            // pulse.
            StopAllCoroutines(); // otherwise they start again with the last state values
            
            Renderer spriteRenderer = sprite.GetComponent<Renderer>();
            if (visible)
            {
                // Visible and not needed disables the renderer.
                spriteRenderer.enabled = NeedsSelector;
            }
            else
            {
                spriteRenderer.enabled = false;
            }
        }

        /// <summary>
        /// Get the local position.
        /// </summary>
        Vector2 GetPosition()
        {
            Vector3 pos = transform.localPosition;
            return new Vector2(pos.x, pos.y);
        }

        void SetPosition(Vector2 value)
        {
            Log.Verbose($"Selector.SetPosition(value: {value}) this={this}");
            
            // z is forced to 0 in local space.
            transform.localPosition = new Vector3(value.x, value.y, 0);
            StopAllCoroutines(); // otherwise they start again with the last state values
            // Every position change restarts the pulse, even to the same cell.
            StartCoroutine(AnimatePosition());
        }

        Coordinate GetCoordinate()
        {
            Vector3 pos = transform.localPosition;
            // The coordinate is built from the local x and y position, so it depends on the
            // selector sharing its parent's cell spacing.
            return new Coordinate(new Vector2(pos.x,pos.y));
        }
        
        void SetCoordinate(Coordinate value)
        {
            Log.Verbose($"Selector.SetCoordinate(value: {value}) this={this}");
            
            transform.localPosition = new Vector3(value.Position.x, value.Position.y, 0);
            StopAllCoroutines(); // otherwise they start again with the last state values
            StartCoroutine(AnimatePosition());
        }
        
        protected virtual bool GetNeedsSelector()
        {
            // Outside Normal mode the cursor is never requested, even when the stored flag is
            // true.
            if (CanHandleInput())
            {
                return needsSelector;
            }
            else
            {
                return false;
            }
        }

        protected virtual void SetNeedsSelector(bool value)
        {
            needsSelector = value;
        }
        
        /// <summary>
        /// Can handle input?
        /// </summary>
        protected bool CanHandleInput()
        {
            return ApplicationManager<GameManager>.ValidateMode(ApplicationMode.Normal, this);
        }

        #endregion
    }
}
