using AutoMotion;
using BRIREVAN.Extensions;
using TMPro;

namespace BRIREVAN.UI
{
    /// <summary>
    /// Shows an integer score, with thousands separators, in the TMP_Text on the same object.
    /// OnUpdate counts up or down to a new score over duration seconds.
    /// </summary>
    public class ScoreText : BehaviourBase
    {
        /// <summary>
        /// Seconds OnUpdate takes to count to the new score.
        /// </summary>
        public float duration = 0.5f;

        private TMP_Text text;
        private int score;

        /// <summary>
        /// The TMP_Text on the same object, looked up on first use.
        /// </summary>
        public TMP_Text Text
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
        /// Gets or sets the score shown; setting it writes the text at once.
        /// </summary>
        public int Score
        {
            get { return score; }
            set
            {
                score = value;
                Text.text = string.Format("{0:n0}", value);
            }
        }

        /// <summary>
        /// Counts to the new score, replacing any count still running. An inactive text is set
        /// at once, as it cannot run a coroutine.
        /// </summary>
        public void OnUpdate(int newScore)
        {
            StopAllCoroutines();
            if (isActiveAndEnabled && duration > 0f)
            {
                StartCoroutine(this.ScoreTo(newScore, duration, EaseType.Linear));
            }
            else
            {
                Score = newScore;
            }
        }
    }
}
