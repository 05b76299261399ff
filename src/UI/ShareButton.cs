/*
 * UI button that shares a capture of a screen region. The Action3 input starts the game's
 * screen-capture-and-share coroutine. The button icon hides when a capture-before event arrives
 * and comes back on the capture-after event, but only if the button's own object is still active.
 * It joins the event bus through the EventHandler subscribe and unsubscribe overrides, and all the
 * UI references are expected to be set on the prefab.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using BRIREVAN.UI;

namespace BRIREVAN.UI
{
    public class ShareButton : BRIREVAN.Events.EventHandler
    {
        // Properties
        public GameObject screenCaptureRegion;
        /// <summary>
        /// Switched off and on around each capture; the capture handlers dereference it without a
        /// null check.
        /// </summary>
        public Image buttonIcon;

        /// <summary>
        /// spriteAndroid and spriteIOS are only checked for presence in Awake and are not used
        /// elsewhere in this class.
        /// </summary>
        public Sprite spriteAndroid;
        public Sprite spriteIOS;

        public ShareButton()
        {
           
        }

        /// <summary>
        /// Missing references are only logged; the component stays enabled, so the handlers below
        /// still run and use them.
        /// </summary>
        private void Awake()
        {
            Log.Debug(String.Format("ShareButton.Awake()"));
            if (screenCaptureRegion == null || buttonIcon == null || spriteAndroid == null || spriteIOS == null)
            {
                Log.Error(String.Format("ShareButton.Awake() missing prefab references"));
                return;
            }
        }

        public override void SubscribeEvents()
        {
            Log.Debug(String.Format("ShareButton.SubscribeEvents()"));

            Events.AddListener<ScreenCaptureBeforeEvent>(OnScreenCaptureBefore);
            Events.AddListener<ScreenCaptureAfterEvent>(OnScreenCaptureAfter);
            Events.AddListener<InputActionEvent>(OnInputAction);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug(String.Format("ShareButton.UnsubscribeEvents()"));

            Events.RemoveListener<ScreenCaptureBeforeEvent>(OnScreenCaptureBefore);
            Events.RemoveListener<ScreenCaptureAfterEvent>(OnScreenCaptureAfter);
            Events.RemoveListener<InputActionEvent>(OnInputAction);
        }

        private void OnInputAction(InputActionEvent e)
        {
            Log.Verbose(String.Format("ShareButton.OnInputAction({0})", e));

            // Only Action3 triggers a share; every other input action is ignored.
            if (e.InputAction == InputAction.Action3)
            {
                OnShare();
            }
        }

        private void OnScreenCaptureBefore(ScreenCaptureBeforeEvent e)
        {
            Log.Debug(String.Format("ShareButton.OnScreenCaptureBefore({0})", e));

            // NOTE: Hide everything before taking the screenshot
            buttonIcon.gameObject.SetActive(false);
        }

        private void OnScreenCaptureAfter(ScreenCaptureAfterEvent e)
        {
            Log.Debug(String.Format("ShareButton.OnScreenCaptureAfter({0})", e));

            // activeSelf checks only this object's own flag, so if the button was deactivated
            // during the capture, the icon stays hidden.
            if (gameObject.activeSelf)
            {
                buttonIcon.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The share coroutine runs on this component, so it stops if this object is deactivated or
        /// destroyed before it finishes.
        /// </summary>
        public virtual void OnShare()
        {
            Log.Debug(String.Format("LevelUpScreen.OnShare() Campaign.Level.Number={0}", Game.Campaign.Level.Number));

            // Share the score
            StartCoroutine(Game.ShareScreenCapture(screenCaptureRegion, null));
        }
    }
}
