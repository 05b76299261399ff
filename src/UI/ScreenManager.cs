using BRIREVAN.Events;
using BRIREVAN.Events.UI;

namespace BRIREVAN.UI
{
    /// <summary>
    /// The root of the "ScreenManager" scene, which MenuManager loads additively when a screen
    /// opens and unloads again when the home scene opens. It holds the ScreenController whose
    /// children are the screens, and announces itself with ScreenManagerEnableEvent and
    /// ScreenManagerDisableEvent.
    /// </summary>
    public class ScreenManager : BehaviourBase
    {
        /// <summary>
        /// The controller that opens and closes the screens.
        /// </summary>
        public ScreenController screenController;

        /// <summary>
        /// Instance
        /// </summary>
        private static ScreenManager instance = null;

        /// <summary>
        /// Set on Awake, otherwise found with FindObjectOfType and cached. Null when there is no
        /// ScreenManager, or once it has been destroyed.
        /// </summary>
        public static ScreenManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = (ScreenManager) FindObjectOfType(typeof(ScreenManager));
                }
                return instance;
            }
        }

        /// <summary>
        /// True while a ScreenManager is active, that is while menu screens are shown over the
        /// game; the board and the AI hold their input meanwhile.
        /// </summary>
        public static bool IsOpen
        {
            get { return Instance != null && Instance.isActiveAndEnabled; }
        }

        private void Awake()
        {
            Log.Debug($"ScreenManager.Awake()");
            instance = this;
            if (screenController == null)
            {
                screenController = GetComponentInChildren<ScreenController>();
            }
        }

        private void OnEnable()
        {
            Log.Debug($"ScreenManager.OnEnable()");
            Events.Raise(new ScreenManagerEnableEvent() { ScreenManager = this });
        }

        private void OnDisable()
        {
            Log.Debug($"ScreenManager.OnDisable()");
            Events.Raise(new ScreenManagerDisableEvent() { ScreenManager = this });
        }
    }
}
