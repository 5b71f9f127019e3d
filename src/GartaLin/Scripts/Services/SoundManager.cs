/*
 * Acts as the global audio player: a single persistent instance keeps a pool of AudioPoolable
 * copies and hands them out for sound effects, a test tone and one music track. Each played effect
 * is tracked in playingSounds, and an optional countdown is kept in timeouts. Update stops sources
 * whose countdown has run out and returns finished sources to the pool. Update also keeps the
 * music track going by picking a random name from tracks whenever the music stops. Clips are
 * looked up by name in the _clips array.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using GartaLin.Components;
using GartaLin.Classes.Pool;
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine.Audio;
using GartaLin;

namespace GartaLin.Services
{
    // SoundManager
    public class SoundManager : MonoBehaviour
    {

        public AudioClip[] _clips;
        public AudioMixerGroup sfxMixer;
        public AudioMixerGroup musicMixer;
        public AudioMixerGroup testMixer;
        public PoolManager<AudioPoolable> poolManager;


        /// <summary>
        /// Set by the first Awake; GetInstance returns it, or null before any SoundManager has
        /// woken.
        /// </summary>
        private static SoundManager Instance;
        public AudioPoolable original;
        /// <summary>
        /// Pooled source used for music. It is never added to playingSounds, so Update's release
        /// loop does not return it to the pool.
        /// </summary>
        public AudioPoolable musicTrack;

        /// <summary>
        /// Current playlist of clip names; while it is non-empty, Update expects musicTrack to
        /// exist and restarts it with a random entry whenever it stops.
        /// </summary>
        public string[] tracks = new string[]{  };

        public List<AudioPoolable> playingSounds = new List<AudioPoolable>();

        /// <summary>
        /// Remaining seconds for sounds started with a positive timeout; Update counts these down
        /// and stops the source when the value drops below 0.
        /// </summary>
        public Dictionary<AudioPoolable, float> timeouts = new Dictionary<AudioPoolable, float>();

        public void PlayTestSound(float volume)
        {
            // Volume arrives on a 0–100 scale and is divided by 100 before conversion; the result
            // is written to the mixer's exposed "TestVolume" parameter.
            float db = OptionsManager.PreprocessVolume((volume / 100f));
            this.testMixer.audioMixer.SetFloat("TestVolume", db);
            AudioPoolable sound = this.poolManager.Fetch(original.name);
            sound.GetSource().clip = this.GetClipByName("test");
            sound.GetSource().outputAudioMixerGroup = this.testMixer;
            sound.GetSource().loop = false;
            sound.GetSource().Play();
            this.playingSounds.Add(sound);
        }
        public static SoundManager GetInstance()
        {
            if (SoundManager.Instance == null)
            {
                return null;
            }
            return SoundManager.Instance;
        }
        public void Awake()
        {
            // A second SoundManager, for example from reloading a scene that contains one,
            // destroys its own GameObject so that the first instance stays the single one.
            if (SoundManager.Instance != null)
            {
                UnityEngine.Object.Destroy(base.gameObject);
                return;
            }
            SoundManager.Instance = this;
            UnityEngine.Object.DontDestroyOnLoad(this);
            // The pool creates copies through PopulateFunction and destroys them through
            // DestroyFunction; fifteen copies of original are created up front.
            this.poolManager = new PoolManager<AudioPoolable>(new Func<AudioPoolable, AudioPoolable>(this.PopulateFunction), new Action<AudioPoolable>(this.DestroyFunction));
            this.poolManager.Create(original).Warmup(15);
        }

        public void MusicRandomOffset()
        {
            if (musicTrack != null)
            {
                if (musicTrack.GetSource().isPlaying)
                {
                    // Seeks to a random point between 10% and 50% of the clip; for a 120 s clip
                    // that is 12 to 60 s.
                    musicTrack.GetSource().time = UnityEngine.Random.Range(musicTrack.GetSource().clip.length * 0.1f, musicTrack.GetSource().clip.length * 0.5f);
                }
            }
        }

        public void PlayMusic(string[] tracks)
        {
            // The first call only creates and routes the music source; Update then starts playback
            // from the new tracks list.
            if (musicTrack == null)
            {
                this.musicTrack = this.poolManager.Fetch(original.name);
                var src = this.musicTrack.GetSource();
                src.outputAudioMixerGroup = this.musicMixer;
            }
            else
            {
                var isContains = false;
                // Checks whether any requested name is already in the current playlist. For
                // example, current {a, b} and new {b, c} keep the music playing, while new {c}
                // stops it so Update picks from the new list.
                for (var i = 0; i < tracks.Length; i++)
                {
                    if (Array.IndexOf(this.tracks, tracks[i]) > -1)
                    {
                        isContains = true;
                        continue;
                    }
                }
                if (!isContains)
                {
                    musicTrack.GetSource().Stop();
                }
            }
            this.tracks = tracks;
        }

        public AudioPoolable PlaySound(Vector3 position, string name, bool isLoop = false, float timeout = -1f)
        {
            var sound = this.poolManager.Fetch(original.name);
            sound.GetSource().clip = this.GetClipByName(name);
            sound.GetSource().outputAudioMixerGroup = this.sfxMixer;
            sound.GetSource().loop = isLoop;
            sound.GetSource().Play();
            sound.transform.position = position;
            this.playingSounds.Add(sound);
            // The default -1 or any value of 0 or less leaves the sound without a countdown, so it
            // plays until the clip ends or the source is stopped.
            if (timeout > 0)
            {
                this.timeouts.Add(sound, timeout);
            }
            return sound;
        }

        public AudioPoolable PlaySound(string name, bool isLoop = false, float timeout = -1f)
        {
            var sound = this.poolManager.Fetch(original.name);
            sound.GetSource().clip = this.GetClipByName(name);
            sound.GetSource().outputAudioMixerGroup = this.sfxMixer;
            sound.GetSource().loop = isLoop;
            sound.GetSource().Play();
            sound.transform.position = Vector3.zero;
            this.playingSounds.Add(sound);
            if (timeout > 0)
            {
                this.timeouts.Add(sound, timeout);
            }
            return sound;
        }
        /// <summary>
        /// Linear search that returns the first clip with an exactly matching name, or null when
        /// none matches.
        /// </summary>
        public AudioClip GetClipByName(string name)
        {
            
            for (var i = 0; i < this._clips.Length; i++)
            {
                
                if (this._clips[i].name == name)
                {
                    
                    return this._clips[i];
                }
            }
            
            return null;
        }
        public void Update()
        {
            if (tracks.Length > 0)
            {
                // The integer Random.Range excludes its upper bound, so any index from 0 to
                // tracks.Length - 1 can be chosen, including the track that just ended.
                if (!musicTrack.GetSource().isPlaying)
                {
                    musicTrack.GetSource().clip = GetClipByName(tracks[UnityEngine.Random.Range(0, tracks.Length)]);
                    musicTrack.GetSource().Stop();
                    musicTrack.GetSource().time = 0;
                    musicTrack.GetSource().Play();
                }
            }
            // Loops over a snapshot of the keys, because the dictionary's values are written
            // inside the loop.
            var keys = new List<AudioPoolable>(this.timeouts.Keys);
            for (var i = 0; i < keys.Count; i++)
            {
                timeouts[keys[i]] -= Time.deltaTime;
                if (this.timeouts[keys[i]] < 0)
                {
                    // Stopping makes isPlaying false, so the loop below releases this sound on
                    // this or a later frame.
                    keys[i].GetSource().Stop();
                }
            }
            // At most one finished sound is released per frame. Removing it by index and breaking
            // right away keeps the loop from skipping the next element after RemoveAt.
            for (var i = 0; i < this.playingSounds.Count; i++)
            {
                if (!this.playingSounds[i].GetSource().isPlaying)
                {
                    this.poolManager.Release(playingSounds[i]);
                    if (this.timeouts.ContainsKey(playingSounds[i]))
                    {
                        this.timeouts.Remove(playingSounds[i]);
                    }
                    this.playingSounds.RemoveAt(i);
                    break;
                }
            }
        }


        public void Toggle(bool flag)
        {
            // Only sounds currently in playingSounds are affected; the music track and sounds
            // started later keep their own volume.
            if(!flag)
            {
                for (var i = 0; i < this.playingSounds.Count; i ++)
                {
                    this.playingSounds[i].GetSource().volume = 0;
                }
            }
            else
            {
                for (var i = 0; i < this.playingSounds.Count; i++)
                {
                    this.playingSounds[i].GetSource().volume = 1;
                }
            }
        }

        private void DestroyFunction(AudioPoolable entity)
        {
            UnityEngine.Object.Destroy(entity.gameObject);
        }

        private AudioPoolable PopulateFunction(AudioPoolable original)
        {
            // The copy is renamed to the original's name so the pool can look it up by
            // original.name instead of Unity's "(Clone)" suffix.
            var copy = UnityEngine.Object
                .Instantiate(original.gameObject);
            copy.name = original.name;
            // Parents the copy under the original's parent, or else under a child of this object
            // with the same name; if Find returns null, the copy stays at the scene root.
            copy.transform.SetParent(original.transform.parent != null ? original.transform.parent : this.transform.Find(copy.name));
            return copy.GetComponent<AudioPoolable>();
        }
    }
}
