/*
 * Wraps the AudioSource of a pooled sound object so it can be stopped, paused and resumed. A pause
 * records the playback time in pausedTime, with -1 meaning nothing is paused.
 */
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

        /// <summary>
        /// Взят из пула: звук на полной громкости (SoundManager.Toggle(false) мог заглушить его на паузе).
        /// </summary>
        private void OnPoolFetch()
        {
            GetSource().volume = 1f;
        }

        public void Stop()
        {
            pausedTime = -1f;
            GetSource().Stop();
        }

        /// <summary>
        /// Pausing is a Stop plus the saved time. A source that was not playing keeps pausedTime at
        /// -1, and a later Continue then does nothing.
        /// </summary>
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
