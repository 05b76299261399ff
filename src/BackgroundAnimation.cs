namespace BRIREVAN
{
    using Events;

    /// <summary>
    /// Base of the background animations (Bokehs, WaterRipples, SpriteRotate) that the
    /// application manager plays and stops with the ShowBackgroundAnimations setting.
    /// </summary>
    public abstract class BackgroundAnimation : EventHandler
    {
        /// <summary>
        /// True from Play until Stop. Animation loops check it between cycles.
        /// </summary>
        public bool IsRunning { get; protected set; }

        /// <summary>
        /// Starts the animation; subclasses spawn their prefabs after calling this.
        /// </summary>
        public virtual void Play()
        {
            Log.Debug($"BackgroundAnimation.Play() ID={GetInstanceID()}");
            IsRunning = true;
        }

        /// <summary>
        /// Stops the animation. With force the running coroutines end at once; otherwise the
        /// loops finish their current cycle first.
        /// </summary>
        public virtual void Stop(bool force = true)
        {
            Log.Debug($"BackgroundAnimation.Stop(force: {force}) ID={GetInstanceID()}");
            IsRunning = false;
            if (force)
            {
                StopAllCoroutines();
            }
        }

        public override void SubscribeEvents()
        {
        }

        public override void UnsubscribeEvents()
        {
        }
    }
}
