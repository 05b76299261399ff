/*
 * Drives one segment of a progress bar by tinting its image: the On flag picks between an opaque
 * ColorOn and a translucent ColorOff, and Active shows or hides the image's game object. Each
 * enable resets both colors and switches the segment off.
 */
using BRIREVAN.Events;
using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.UI
{
    /// <summary>
    /// ProgressBarSegment UI element.
    /// </summary>
    public class ProgressBarSegment : BehaviourBase
    {
        public UnityEngine.UI.Image image;

        private bool on;

        /// <summary>
        /// On property, if on then assigns ColorOn otherwise ColorOff.
        /// </summary>
        public bool On
        {
            get { return GetOn(); }
            set { SetOn(value); }
        }

        public bool Active
        {
            get { return image.gameObject.activeSelf; }
            set { image.gameObject.SetActive(value); }
        }

        public Color ColorOn { get; set; }

        public Color ColorOff { get; set; }

        /// <summary>
        /// Both colors are reassigned on every enable, so values set through ColorOn or ColorOff
        /// before enabling are overwritten here.
        /// </summary>
        protected void OnEnable()
        {
            ColorOn = new UnityEngine.Color(1, 1, 1, 1);
            ColorOff = new UnityEngine.Color(1, 1, 1, 0.2f);
            // Must come after the color assignments, because SetOn reads them.
            On = false;
        }

        private bool GetOn()
        {
            return on;
        }

        private void SetOn(bool value)
        {
            // The color is written on every assignment, even when the value is unchanged, so
            // changing ColorOn or ColorOff only shows after On is set again.
            on = value;
            if (on)
            {
                image.color = ColorOn;
            }
            else
            {
                image.color = ColorOff;
            }
        }
    }
}
