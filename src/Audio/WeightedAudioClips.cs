namespace BRIREVAN
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// A set of clips of which PlayClipAtPoint plays one, picked at random in proportion to the
    /// weights, from an AudioSource on this object at the ambient volume.
    /// </summary>
    public class WeightedAudioClips : BehaviourBase
    {
        [System.Serializable]
        public class WeightedAudioClip
        {
            public AudioClip clip;
            public float weight = 1f;
        }

        public List<WeightedAudioClip> clips = new List<WeightedAudioClip>();

        public void PlayClipAtPoint()
        {
            float total = 0f;
            foreach (var weighted in clips)
            {
                total += weighted.weight;
            }
            if (total <= 0f)
            {
                return;
            }
            // The last clip also takes whatever rounding leaves over.
            float pick = UnityEngine.Random.Range(0f, total);
            var chosen = clips[clips.Count - 1];
            foreach (var weighted in clips)
            {
                pick -= weighted.weight;
                if (pick <= 0f)
                {
                    chosen = weighted;
                    break;
                }
            }
            if (chosen.clip != null)
            {
                var source = GetComponent<AudioSource>();
                if (source == null)
                {
                    source = gameObject.AddComponent<AudioSource>();
                }
                source.PlayOneShot(chosen.clip, AudioManager != null ? AudioManager.AmbientVolume : 1f);
            }
        }
    }
}
