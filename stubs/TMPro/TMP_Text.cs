// Stand-in for TextMesh Pro's TMP_Text, TextMeshPro and TextMeshProUGUI (Unity package, not served by any registry): they hold the text they would draw.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private string m_text = "";

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }

        public virtual float fontSize { get; set; } = 36f;

        public void SetText(string text)
        {
            this.text = text;
        }
    }

    /// <summary>The world-space text, drawn by a renderer with a sorting order.</summary>
    public class TextMeshPro : TMP_Text
    {
        public int sortingOrder { get; set; }
    }

    /// <summary>The canvas text.</summary>
    public class TextMeshProUGUI : TMP_Text { }
}
