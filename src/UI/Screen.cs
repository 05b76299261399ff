using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using BRIREVAN.Achievements;
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.UI
{
    /// <summary>
    /// Screen class, derive all game screens from this class.
    /// </summary>
    /// https://answers.unity.com/questions/1244163/unity-ui-select-default-button-to-submit-with-cont.html
    /// https://gamedev.stackexchange.com/questions/102223/transition-to-and-from-pause-menu
    /// https://gamedev.stackexchange.com/questions/67422/how-to-implement-a-pause-menu
    /// https://gamedev.stackexchange.com/questions/14570/programmatically-triggering-animator-in-unity
    /// https://gamedev.stackexchange.com/questions/137590/in-unity-how-do-i-animate-a-navigable-ui-main-menu
    /// https://gamedev.stackexchange.com/questions/38253/animating-unity-ui-panels-while-pausing-game
    /// https://learn.unity.com/tutorial/create-a-main-menu#
    [RequireComponent(typeof(Animator))]
    public class Screen : EventHandler
    {
        /// <summary>
        /// Screen background
        /// </summary>
        [System.Serializable]
        public class Background
        {
            public bool overrideTheme;
            public Sprite sprite;
            public Color color = new Color(1, 1, 1, 1);
        }

        /// <summary>
        /// Screen behavior flags, edited in the inspector as a bitmask.
        /// </summary>
        [BitMask(typeof(ScreenFlags))]
        public ScreenFlags Flags;

        /// <summary>
        /// The open animator.
        /// </summary>
        public Animator animator;

        /// <summary>
        /// The screen id.
        /// </summary>
        public ScreenId id;

        /// <summary>
        /// The background.
        /// </summary>
        public Background background;

        /// <summary>
        /// Type of the scene.
        /// </summary>
        public SceneType sceneType;

        /// <summary>
        /// Gets or sets the state of the screen.
        /// </summary>
        /// <value>The state.</value>
        public ScreenState State { get; set; }

        /// <summary>
        /// Gets or sets the selected gameObject.
        /// </summary>
        /// <value>The selected.</value>
        public GameObject Selected { get; set; }

        /// <summary>
        /// Gets the achievements manager.
        /// </summary>
        /// <value>The achievements.</value>
        public AchievementManager Achievements
        {
            get
            {
                return AchievementManager.Instance;
            }
        }

        /// <summary>
        /// Awake this instance.
        /// </summary>
        protected virtual void Awake()
        {
            Log.Verbose($"Screen.Awake()");
            // Only a warning here; ScreenController reads animator without a null check, so
            // opening this screen would still fail.
            if(animator == null)
            {
                Log.Warning($"Screen.Awake() screen animator is not assigned");
            }
        }

        /// <summary>
        /// Subscribe to events.
        /// </summary>
        public override void SubscribeEvents()
        {
            Log.Verbose($"Screen.SubscribeEvents() this={this}");
            Events.AddListener<SelectEvent>(OnSelect);
        }

        /// <summary>
        /// Unsubscribe to events.
        /// </summary>
        public override void UnsubscribeEvents()
        {
            Log.Verbose($"Screen.UnsubscribeEvents() this={this}");
            Events.RemoveListener<SelectEvent>(OnSelect);
        }

        /// <summary>
        /// Invoked when the select event.
        /// </summary>
        protected virtual void OnSelect(SelectEvent e)
        {
            Log.Debug($"Screen.OnSelect({e})");
            // Remembers the last selection only while the screen is Active, so keyboard or
            // controller focus can be restored when it reopens.
            if(State == ScreenState.Active && e.Selectable != null)
            {
                Selected = e.Selectable.gameObject;
            }
        }

        /// <summary>
        /// Open the specified screenName.
        /// </summary>
        /// <param name="screenName">Screen name.</param>
        public void OpenScreen(string screenName)
        {
            Log.Debug($"Screen.OpenScreen(screenName: {screenName})");
            // The name must match a ScreenId member exactly, case included, so it can be wired
            // from a UI button that passes a string.
            if(System.Enum.IsDefined(typeof(ScreenId), screenName))
            {
                var screenId = (ScreenId)System.Enum.Parse(typeof(ScreenId), screenName);
                Log.Debug($"Screen.GetLocalizationKey(screenId: {screenName}) found screenId={screenId}");
                this.Events.Raise(new MenuOpenEvent() { ScreenId = screenId });
            }
            else
            {
                Log.Error($"Screen.OpenScreen(screenId: {screenName}) ScreenId not found");
            }
        }

        /// <summary>
        /// Displays an structure, population of model.
        /// </summary>
        public override string ToString()
        {
            return $"{base.ToString()}, Id {id}, Selected {Selected}";
        }
    }
}
