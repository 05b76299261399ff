/*
 * Keeps UI panels in step with the game's input mode and moves keyboard or controller focus inside
 * them. SubscribeEvents registers OnInputModeChange for InputModeChangeEvent, and
 * UnsubscribeEvents removes it, so the two are meant to be called in pairs. Each event passes its
 * mode to the overridable ConfigureInputMode. The static helpers are used together:
 * FindFirstEnabledSelectable picks a target under a container, and SetSelected hands it to the
 * current EventSystem.
 */
using System;

using UnityEngine.UI;
using Events = BRIREVAN.Events;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BRIREVAN.UI {
    public class UIContainer : Events.EventHandler {

        protected InputMode inputMode;

        public UIContainer() :
            base() {
        }

        public override void SubscribeEvents() {
            Log.Debug(string.Format("UIContainer.SubscribeEvents()"));

            Events.AddListener<Events.InputModeChangeEvent>(OnInputModeChange);
        }

        public override void UnsubscribeEvents() {
            Log.Debug(string.Format("UIContainer.UnsubscribeEvents()"));

            Events.RemoveListener<Events.InputModeChangeEvent>(OnInputModeChange);
        }

        protected virtual void OnInputModeChange(Events.InputModeChangeEvent e) {
            Log.Debug(string.Format("UIContainer.OnInputModeChange({0})", e));
            ConfigureInputMode(e.InputMode);
        }

        /// <summary>
        /// Returns mode unchanged unless it is None, in which case it falls back to Game.InputMode
        /// when Game exists; with no Game the result stays None. The inputMode field is only logged
        /// here.
        /// </summary>
        protected virtual InputMode ConfigureInputMode(InputMode mode = InputMode.None) {
            Log.Debug(string.Format("UIContainer.ConfigureInputMode(inputMode {0})", inputMode));
            if(mode == InputMode.None && Game != null) {
                mode = Game.InputMode;
            }
            return mode;
        }

        /// <summary>
        /// Makes two passes over every Selectable child. The true argument includes inactive ones,
        /// but isActiveAndEnabled then filters them out. A candidate must also be interactable and
        /// have a navigation mode other than None. Returns null when none qualify.
        /// </summary>
        public static GameObject FindFirstEnabledSelectable(GameObject container) {
            Log.Verbose(string.Format("UIContainer.FindFirstEnabledSelectable(container: {0}) for UIContainer.SetSelected()", container));
            GameObject go = null;
            var Selectables = container.GetComponentsInChildren<Selectable>(true);

            // The first pass keeps the current selection if it is an eligible child, so refreshing
            // focus does not jump away from it.
            if(EventSystem.current != null) {
                foreach(var selectable in Selectables) {
                    if(selectable.isActiveAndEnabled && selectable.IsInteractable()) {
                        if(selectable.navigation.mode != Navigation.Mode.None
                        && selectable.gameObject == EventSystem.current.currentSelectedGameObject) {
                            go = selectable.gameObject;
                            Log.Verbose(string.Format("UIContainer.FindFirstEnabledSelectable(container: {0}) for UIContainer.SetSelected() A found go {1}", container, go), go);
                            break;
                        }
                    }
                }
            }
            // Otherwise takes the first eligible child in hierarchy order.
            if(go == null) {
                foreach(var selectable in Selectables) {
                    if(selectable.isActiveAndEnabled && selectable.IsInteractable()) {
                        if(selectable.navigation.mode != Navigation.Mode.None) {
                            go = selectable.gameObject;
                            Log.Verbose(string.Format("UIContainer.FindFirstEnabledSelectable(container: {0}) for UIContainer.SetSelected() B found go {1}", container, go), go);
                            break;
                        }
                    }
                }
            }
            return go;
        }
        /// <summary>
        /// A call to this to give focus to our first UI element
        /// </summary>
        public static void SetSelected(GameObject go) {
            if(EventSystem.current != null) {
                Log.Debug(string.Format("UIContainer.SetSelected(go: {0}), EventSystem.current.currentSelectedGameObject {1}", go, EventSystem.current.currentSelectedGameObject), go);
                EventSystem.current.SetSelectedGameObject(go); // we can also select an inactive element
            } else { // but on mouse mode we have to cancel our selection 
                return;
            }
            // In mouse mode the selection is cleared straight after being set, so nothing stays
            // focused; other modes keep go selected.
            if(Singleton<GameManager>.Instance.InputMode != InputMode.Mouse) return;
            Log.Verbose(string.Format("UIContainer.SetSelected(go: {0}) unselecting current due to mode {1}", go, Singleton<GameManager>.Instance.InputMode));
            EventSystem.current.SetSelectedGameObject(null); // so it hide if not on highlighed
        }
    }
}
