/*
 * Lets the player set music, ambient and sound-effect volume with three sliders, mapping slider
 * positions to volumes through a power curve. On enable the sliders are set from AudioManager's
 * current volumes through the inverse curve, and the dirty flags are cleared. Each slider callback
 * writes its scaled volume straight to AudioManager and marks its channel dirty. The music
 * callback also starts or stops playback around a small threshold. On disable, any changes are
 * saved with a single AudioManager.Save call, unless the application is quitting.
 */
using System;
using BRIREVAN.Events;
using BRIREVAN.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.Screens
{
    public class AudioScreen : BRIREVAN.UI.Screen
    {
        // ------------------------------------------------------------------
        // Enums
        // ------------------------------------------------------------------
        [Flags]
        private enum AudioFlags
        {
            /// <summary>
            /// The values are distinct powers of two, so one field can record any combination of
            /// changed channels.
            /// </summary>
            VolumeMusic = 1,
            VolumeAmbient = 2,
            VolumeSFX = 4
        }

        // ------------------------------------------------------------------
        // Constants
        // ------------------------------------------------------------------

        // below this we'll stop the music
        private const float volumeOn = 0.00001f;


        // ------------------------------------------------------------------
        // ------------------------------------------------------------------

        // Assign in inspector

        public Slider sliderMusicVolume;
        public Slider sliderAmbientVolume;
        public Slider sliderSFXVolume;

        // ------------------------------------------------------------------
        // ------------------------------------------------------------------

        private AudioFlags dirtyFlags;

        /// <summary>
        /// Set by OnApplicationQuit, which Unity calls before objects are disabled on quit, so
        /// OnDisable can skip saving during shutdown.
        /// </summary>
        private bool        quitting;

        // scaling for slider values
        private float scalingExp = 2.2f;

        // ------------------------------------------------------------------
        #region MONOBEHAVIOUR METHODS
        // ------------------------------------------------------------------
        // ------------------------------------------------------------------
        // ------------------------------------------------------------------


        protected override void OnEnable()
        {
            base.OnEnable();

            Log.Debug(string.Format("AudioScreen.OnEnable() AudioManager.MusicVolume={0}",
                AudioManager.MusicVolume));

            // UnScaleSlider inverts the curve: a stored volume of 0.25 becomes a slider position
            // of 0.25^(1/2.2), about 0.533.
            sliderMusicVolume.value = UnScaleSlider(AudioManager.MusicVolume);
            sliderAmbientVolume.value = UnScaleSlider(AudioManager.AmbientVolume);
            sliderSFXVolume.value = UnScaleSlider(AudioManager.SfxVolume);
            // This is cleared after the slider assignments, because setting Slider.value can fire
            // onValueChanged and the scroll callbacks. Otherwise channels would be marked dirty
            // when the player changed nothing.
            dirtyFlags = 0;
        }


        // ------------------------------------------------------------------

        private void OnApplicationQuit()
        {
            Log.Debug(string.Format("AudioScreen.OnApplicationQuit()"));
            quitting = true;
        }

        protected override void OnDisable()
        {
            Log.Debug(string.Format("AudioScreen.OnDisable() this={0}", this));

            if (!quitting)
            {
                SaveAudio();
            }
            base.OnDisable();
        }
        #endregion
        // ------------------------------------------------------------------
        #region UTILITY METHODS
        // ------------------------------------------------------------------
        private float ScaleSlider(float value)
        {
            // A slider at 0.5 gives 0.5^2.2, about 0.218, so the lower half of the slider covers
            // only the quietest fifth of the volume range. Positions 0 and 1 map to themselves.
            return (float)Math.Pow(value, scalingExp);
        }

        private float UnScaleSlider(float value)
        {


            // Math.Pow with a negative base and this fractional exponent returns NaN, so stored
            // volumes need to be non-negative.
            return (float)Math.Pow(value, 1f / scalingExp);
        }
        #endregion
        // ------------------------------------------------------------------
        #region UI CALLBACKS
        // ------------------------------------------------------------------


        public void OnScrollMusicVolume(Slider slider)
        {
            float scaledVolume = ScaleSlider(slider.value);

            Log.Debug(string.Format("AudioScreen.OnScrollMusicVolume() slider.Value={0}, scaled volume={1}",
                slider.value,
                scaledVolume));

            // Music starts only when the volume reaches the threshold while nothing is playing,
            // and stops only when it drops below the threshold while playing. Repeated slider
            // events therefore do not restart playback.
            if (scaledVolume >= volumeOn && !AudioManager.musicAudioSource.isPlaying)
            {
                Log.Debug(string.Format("AudioScreen.Save() AudioManager.musicAudioSource.volume={0} calling Play()",
                    AudioManager.musicAudioSource.volume));
                AudioManager.Play(0f);
            }
            else if (scaledVolume < volumeOn && AudioManager.musicAudioSource.isPlaying)
            {
                Log.Debug(string.Format("AudioScreen.Save() AudioManager.musicAudioSource.volume={0} calling Stop()",
                    AudioManager.musicAudioSource.volume));
                AudioManager.Stop();
            }

            // The volume is written after the play or stop decision, and on every event even when
            // playback state did not change.
            AudioManager.MusicVolume = scaledVolume;
            dirtyFlags |= AudioFlags.VolumeMusic;
        }

        public void OnScrollAmbientVolume(Slider slider)
        {
            Log.Debug(string.Format("AudioScreen.OnScrollAmbientVolume() slider.Value={0}",
                slider.value));
            AudioManager.AmbientVolume = ScaleSlider(slider.value);
            dirtyFlags |= AudioFlags.VolumeAmbient;
        }

        public void OnScrollSFXVolume(Slider slider)
        {
            Log.Debug(string.Format("AudioScreen.OnScrollSFXVolume() slider.Value={0}",
                slider.value));

            AudioManager.SfxVolume = ScaleSlider(slider.value);
            dirtyFlags |= AudioFlags.VolumeSFX;
        }


        #endregion


        // ------------------------------------------------------------------
        #region PRIVATE METHODS
        // ------------------------------------------------------------------

        public void SaveAudio()
        {
            // Callbacks only set flags, so any number of slider moves costs at most one save, and
            // nothing is written when no flag is set.
            if (dirtyFlags == 0)
            {
                // no values changed
                return;
            }


            Log.Debug(string.Format("AudioScreen.SaveAudio()"));
            AudioManager.Save();
            // Clearing the flags means a second call with no new changes returns early.
            dirtyFlags = 0;
        }
        #endregion
    }
}
