// Stand-in for UnityEngine.UI's Selectable and Navigation (Unity engine, not served by any registry): interactable state and keyboard-navigation mode.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode
        {
            None = 0,
            Automatic = 3,
        }

        public Mode mode { get; set; }

        public static Navigation defaultNavigation
        {
            get { return new Navigation { mode = Mode.Automatic }; }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        public Navigation navigation { get; } = Navigation.defaultNavigation;

        /// <summary>
        /// interactable, and no enabled CanvasGroup on it or above it (up to one that ignores its
        /// parent groups) blocks interaction, as in Unity.
        /// </summary>
        public virtual bool IsInteractable()
        {
            if (!interactable)
                return false;
            foreach (var group in GetComponentsInParent<CanvasGroup>(true))
            {
                if (!group.enabled)
                    continue;
                if (!group.interactable)
                    return false;
                if (group.ignoreParentGroups)
                    break;
            }
            return true;
        }
    }
}
