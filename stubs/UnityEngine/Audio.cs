// Stand-in for UnityEngine's AudioSource and AudioClip (Unity engine, not served by any registry): they hold what would be played; nothing is heard.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }
        /// <summary>The last clip given to PlayOneShot (the host can read what was played).</summary>
        public AudioClip lastOneShot { get; private set; }

        public void Play() { isPlaying = clip != null; }
        public void PlayDelayed(float delay) => Play();
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { lastOneShot = clip; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { lastOneShot = clip; }

        /// <summary>Plays a clip at a point through a temporary source (here: a "One shot audio" object that goes at the end of the frame).</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Destroy(go, clip != null ? clip.length : 0f);
        }
    }
}
