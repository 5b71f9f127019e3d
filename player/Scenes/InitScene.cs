/*
 * Builds the init scene: a 1280 by 800 preloader root with its panel, progress image, hint, fade
 * image and hidden version text. It also builds a sound manager with a pooled sound template,
 * three mixer groups and one clip for each name in Sounds.
 */
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.Audio;

namespace Player
{
    /// <summary>"init": the preloader (kept across scenes) with its panel, progress bar, hint and fader, and the sound manager.</summary>
    public static class InitScene
    {
        /// <summary>
        /// Each name becomes one AudioClip, in this order, in the sound manager's _clips.
        /// </summary>
        public static readonly string[] Sounds =
        {
            "assign", "bonus_activate", "bonus_ready", "bomb_timer_1", "building_upgrade", "build_complete", "build_up",
            "complete_puzzle", "explosion_3", "fear_worker", "fish_splash", "footsteps", "game_complete", "impossible_task",
            "job_done", "parachute", "put_resource", "radio_tower_ready", "spell_star_collected", "spell_star_whoosh",
            "star_gone", "star_show", "take_puzzle", "test", "track_win", "track_menu"
        };

        public static void Build()
        {
            Player.Build.Camera();

            var preloader = Player.Build.Ui("preloader", null, 1280, 800).AddComponent<PreloaderService>();
            var panel = Player.Build.Ui("preloader-panel", preloader.transform);
            panel.AddComponent<CanvasGroup>();
            // The progress image starts empty, with a fill amount of zero.
            Player.Build.Image(panel.transform, "preloader-progress-front", "ui/preloader-progress").fillAmount = 0f;
            Player.Build.Text(panel.transform, "preloader-hint");
            Player.Build.Image(preloader.transform, "preloader-fade");
            preloader.versionText = Player.Build.Text(preloader.transform, "version");
            // The version text exists but starts hidden.
            preloader.versionText.gameObject.SetActive(false);

            var sound = Player.Build.Object<SoundManager>("sound-manager");
            // The "sound" child carries both AudioPoolable and an AudioSource, and it is kept as
            // the manager's original.
            sound.original = Player.Build.Object<AudioPoolable>("sound", sound.transform);
            sound.original.gameObject.AddComponent<AudioSource>();
            // The SFX, Music and Test groups all share this one mixer.
            var mixer = new AudioMixer { name = "Mixer" };
            sound.sfxMixer = new AudioMixerGroup { name = "SFX", audioMixer = mixer };
            sound.musicMixer = new AudioMixerGroup { name = "Music", audioMixer = mixer };
            sound.testMixer = new AudioMixerGroup { name = "Test", audioMixer = mixer };
            sound._clips = Player.Build.Clips(Sounds);
        }
    }
}
