/*
 * Runs a repeating level storm: once a loaded GameScene supplies the storm_service_* config
 * values, Update advances a stopwatch and alternates between idle and running phases. The first
 * storm begins after firstStartTime seconds, and each later one after a random gap chosen when the
 * previous storm stopped. Starting plays the storm effect at once, then two seconds later notifies
 * the PlayMaker FSM and publishes StartSnowStormEvent. Stopping notifies the FSM and publishes
 * StopSnowStormEvent. Setup clears the run state but keeps the config values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GartaLin;
using GartaLin.Services;
using uFrame.IOC;
using uFrame.Kernel;
using UnityEngine;
using UniRx;

namespace Assets.Game.Services
{
    /// <summary>
    /// Published two seconds after a storm begins, carrying the level's configured tap count and
    /// storm type string.
    /// </summary>
    public class StartSnowStormEvent
    {
        public int tapCount;
        public string type;
    }
    public class StopSnowStormEvent
    {
    }

    public class StormService : SystemServiceMonoBehavior
    {
        #region DI
        [Inject]
        public InputService inputService;

        [Inject]
        public LevelSettingsService settingsService;
        #endregion
        /// <summary>
        /// Seconds of accumulated update time before the very first storm; only consulted until
        /// isFirstStartHasBeen becomes true.
        /// </summary>
        private float firstStartTime;

        /// <summary>
        /// Bounds for the idle gap between storms; StopSnowStorm draws currentTimeRestart from this
        /// range.
        /// </summary>
        private float minTimeRestart;
        private float maxTimeRestart;

        private float duration;

        /// <summary>
        /// Single stopwatch shared by both phases: StartSnowStorm and StopSnowStorm reset it to 0,
        /// so it measures storm length while running and idle time otherwise.
        /// </summary>
        private float timeout;
        private float currentTimeRestart;
        private int tapCount;

        private bool stormEnabled;

        private bool isFirstStartHasBeen = false;
        private bool snowStormRunning = false;

        private string stormType;
        private string stormFx;

        public void Awake()
        {
            // Config is read again on every loaded GameScene, so each level can switch the storm
            // on or off and change its timings.
            this.OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Loaded && x.SceneRoot is GameScene).Subscribe(x =>
            {
                InitConfigValues();
            });
        }

        public override void Setup()
        {
            base.Setup();
            // Only the run state is reset here; the config fields keep their values until the next
            // GameScene load.
            isFirstStartHasBeen = false;
            snowStormRunning = false;

            timeout = 0f;
            currentTimeRestart = 0f;
        }

        private void InitConfigValues()
        {
            stormEnabled = settingsService.levelConfig.GetBool("storm_service_enabled", false);
            tapCount = settingsService.levelConfig.GetInt("storm_service_tapcount", 0);
            firstStartTime = settingsService.levelConfig.GetFloat("storm_service_firststarttime", 0);

            minTimeRestart = settingsService.levelConfig.GetFloat("storm_service_mintimerestart", 0);
            maxTimeRestart = settingsService.levelConfig.GetFloat("storm_service_maxtimerestart", 0);

            duration = settingsService.levelConfig.GetFloat("storm_service_duration", 0);

            stormType = settingsService.levelConfig.GetString("storm_service_type", "snow");
            stormFx = settingsService.levelConfig.GetString("storm_service_fx", "fx-blizzard-storm");
        }


        public void Update()
        {
            if (stormEnabled)
            {
                // While the kernel is not loaded the stopwatch does not advance, so the storm
                // schedule pauses.
                if (!uFrameKernel.IsKernelLoaded)
                {
                    return;
                }
                timeout += Time.deltaTime;
                if (snowStormRunning)
                {
                    if (timeout >= duration)
                    {
                        StopSnowStorm();
                    }
                }
                else
                {
                    // The restart branch is reached only after a stop, and StopSnowStorm sets
                    // currentTimeRestart before that, so its initial 0 is never compared here.
                    if (!isFirstStartHasBeen)
                    {
                        if (timeout >= firstStartTime)
                        {
                            StartSnowStorm();
                        }
                    }
                    else
                    {
                        if (timeout >= currentTimeRestart)
                        {
                            StartSnowStorm();
                        }
                    }
                }
            }
        }


        private void StartSnowStorm()
        {
            timeout = 0;
            snowStormRunning = true;
            isFirstStartHasBeen = true;

            this.Publish(new PlayFXCmd()
            {
                fxName = stormFx,
                position = Vector3.zero,
                timeout = duration
            });
            this.StartCoroutine(SendEvent());

        }

        private void StopSnowStorm()
        {
            timeout = 0;
            snowStormRunning = false;

            // Unity's float Random.Range includes both ends; with min 20 and max 40 the next storm
            // begins 20 to 40 seconds after this stop.
            currentTimeRestart = UnityEngine.Random.Range(minTimeRestart, maxTimeRestart);

            this.GetComponent<PlayMakerFSM>().SendEvent("STORM_STOPPED");
            this.Publish(new StopSnowStormEvent());
        }

        private IEnumerator SendEvent()
        {
            // The effect is already playing at this point; the FSM event and StartSnowStormEvent
            // are sent only after this two-second delay.
            yield return new WaitForSeconds(2f);
            this.GetComponent<PlayMakerFSM>().SendEvent("STORM_STARTED");
            this.Publish(new StartSnowStormEvent()
            {
                tapCount = this.tapCount,
                type = stormType,
            });
        }
    }
}
