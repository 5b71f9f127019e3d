using UnityEngine;

namespace GartaLin.Classes
{
    /// <summary>
    /// Источник звука из пула SoundManager.
    /// </summary>
    public class AudioPoolable : MonoBehaviour
    {
        private AudioSource source;
        private float pausedTime = -1f;

        public AudioSource GetSource()
        {
            if (source == null)
            {
                source = GetComponent<AudioSource>();
            }
            return source;
        }

        public void Stop()
        {
            pausedTime = -1f;
            GetSource().Stop();
        }

        public void Pause()
        {
            if (GetSource().isPlaying)
            {
                pausedTime = GetSource().time;
                GetSource().Stop();
            }
        }

        public void Continue()
        {
            if (pausedTime >= 0f)
            {
                GetSource().Play();
                GetSource().time = pausedTime;
                pausedTime = -1f;
            }
        }
    }
}
