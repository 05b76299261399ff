/*
 * Shows or hides the Image on this GameObject as an input-prompt badge, using the sprite that
 * matches the current input device. OnEnable caches the Image, runs the base enable step and then
 * picks a badge from the current Game.InputMode. Input-mode changes re-run that choice, and select
 * or deselect events for the linked Selectable re-run it or hide the badge. ConfigureInputMode
 * maps the mode and Game.ControllerKind to one UIBadges set in Product.Instance.Theme.
 * ApplyControllerBadges maps badgeKind to one Image in that set, and AssignAttributes copies its
 * sprite and enables the Image, or disables it when given null.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using BRIREVAN.Events.UI;
using BRIREVAN.Events;
using BRIREVAN.Products;

namespace BRIREVAN.Themes
{
    /// <summary>
    /// UIBadgeTheme assigns a UIBadge based on sibling Selectable.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class UIBadgeTheme : EventHandler, ITheme
    {
        /// <summary>
        /// Chooses which field of a UIBadges set is copied; None leaves the Image exactly as it is,
        /// neither shown nor hidden.
        /// </summary>
        public UIBadgeKind badgeKind;
        /// <summary>
        /// When assigned, the badge is shown only while this Selectable's GameObject is the
        /// EventSystem's current selection, and select or deselect events for other selectables are
        /// ignored. When null, those events are ignored and the badge follows the input mode alone.
        /// </summary>
        public Selectable selectable;

        /// <summary>
        /// Cached once in OnEnable; while it is null, ApplyControllerBadges never assigns a sprite.
        /// </summary>
        private Image image;

        #region setup

        /// <summary>
        /// Called when the script instance is being loaded.
        /// </summary>
        /// <remarks>
        /// See Unity Execution Order diagram
        /// <a href="https://unity3d.com/learn/tutorials/topics/scripting/order-execution-and-default-values">Execution Order of Event Functions</a>
        /// </remarks>
        protected override void OnEnable()
        {
            Log.Verbose($"UIBadgeKind.OnEnable()");

            // Looked up only on the first enable; RequireComponent normally guarantees an Image,
            // so the warning covers a component that was removed.
            if (image == null)
            {
                image = GetComponent<Image>();
                if (image == null)
                {
                    Log.Warning($"UIBadgeTheme.Apply() image is null for name={name}");
                }
            }

            base.OnEnable();
            // No mode is passed, so the badge is chosen from Game.InputMode at enable time rather
            // than waiting for the next InputModeChangeEvent.
            ConfigureInputMode();
        }

        #endregion

        #region events

        /// <summary>
        /// Override to subscribe events
        /// </summary>
        public override void SubscribeEvents()
        {
            Log.Verbose($"UIBadgeTheme.SubscribeEvents()");
            // All three handlers are removed in UnsubscribeEvents; any listener added here must be
            // removed there as well.
            Events.AddListener<InputModeChangeEvent>(OnInputModeChange);
            Events.AddListener<SelectEvent>(OnSelect);
            Events.AddListener<DeselectEvent>(OnDeselect);
        }

        /// <summary>
        /// Override to unsubscribe events
        /// </summary>
        public override void UnsubscribeEvents()
        {
            Log.Verbose($"UIBadgeTheme.UnsubscribeEvents()");
            Events.RemoveListener<InputModeChangeEvent>(OnInputModeChange);
            Events.RemoveListener<SelectEvent>(OnSelect);
            Events.RemoveListener<DeselectEvent>(OnDeselect);
        }

        /// <summary>
        /// event handler for select events
        /// </summary>
        public virtual void OnSelect(SelectEvent e)
        {
            Log.Verbose($"UIBadgeTheme.OnSelect({e})");

            // Compares by reference, so only events for the exact Selectable assigned above take
            // effect.
            if (selectable != null && e.Selectable == selectable)
            {
                // Re-evaluates from the current Game.InputMode, so selecting in Mouse mode still
                // leaves the badge hidden.
                ConfigureInputMode();
            }
        }

        /// <summary>
        /// event handler for deselect events
        /// </summary>
        public virtual void OnDeselect(DeselectEvent e)
        {
            if (selectable != null && e.Selectable == selectable)
            {
                // Hides the badge directly, whatever the input mode.
                AssignAttributes(null);
            }
        }
        #endregion

        #region implementation

        protected virtual void OnInputModeChange(InputModeChangeEvent e)
        {
            Log.Verbose($"UIBadgeTheme.OnInputModeChange({e})");

            // Uses the mode carried by the event, not Game.InputMode, which may not reflect the
            // change yet when the event is handled.
            ConfigureInputMode(e.InputMode);
        }

        /// <summary>
        /// Configure the UIBadgeKind image sprite using the Theme badge image templates
        /// </summary>
        /// <remarks> badg image changes when switching inputMode (ex keyboard to controller) </remarks>
        protected virtual void ConfigureInputMode(InputMode mode = InputMode.None)
        {
            Log.Verbose($"UIBadgeTheme.ConfigureInputMode(inputMode: {mode})");

            // None means "use the game's current mode". If Game is null the mode stays None and
            // reaches the default branch, which then changes nothing.
            if (mode == InputMode.None && Game != null)
            {
                mode = Game.InputMode;
            }

            switch (mode)
            {
                case InputMode.Mouse:
                {
                    // Mouse input needs no prompt, so the badge is hidden.
                    AssignAttributes(null);
                    break;
                }
                case InputMode.Keyboard:
                {
                    ApplyControllerBadges(Product.Instance.Theme.badgesKeyboard);
                    break;
                }
                case InputMode.Controller:
                {
                    // The controller kind decides the set. For example, a PS3 pad picks
                    // badgesPS4Controller, and a kind not listed below picks
                    // badgesXboxOneController.
                    switch (Game.ControllerKind)
                    {
                        case ControllerKind.AppleTV:
                        {
                            ApplyControllerBadges(Product.Instance.Theme.badgesAppleTVController);
                            break;
                        }
                        case ControllerKind.MFi:
                        {
                            ApplyControllerBadges(Product.Instance.Theme.badgesMFiController);
                            break;
                        }
                        case ControllerKind.PS3:
                        case ControllerKind.PS4:
                        {
                            ApplyControllerBadges(Product.Instance.Theme.badgesPS4Controller);
                            break;
                        }
                        case ControllerKind.Xbox360:
                        {
                            ApplyControllerBadges(Product.Instance.Theme.badges360Controller);
                            break;
                        }
                        default:
                        {
                            ApplyControllerBadges(Product.Instance.Theme.badgesXboxOneController);
                            break;
                        }
                    }

                    break;
                }
                default:
                {
                    // In IDE Game can be null on object enable
                    if (Game != null)
                    {
                        // An unexpected mode with a Game present hides the badge and logs an
                        // error.
                        AssignAttributes(null);
                        Log.Error($"UIBadgeTheme.ConfigureInputMode(inputMode: {mode}) unexpected InputMode");
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Apply the UIBadgeKind image template
        /// </summary>
        /// <remarks>This should only happen when the game is initialized and during testing </remarks>
        public virtual void Apply()
        {
            // Passing None makes ConfigureInputMode read Game.InputMode.
            ConfigureInputMode(/*inputMode:*/ InputMode.None);
        }

        /// <summary>
        /// Apply the UIBadgeKind image template
        /// </summary>
        /// <remarks> badge image changes each time a SelectableController.Segue/Select/Deselect event is dispatched  </remarks>
        public virtual void ApplyControllerBadges(Theme.UIBadges badges)
        {
            Log.Debug($"UIBadgeTheme.ApplyControllerBadges(badges: {badges})");

            // In the Editor, a game object can have both SelectableController and UIBadgeKind components
            // SelectableController Events are sent to both components, BUT Selectable event sender does not distinguish between the two components
            // To fix this problem, we check if the selectable is indeed the current selectable of the EventSystem, and deselect the current badge
            if (selectable != null && EventSystem.current != null && selectable.gameObject != EventSystem.current.currentSelectedGameObject)
            {
                Log.Debug($"UIBadgeTheme.ApplyControllerBadges(badges: {badges}) selectable {selectable} is not the currentSelectedGameObject={EventSystem.current.currentSelectedGameObject}, removing badge", selectable.gameObject);
                // Another object is selected, so the badge is hidden. This check runs before the
                // image and theme checks, and it is skipped when selectable or EventSystem.current
                // is null.
                AssignAttributes(null);
            }
            else if (image != null && Product.Instance != null && Product.Instance.Theme != null)
            {
                switch (badgeKind)
                {
                    // UIBadgeKind.None changes nothing, so an Image already shown stays shown.
                    case UIBadgeKind.None:
                    {
                        // intentionall blank
                        break;
                    }
                    case UIBadgeKind.Menu:
                    {
                        AssignAttributes(badges.badgeMenu);
                        break;
                    }
                    case UIBadgeKind.Action1:
                    {
                        AssignAttributes(badges.badgeAction1);
                        break;
                    }
                    case UIBadgeKind.Action2:
                    {
                        AssignAttributes(badges.badgeAction2);
                        break;
                    }
                    case UIBadgeKind.Action3:
                    {
                        AssignAttributes(badges.badgeAction3);
                        break;
                    }
                    case UIBadgeKind.Action4:
                    {
                        AssignAttributes(badges.badgeAction4);
                        break;
                    }
                    case UIBadgeKind.Action5:
                    {
                        AssignAttributes(badges.badgeAction5);
                        break;
                    }
                    case UIBadgeKind.Action6:
                    {
                        AssignAttributes(badges.badgeAction6);
                        break;
                    }
                    case UIBadgeKind.Horizontal:
                    {
                        AssignAttributes(badges.badgeHorizontal);
                        break;
                    }
                    case UIBadgeKind.Vertical:
                    {
                        AssignAttributes(badges.badgeVertical);
                        break;
                    }
                    case UIBadgeKind.Horizontal2:
                    {
                        AssignAttributes(badges.badgeHorizontal2);
                        break;
                    }
                    case UIBadgeKind.Horizontal2Negative:
                    {
                        AssignAttributes(badges.badgeHorizontal2Negative);
                        break;
                    }
                    default:
                    {
                        // A badgeKind value not handled above is only logged, and the Image keeps
                        // its current sprite and visibility.
                        Log.Error($"UIBadgeTheme.Apply() Unknown badgeKind={badgeKind}");
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A null template hides the Image. Otherwise only the sprite is copied and the Image is
        /// enabled. Size, color and material stay as set on this object.
        /// </summary>
        private void AssignAttributes(Image template)
        {
            Log.Verbose($"UIBadgeTheme.AssignAttributes(template: {template})");

            if (template == null)
            {
                // The null check is needed only here. A non-null template arrives only through
                // ApplyControllerBadges' branch that already requires image to be non-null.
                if (image != null)
                {
                    image.enabled = false;
                }

                return;
            }

            // Each property is written only when it differs, so repeated calls with the same
            // template leave the Image untouched.
            if (image.sprite != template.sprite)
            {
                image.sprite = template.sprite;
            }

            if (!image.enabled)
            {
                image.enabled = true;
            }
        }

        #endregion

        /// <summary>
        /// Script friendly description.
        /// </summary>
        public override string ToString()
        {
            // Adds nothing to the base description.
            return string.Format("{0}", base.ToString());
        }
    }
}
