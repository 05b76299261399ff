/*
 * Shows and edits two control settings, Y-axis inversion and mouse scroll sensitivity. On enable,
 * the toggle and slider are loaded from Game. Each callback writes its new value back to Game and
 * immediately saves the settings through Game.SaveSettings.
 */
using BRIREVAN.Events;
using BRIREVAN.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.Screens
{
    public class ControlsScreen : BRIREVAN.UI.Screen
    {
        // ------------------------------------------------------------------
        // Member variables
        // ------------------------------------------------------------------

        // Assign in inspector

        public Toggle checkboxInvertYAxis;
        public Slider sliderMouseScroll;

        // ------------------------------------------------------------------
        #region MONOBEHAVIOUR METHODS
        // ------------------------------------------------------------------
        // ------------------------------------------------------------------
        // ------------------------------------------------------------------

        protected override void OnEnable()
        {
            Log.Debug(string.Format("ControlsScreen.OnEnable() this={0}", this));
            base.OnEnable();

            // Assigning isOn and value here can fire the controls' change events. If the callbacks
            // are wired to those events, each assignment that actually changes a value also
            // triggers a save.
            checkboxInvertYAxis.isOn = Game.InvertYAxis;
            sliderMouseScroll.value = Game.ApplicationSettings.MouseScrollSensitivity;

        }



        #endregion
        // ------------------------------------------------------------------
        #region UI CALLBACKS
        // ------------------------------------------------------------------

        public void OnInvertYAxis()
        {
            Log.Debug(string.Format("ControlsScreen.OnInvertYAxis()"));
            Game.InvertYAxis = checkboxInvertYAxis.isOn;
            Save();
        }

        public void OnSlideMouseScroll(Slider slider)
        {
            Log.Debug(string.Format("ControlsScreen.OnSlideMouseScroll() slider.Value={0}",
                                    slider.value));
            // The slider value is stored as-is with no scaling, so its range is set by the
            // slider's minimum and maximum.
            Game.ApplicationSettings.MouseScrollSensitivity = slider.value;
            Save();

        }
        #endregion
        // ------------------------------------------------------------------



        // ------------------------------------------------------------------
        #region PRIVATE METHODS
        // ------------------------------------------------------------------
        public void Save()
        {
            Log.Debug(string.Format("ControlsScreen.Save()"));
            // This runs on every change, so dragging the slider saves once per value change rather
            // than once when the screen closes.
            Game.SaveSettings();
        }


        #endregion
    }
}
