/*
 * Video options screen that stages quality, fullscreen, vsync and resolution choices and applies
 * them only in Save. OnEnable rebuilds both dropdowns from Unity's quality names and the monitor's
 * mode list. It then loads the live state into the controls, selects the current resolution and
 * disables Apply. Each control callback returns early until that setup has completed once; after
 * that, it enables Apply when its value differs from the live setting. Save, which the Action3
 * input also calls, applies resolution, quality and vsync in that order, then stores the result
 * under the Video setting.
 */
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using BRIREVAN.Localization;
using BRIREVAN.UI;
using BRIREVAN.Video;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.Screens
{
    public class VideoScreen : BRIREVAN.UI.Screen
    {
        public TMP_Dropdown dropdownQuality;
        public Toggle checkboxFullscreen;
        public Toggle checkboxVSync;
        public TMP_Dropdown dropdownResolution;

        public SelectableController buttonApply;


        /// <summary>
        /// Sorted by width, then height. Option i of dropdownResolution describes
        /// videoResolutions[i]; OnResolution and SetSelectedResolution rely on this.
        /// </summary>
        private List<VideoResolution> videoResolutions;
        /// <summary>
        /// The staged choice, which can differ from the actual screen resolution until Save runs.
        /// </summary>
        private VideoResolution selectedResolution;
        /// <summary>
        /// False until the first OnEnable finishes. While it is false, the callbacks return early,
        /// so the values OnEnable assigns do not enable Apply.
        /// </summary>
        private bool initialized;

        //---------------------------------------------------
        public bool Vsync
        {
            // Reads true for any nonzero vSyncCount. Writing true sets vSyncCount to 1 and false
            // sets it to 0.
            get { return this.GetVsync(); }
            set { this.SetVsync(value); }
        }
        //---------------------------------------------------
        public VideoResolution SelectedResolution
        {
            get { return this.GetSelectedResolution(); }
            set { this.SetSelectedResolution(value); }
        }
        //---------------------------------------------------
        public override void SubscribeEvents()
        {
            Log.Debug(string.Format("VideoScreen.SubscribeEvents()"));
            base.SubscribeEvents();
            Events.AddListener<InputActionEvent>(OnInputAction);
        }
        //---------------------------------------------------
        public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("VideoScreen.UnsubscribeEvents()"));
            base.UnsubscribeEvents();

            Events.RemoveListener<InputActionEvent>(OnInputAction);
        }
        //---------------------------------------------------
        private void OnInputAction(InputActionEvent e)
        {
            Log.Verbose(string.Format("VideoScreen.OnInputAction({0})", e));

            // Action3 saves the staged settings.
            switch (e.InputAction)
            {
                case InputAction.East://Menu back
                    break;
                case InputAction.West://Menu back
                    break;
                case InputAction.Action3://Save
                    Save();
                    break;
            }
        }
        //---------------------------------------------------
        protected override void OnEnable()
        {
            Log.Debug(string.Format("VideoScreen.OnEnable() this={0}", this));
            base.OnEnable();

            // Options are rebuilt on each enable in QualitySettings.names order. Each label is
            // "[prefix] SUFFIX". The suffix is the localized VideoPreset<name> text in upper case
            // or, when that lookup returns null, the raw quality name in upper case. Example: a
            // level named Fast with no entry gives "[prefix] FAST".
            dropdownQuality.options.Clear();

            string prefixText = LocalizedTextIO.Text("VideoPreset", "preset", true).Text;

            foreach (string s in QualitySettings.names)
            {
                string key = string.Format("VideoPreset{0}", s);
                LocalizedText text = LocalizedTextIO.Text(key, null, true);

                string suffixText;
                if (text != null)
                {
                    suffixText = text.Text.ToUpper();
                }
                else
                {
                    suffixText = s.ToUpper();
                }

                string option = string.Format("[{0}] {1}", prefixText, suffixText);
                dropdownQuality.options.Add(new TMP_Dropdown.OptionData(option));
            }

            VideoResolution currentResolution = null;

            // The dropdown index equals Unity's quality level index because options were added in
            // QualitySettings.names order.
            dropdownQuality.value = QualitySettings.GetQualityLevel();
            dropdownQuality.RefreshShownValue();
            checkboxFullscreen.isOn = UnityEngine.Screen.fullScreen;
            checkboxVSync.isOn = QualitySettings.vSyncCount != 0;
            buttonApply.Interactable = false;

            // This monitor resolution is only logged; the match below uses the window size.
            var screenResolution = new VideoResolution(UnityEngine.Screen.currentResolution.width, UnityEngine.Screen.currentResolution.height, UnityEngine.Screen.currentResolution.refreshRate);
            Log.Debug(string.Format("VideoScreen.OnEnable() current screenResolution={0}. NOTE: This is monitor resolution, not Unity screen width/height", screenResolution));

            this.videoResolutions = new List<VideoResolution>();
            foreach (Resolution resolution in UnityEngine.Screen.resolutions)
            {
                VideoResolution videoResolution = new VideoResolution(resolution.width, resolution.height, resolution.refreshRate);
                videoResolutions.Add(videoResolution);
                // An entry matches when its width and height equal Screen.width and Screen.height
                // and its refresh rate equals the monitor's current one. If several entries match,
                // the last one wins.
                if (videoResolution.Width == UnityEngine.Screen.width && videoResolution.Height == UnityEngine.Screen.height)
                {
                    if (videoResolution.RefreshRate == UnityEngine.Screen.currentResolution.refreshRate)
                    {
                        currentResolution = videoResolution;
                    }
                }
            }
            //Force current screen resolution
            if (currentResolution == null)
            {
                // Without a match, such as a 1000x700 window that is not a listed mode, that size
                // is added with the monitor's refresh rate so the dropdown can show it. The insert
                // position does not matter, because the list is sorted next.
                currentResolution = new VideoResolution(UnityEngine.Screen.width, UnityEngine.Screen.height, UnityEngine.Screen.currentResolution.refreshRate);
                this.videoResolutions.Insert(0,currentResolution);
            }
            // OrderBy and ThenBy are stable, so entries with equal size keep their relative order,
            // such as one mode at several refresh rates.
            this.videoResolutions = this.videoResolutions.OrderBy(v => v.Width).ThenBy(v => v.Height).ToList();
            this.dropdownResolution.options.Clear();
            foreach (VideoResolution videoResolution in this.videoResolutions)
            {
                this.dropdownResolution.options.Add(new TMP_Dropdown.OptionData(videoResolution.ToString()));
            }

            // currentResolution is one of the list's own objects, so IndexOf finds it after
            // sorting. This runs before initialized is set, so OnResolution ignores any change
            // event it fires.
            this.SelectedResolution = currentResolution;
            initialized = true;
        }
        //---------------------------------------------------
        public void OnResolution(TMP_Dropdown sender)
        {
            if (!initialized)
            {
                return;
            }
            Log.Debug(string.Format("VideoScreen.OnResolution(sender: {0}) sender.value={1}", sender, sender.value));

            // Values at or past Count are ignored, leaving the staged choice and Apply unchanged.
            if (sender.value < videoResolutions.Count)
            {
                this.selectedResolution = this.videoResolutions[sender.value];
                this.buttonApply.Interactable = true;
            }
        }

        //---------------------------------------------------
        public void OnQuality(TMP_Dropdown sender)
        {
            if (!initialized)
            {
                return;
            }
            Log.Debug(string.Format("VideoScreen.OnQuality(sender: {0}) sender.value={1}", sender, sender.value));
            // Apply is enabled on a difference but is not disabled when the user returns to the
            // live value; only Save disables it.
            if (sender.value != QualitySettings.GetQualityLevel())
            {
                this.buttonApply.Interactable = true;
            }
        }

        //---------------------------------------------------
        public void OnFullscreen(bool value)
        {
            if (!initialized)
            {
                return;
            }
            Log.Debug(string.Format("VideoScreen.OnFullscreen() checkboxFullscreen.isOn={0}", checkboxFullscreen.isOn));
            if (value != UnityEngine.Screen.fullScreen)
            {
                this.buttonApply.Interactable = true;
            }
        }

        //---------------------------------------------------
        public void OnVsync(bool value)
        {
            if (!initialized)
            {
                return;
            }
            Log.Debug(string.Format("VideoScreen.OnVsync() checkboxVSync.isOn={0}, QualitySettings.vSyncCount={1}", checkboxVSync.isOn, QualitySettings.vSyncCount));
            // Vsync reads the live QualitySettings.vSyncCount, not the toggle.
            if (value != Vsync)
            {
                this.buttonApply.Interactable = true;
            }
        }

        //---------------------------------------------------
        public void Save()
        {
            VideoResolution serializedResolution;

            bool fullscreen = checkboxFullscreen.isOn;
            // The stored copy carries refresh rate 0 and the fullscreen flag. Its VSyncCount is
            // filled in after vsync is applied.
            serializedResolution = new VideoResolution(this.SelectedResolution.Width, this.SelectedResolution.Height,0, fullscreen);

            Log.Debug(string.Format("VideoScreen.Save() serializedResolution={0}, fullscreen={1}, checkboxFullscreen.isOn={2}", 
                serializedResolution, 
                serializedResolution.Fullscreen,
                checkboxFullscreen.isOn));

            // Unity applies the resolution change at the end of the frame, not during this call.
            UnityEngine.Screen.SetResolution(this.SelectedResolution.Width, SelectedResolution.Height, serializedResolution.Fullscreen);
            // Quality is set before vsync because a quality level carries its own vSyncCount; the
            // reverse order would let the preset overwrite the toggle's choice. The true argument
            // also applies expensive changes such as anti-aliasing.
            QualitySettings.SetQualityLevel(dropdownQuality.value, true);
            this.Vsync = checkboxVSync.isOn;
            // Read back after both steps, so the saved count is the one now in effect.
            serializedResolution.VSyncCount = QualitySettings.vSyncCount;
            this.buttonApply.Interactable = false;

            // The Serialize(true) output is written under SettingsKey.Video, and Settings.Save
            // persists it.
            string resolutionString = serializedResolution.Serialize(true);
            Settings.SetString(SettingsKey.Video, resolutionString);
            Settings.Save();
        }
        //---------------------------------------------------
        private VideoResolution GetSelectedResolution()
        {
            return selectedResolution;
        }
        //---------------------------------------------------
        private void SetSelectedResolution(VideoResolution value)
        {
            // A null value is ignored. A value not in the list is still stored as the selection
            // while the dropdown keeps its current index, so the two can disagree.
            if (value != null)
            {
                int indexOf = this.videoResolutions.IndexOf(value);
                selectedResolution = value;
                if (indexOf > -1)
                {
                    this.dropdownResolution.value = this.videoResolutions.IndexOf(value);
                }
            }
        }
        //---------------------------------------------------
        private bool GetVsync()
        {
            return QualitySettings.vSyncCount != 0;
        }
        //---------------------------------------------------
        private void SetVsync(bool value)
        {
            if (value)
            {
                QualitySettings.vSyncCount = 1;
            }
            else
            {
                QualitySettings.vSyncCount = 0;
            }
        }
    }
}
