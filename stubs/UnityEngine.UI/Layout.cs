// Stand-in for UnityEngine.UI's layout components (Unity engine, not served by any registry): they hold their settings; nothing is drawn, so layout only runs the input passes.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour, ILayoutElement
    {
        public virtual float minHeight { get; set; } = -1;
        public virtual float preferredWidth { get; set; } = -1;
        public virtual float preferredHeight { get; set; } = -1;

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement
    {
        public RectOffset padding { get; } = new RectOffset();

        protected RectTransform rectTransform
        {
            get { return GetComponent<RectTransform>(); }
        }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; } = Vector2.zero;
    }

    public static class LayoutRebuilder
    {
        /// <summary>Runs the layout input passes of the layout components on rect's object.</summary>
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null)
                return;
            foreach (var component in rect.GetComponents<Component>())
            {
                if (component is ILayoutElement element && component is Behaviour behaviour && behaviour.isActiveAndEnabled)
                {
                    element.CalculateLayoutInputHorizontal();
                    element.CalculateLayoutInputVertical();
                }
            }
        }
    }
}
