/*
 * Shows one level star as an Image whose color marks it on or off. Setting On to true either plays
 * a punch animation or, when Animate is false, sets the enabled color at once. The animation
 * tweens to the enabled color while scaling the star up and back. Setting On to false sets the
 * disabled color at once. Awake turns Animate on and the star off, so every star starts in the
 * disabled color.
 */
using AutoMotion;
using BRIREVAN.Colors;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using BRIREVAN.Extensions;

namespace BRIREVAN.Levels
{
    public class LevelStar : BehaviourBase, IColorable
    {
        public StarColors colors;
        public Image star;
        public float animationDuration = 3f;
        private bool on = false;
        /// <summary>
        /// Handle of the running animation, kept so a new run can stop it first.
        /// </summary>
        private IEnumerator animateOn;

        #region IColorable
        public Color Color
        {
            get { return GetColor(); }
            set { SetColor(value); }
        }
        #endregion IColorable

        #region BehaviourBase
        public bool On
        {
            get { return GetOn(); }
            set { SetOn(value); }
        }

        public bool Animate { get; set; }
        #endregion BehaviourBase


        #region Lifecycle
        protected virtual void Awake()
        {
            Log.Verbose($"LevelStar.Awake() name: {name}", gameObject);
            Animate = true;
            On = false;
        }
        #endregion Lifecycle

        protected IEnumerator AnimateOn()
        {
            Log.Debug($"LevelStar.AnimateOn() name {name}", gameObject);

            // The color tween runs alongside and is not awaited; it lasts the full duration, while
            // each scale step takes half. With the default 3 seconds, the star grows to 1.8 times
            // its size over 1.5 seconds and returns to 1 over the next 1.5.
            var scaleTo = new Vector3(1.8f, 1.8f, 1.8f);
            StartCoroutine(this.ColorTo(colors.enabledColor, animationDuration, EaseType.Punch));
            yield return StartCoroutine(Auto.ScaleTo(transform, scaleTo, animationDuration / 2, EaseType.Punch));
            yield return StartCoroutine(Auto.ScaleTo(transform, Vector3.one, animationDuration / 2, EaseType.Punch));
        }

        public virtual void UpdatePresentation(bool forceUpdate)
        {
            Log.Debug($"LevelStar.UpdatePresentation(forceUpdate: {forceUpdate})");
        }

        #region Pseudo-Properties
        protected virtual bool GetOn()
        {
            return on;
        }

        protected virtual void SetOn(bool value)
        {
            on = value;
            if (on)
            {
                if (Animate)
                {
                    // Stops any earlier run, so two animations do not drive scale and color at the
                    // same time.
                    if (animateOn != null) StopCoroutine(animateOn);
                    animateOn = AnimateOn();
                    StartCoroutine(animateOn);
                }
                else
                {
                    Color = colors.enabledColor;
                }
            }
            else
            {
                Color = colors.disabledColor;
            }
        }

        protected Color GetColor()
        {
            return star.color;
        }

        protected void SetColor(Color value)
        {
            star.color = value;
        }
        #endregion Pseudo-Properties

        /// <summary>
        /// Serializable so both colors can be set per star in the inspector.
        /// </summary>
        [System.Serializable]
        public class StarColors
        {
            public Color disabledColor = new Color(0.98039216f, 0.98039216f, 0.98039216f, 1);
            public Color enabledColor = new Color(1f, 0.8f, 0f, 1);
        }
    }
}
