/*
 * Map object for one puzzle piece of the current level. Once level settings load, it derives its
 * piece id from the level number and hides itself if the current profile already holds that piece.
 * Tapping it collects the piece: it publishes an achievement counter event, records and saves the
 * id in the profile, plays a star effect and sound, disables its collider and fades its sprite
 * out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using GartaLin.Services;
using UniRx;

namespace GartaLin.Classes
{
    public class PuzzlePartEntity : MapEntity
    {

        private SpriteRenderer renderer;

        public string partId = string.Empty;

        public override void Awake()
        {
            base.Awake();

            renderer = GetComponent<SpriteRenderer>();

            // The id is built only after the level settings service announces it is loaded,
            // because the level number is read from that service.
            this.OnEvent<LevelSettingsServiceLoadedEvent> ().Subscribe ((x) =>
            {                
                int level = uFrame.Kernel.uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;

                partId = GetPartId(level);

                if(IsPuzzleCollected())
                {
                    gameObject.SetActive(false);
                }
            });
        }

        /// <summary>
        /// Splits the level number into tens and units, so level 23 gives "2_3".
        /// </summary>
        public static string GetPartId(int levelNum)
        {
            if (levelNum < 44)
            {
                return string.Format("{0}_{1}", levelNum / 10, levelNum % 10);
            }
            else
            {
                // From level 44 upward, four is subtracted first, so level 44 gives "4_0" and
                // level 52 gives "4_8".
                levelNum -= 4;

                return string.Format("{0}_{1}", levelNum / 10, levelNum % 10);
            }
        }
        public override void KernelLoaded()
        {
            base.KernelLoaded();
        }
        public override void OnInputDown()
        {
            base.OnInputDown();

            CollectPuzzle();
        }
        public void CollectPuzzle()
        {
            //achievement puzzle
            AchievementCounterEvent ev = new AchievementCounterEvent();
            ev.ev = "PUZZLE_FOUND";
            ev.count = 1;
            Publish(ev);

            //save
            UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile(true);

            profile.SetPuzzleCollected(partId);

            UserProfileManager.GetInstance().Save();

            //FX
            PlayFXCmd cmdPlayFX = new PlayFXCmd();
            cmdPlayFX.fxName = "fx-stars";
            cmdPlayFX.position = transform.position;
            Publish(cmdPlayFX);

            //off col
            GetComponent<Collider2D>().enabled = false;

            //sound
            SoundManager.GetInstance().PlaySound("take_puzzle");
           
            StartCoroutine(FadeOut());           
        }

        /// <summary>
        /// Lowers alpha from 1 by the frame time each frame, so the sprite fades out in about one
        /// second and its tint is reset to white.
        /// </summary>
        public IEnumerator FadeOut()
        {
            float t = 1.0f;
            while (t > 0.0f)
            {
                t -= Time.deltaTime;
                renderer.color = new Color(1.0f, 1.0f, 1.0f, t);
                yield return null;
            }
        }

        /// <summary>
        /// Reads the current profile, so the answer only has meaning after the settings-loaded
        /// handler has set partId.
        /// </summary>
        public bool IsPuzzleCollected()
        {
            UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile(true);

            return profile.IsPuzzleCollected(partId);
        }




    }
}
