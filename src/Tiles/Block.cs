using System.Collections;
using UnityEngine;
using BRIREVAN.Colors;

namespace BRIREVAN.Tiles
{
    /// <summary>
    /// A Block is a physical entity, meant to be used in arrays contained in a physical container, and has the following attributes
    /// <list type="bullet">
    /// <item>IColorable</item>
    /// </list>
    /// </summary>
    /// <seealso cref="Tile"/>
    public class Block : BehaviourBase, IResetable, IStoppable, IColorable
    {
        /// <summary>
        /// Block state.
        /// </summary>
        public BlockState State { get; set; }
        
        /// <summary>
        /// Must be assigned; Color reads and writes go through it without a null check.
        /// </summary>
        public VertexColorable vertexColorable;
        
        /// <summary>
        /// Color of the Block. Derived from GameObject MonoBehaviour.
        /// </summary>
        public Color Color
        {
            get { return GetColor(); }
            set { SetColor(value); }
        }

        /// <summary>
        /// Unity MonoBehaviour lifecycle event.
        /// </summary>
        private void Awake()
        {
            // New until the first frame's Start marks it Ready; Stop still works in this state.
            State = BlockState.New;
        }

        private void Start()
        {
            if (State == BlockState.New)
                State = BlockState.Ready;
        }

        /// <summary>
        /// Moves the Block to a location.
        /// </summary>
        /// <param name="to">New position</param>
        /// <param name="duration">Duration of move time, in seconds</param>
        public virtual void Move(Vector3 to, float duration, AutoMotion.EaseType easeType = AutoMotion.EaseType.Linear)
        {
            // Forced stop cancels any running move so two tweens never fight over the transform.
            // Note that Stop does nothing, and does not stop coroutines, when the state is already
            // Ready.
            Stop(/*Force*/ true);
            StartCoroutine(DoMove(to, duration, easeType));
        }

        /// <summary>
        /// Reset block to initial state
        /// </summary>
        public virtual void Reset()
        {
        }

        /// <summary>
        /// Force the Block to stop what it was doing.
        /// </summary>
        /// <param name="force">true = Stop all coroutines, state becomes Ready, false = state becomes Ready, coroutines keep running.</param>
        public virtual void Stop(bool force = true)
        {
            // A block that is already Ready keeps its coroutines running even when force is true.
            if (State != BlockState.Ready)
            {
                this.State = BlockState.Ready;

                if (force)
                {
                    StopAllCoroutines();
                }
            }
        }

        /// <summary>
        /// Coroutine to move the block.
        /// </summary>
        /// <param name="to">New position.</param>
        /// <param name="duration">Duration of move time, in seconds</param>
        /// <returns>Generic Coroutine compatible with Unity APIs.</returns>
        protected virtual IEnumerator DoMove(Vector3 to, float duration, AutoMotion.EaseType easeType)
        {
            // Only logged; the new move proceeds anyway.
            if (State == BlockState.Moving) // Stop should have been called already
            {
                Log.Debug($"Block.DoMove called on block in already in moving State={State}");
            }
            State = BlockState.Moving;

            // Waits for the nested tween, so State is Moving for the whole duration. If the block
            // is stopped or disabled mid-move, State is not set back to Ready here.
            yield return StartCoroutine(AutoMotion.Auto.MoveTo(transform, to, duration, easeType));

            State = BlockState.Ready;
        }

        /// <summary>
        /// Update the Block's presentation.
        /// </summary>
        /// <param name="forceUpdate">Indicates whether or not to force the update.</param>
        public virtual void UpdatePresentation(bool forceUpdate)
        {
            Log.Debug($"Block.UpdatePresentation(forceUpdate: {forceUpdate})");
        }

        /// <summary>
        /// Get the current color value.
        /// </summary>
        /// <returns>Colors stored in the GameObject MonoBehaviour</returns>
        protected Color GetColor()
        {
            return vertexColorable.Color;
        }

        /// <summary>
        /// Set the current color value.
        /// </summary>
        /// <param name="value">Colors to apply to the GameObject MonoBehaviour</param>
        protected void SetColor(Color value)
        {
            vertexColorable.Color = value;
        }
    }
}
