// Stand-in for UnityEngine's AudioSource and AudioClip (Unity engine, not served by any registry): they hold what would be played; nothing is heard.
namespace UnityEngine
{
    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
