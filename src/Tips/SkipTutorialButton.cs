using UnityEngine;
using BRIREVAN.Events;

namespace BRIREVAN.Tips
{
    /// <summary>
    /// The tutorial's "Don't show" button: shown and hidden as BoardHint asks, its click skips the
    /// tutorial for good.
    /// </summary>
    public class SkipTutorialButton : EventHandler
    {
        public GameObject button;

        public override void SubscribeEvents()
        {
            Events.AddListener<SkipTutorialCommandEvent>(OnSkipTutorialCommand);
        }

        public override void UnsubscribeEvents()
        {
            Events.RemoveListener<SkipTutorialCommandEvent>(OnSkipTutorialCommand);
        }

        protected virtual void OnSkipTutorialCommand(SkipTutorialCommandEvent e)
        {
            if (!e.Handled && e.Command != SkipTutorialCommand.SkipTutorial)
            {
                button.SetActive(e.Command == SkipTutorialCommand.ShowButton);
            }
        }

        public void OnSkipTutorial()
        {
            Events.Raise(new SkipTutorialCommandEvent() { Handled = false, Command = SkipTutorialCommand.SkipTutorial });
        }
    }
}
