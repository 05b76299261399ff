namespace BRIREVAN.Audio
{
    using System.Collections;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using UnityEngine;

    /// <summary>
    /// Component of the product prefab "AudioManager". It plays the music and keeps the music,
    /// ambient and sound effect volumes, which Save stores in the "Audio" settings entry and Awake
    /// restores.
    /// </summary>
    public class AudioManager : BehaviourBase
    {
        private const string SettingsName = "Audio";

        /// <summary>
        /// The source that plays the music. Set in inspector.
        /// </summary>
        public AudioSource musicAudioSource;

        /// <summary>
        /// The music volume is the music source's volume.
        /// </summary>
        public float MusicVolume
        {
            get { return musicAudioSource.volume; }
            set { musicAudioSource.volume = value; }
        }

        public float AmbientVolume { get; set; } = 1f;

        public float SfxVolume { get; set; } = 1f;

        private void Awake()
        {
            Log.Debug($"AudioManager.Awake()");
            Load();
        }

        /// <summary>
        /// Starts the music after delay seconds.
        /// </summary>
        public void Play(float delay)
        {
            Log.Debug($"AudioManager.Play(delay: {delay})");
            if (delay > 0f)
            {
                StartCoroutine(PlayDelayed(delay));
            }
            else
            {
                musicAudioSource.Play();
            }
        }

        private IEnumerator PlayDelayed(float delay)
        {
            yield return WaitFor.Seconds(delay);
            musicAudioSource.Play();
        }

        /// <summary>
        /// Stops the music.
        /// </summary>
        public void Stop()
        {
            Log.Debug($"AudioManager.Stop()");
            musicAudioSource.Stop();
        }

        /// <summary>
        /// Stores the three volumes in the settings and writes them out.
        /// </summary>
        public void Save()
        {
            var json = JsonConvert.SerializeObject(new { musicVolume = MusicVolume, ambientVolume = AmbientVolume, sfxVolume = SfxVolume });
            Log.Debug($"AudioManager.Save() {json}");
            Settings.SetString(SettingsName, json);
            Settings.Save();
        }

        /// <summary>
        /// Restores the stored volumes; a missing or bad entry keeps the current ones. A volume
        /// left out of the entry is 0, the default the settings JSON omits.
        /// </summary>
        private void Load()
        {
            var json = Settings.GetString(SettingsName);
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            try
            {
                var data = JObject.Parse(json);
                MusicVolume = (float?)data["musicVolume"] ?? 0f;
                AmbientVolume = (float?)data["ambientVolume"] ?? 0f;
                SfxVolume = (float?)data["sfxVolume"] ?? 0f;
            }
            catch (System.Exception e)
            {
                Log.Error($"AudioManager.Load() failed to read {json}: {e.Message}");
            }
        }
    }
}
