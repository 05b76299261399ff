using System.Collections;
using TMPro;
using UnityEngine;

namespace BRIREVAN.UI
{
    /// <summary>
    /// Shows a message in the TMP_Text on the same object. OnUpdate fades a new message in and
    /// keeps it; AnimateMessage fades a message in, holds it and fades it out again; Hide clears
    /// it at once. A newer call takes over from any fade still running.
    /// </summary>
    public class MessageText : BehaviourBase
    {
        /// <summary>
        /// Fade and hold times in seconds.
        /// </summary>
        [System.Serializable]
        public class AnimationConfiguration
        {
            public float fadeInDuration = 0.25f;
            public float holdDuration = 1.0f;
            public float fadeOutDuration = 0.25f;
        }

        public AnimationConfiguration animationConfiguration = new AnimationConfiguration();

        private TMP_Text text;

        /// <summary>
        /// Raised by every call that changes the message, so older fades stop.
        /// </summary>
        private int serial;

        /// <summary>
        /// Looked up on first use, so other components may call before Awake has run.
        /// </summary>
        private TMP_Text Text
        {
            get
            {
                if (text == null)
                {
                    text = GetComponent<TMP_Text>();
                }
                return text;
            }
        }

        /// <summary>
        /// Gets or sets the message text at once, without any fade.
        /// </summary>
        public string Message
        {
            get { return Text.text; }
            set
            {
                serial++;
                Text.text = value;
            }
        }

        /// <summary>
        /// Gets or sets the text colour, alpha included.
        /// </summary>
        public Color Color
        {
            get { return Text.color; }
            set { Text.color = value; }
        }

        /// <summary>
        /// Shows the message, fading it in, and keeps it. The same message again changes nothing;
        /// an empty message hides the text.
        /// </summary>
        public void OnUpdate(string message)
        {
            if (message == Text.text)
            {
                return;
            }
            if (string.IsNullOrEmpty(message))
            {
                Hide();
                return;
            }
            int current = ++serial;
            Text.text = message;
            if (isActiveAndEnabled)
            {
                SetAlpha(0f);
                StartCoroutine(Fade(current, 1f, animationConfiguration.fadeInDuration));
            }
            else
            {
                SetAlpha(1f);
            }
        }

        /// <summary>
        /// Fades the message in, holds it, then fades it out. An empty message fades out the text
        /// on show and clears it.
        /// </summary>
        public IEnumerator AnimateMessage(string message)
        {
            int current = ++serial;
            if (!string.IsNullOrEmpty(message))
            {
                Text.text = message;
                SetAlpha(0f);
                yield return Fade(current, 1f, animationConfiguration.fadeInDuration);
                for (float elapsed = 0f; elapsed < animationConfiguration.holdDuration && current == serial; elapsed += Time.deltaTime)
                {
                    yield return null;
                }
            }
            yield return Fade(current, 0f, animationConfiguration.fadeOutDuration);
            if (current == serial)
            {
                Text.text = string.Empty;
            }
        }

        /// <summary>
        /// Clears the message at once and stops any fade.
        /// </summary>
        public void Hide()
        {
            serial++;
            Text.text = string.Empty;
            SetAlpha(0f);
        }

        /// <summary>
        /// Moves the alpha linearly to target over duration, while no newer call has taken over.
        /// </summary>
        private IEnumerator Fade(int current, float target, float duration)
        {
            float start = Text.color.a;
            for (float elapsed = 0f; elapsed < duration && current == serial; elapsed += Time.deltaTime)
            {
                SetAlpha(start + (target - start) * (elapsed / duration));
                yield return null;
            }
            if (current == serial)
            {
                SetAlpha(target);
            }
        }

        private void SetAlpha(float alpha)
        {
            var color = Text.color;
            Text.color = new Color(color.r, color.g, color.b, alpha);
        }
    }
}
