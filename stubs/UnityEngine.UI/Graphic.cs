// Stand-in for UnityEngine.UI's Graphic, MaskableGraphic, Image, RawImage and Text (Unity engine, not served by any registry): they hold what they would draw.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        private string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public int fontSize { get; set; } = 14;
        public Font font { get; set; }
        public int resizeTextMaxSize { get; set; } = 40;
    }
}
