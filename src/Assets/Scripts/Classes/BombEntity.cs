/*
 * Runs a bomb that counts down from its configured restoretime and at zero goes from level 0 to
 * level 1, which shows the next child state and plays the explosion. While counting, it loops a
 * timer sound and publishes simple-bar progress. A task on the bomb pauses the countdown, sound
 * and animator, and a cancelled task resumes them. A bomb placed with isRunning false waits until
 * a task completes on its trigger object. Finishing the task at level 0 counts as a removed bomb.
 */
using GartaLin.Services;
using GartaLin.Utils;
using UnityEngine;
using GartaLin;
using GartaLin.Classes;
using GartaLin.Components;
using uFrame.IOC;
using System;
using System.Collections.Generic;
using UniRx;
using Random = UnityEngine.Random;
using Time = UnityEngine.Time;

namespace GartaLin.Classes
{
    public class BombEntity : ResourceMapEntity
    {
        public Animator animator;

        protected Transform[] stateTransforms;
        public int level;
        public string fxRestore;
        public string sound = "bomb_timer_1";

        public GameObject trigger;
        private float timeout;
        private float maxTimeout;
        public bool isRunning = true;
        private bool isPaused;
        private AudioPoolable bombSound;

        private EquipmentService equipmentService;

        public override void Awake()
        {
            base.Awake();
            deactivateOnFinished = true;
            // A bomb already running when placed starts its looping sound here; any other bomb
            // gets the sound in StartRun.
            if (isRunning)
            {
                bombSound = SoundManager.GetInstance().PlaySound(sound, true);
            }
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            InitializeStates();
            OnLevelInitialize();
            if (isRunning)
            {
                var showCmd = new ShowSimplebarCmd();
                showCmd.target = this;
                Publish(showCmd);
            }
            UpdateSimpleBar();
            // Arms the bomb when a completed task targets the trigger object, but only while the
            // bomb is active.
            this.OnEvent<EventTaskCompleted>().Subscribe(x =>
            {
                if (x.target.GetGameObject() == trigger && gameObject.activeSelf)
                {
                    Debug.Log("Start bomb running");
                    StartRun();
                }
            });
            equipmentService = uFrame.Kernel.uFrameKernel.Container.Resolve<EquipmentService>();
        }

        public void StartRun()
        {
            // Does nothing if the bomb is already running, so the loop sound is not started a
            // second time.
            if (!isRunning)
            {
                if (animator != null)
                {
                    animator.SetTrigger("start");
                    animator.speed = 1f;
                }
                isRunning = true;
                bombSound = SoundManager.GetInstance().PlaySound(sound, true);
                var showCmd = new ShowSimplebarCmd();
                showCmd.target = this;
                Publish(showCmd);
            }
        }

        public virtual void OnLevelInitialize()
        {
            SetState(level);
        }

        public virtual void SetState(int idx)
        {
            for (int i = 0; i < stateTransforms.Length; i++)
            {
                stateTransforms[i].gameObject.SetActive(i == idx);
            }
        }

        public virtual void InitializeStates()
        {
            // Every child becomes a state and stays hidden until OnLevelInitialize shows the one
            // at index level.
            List<Transform> list = new List<Transform>();
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform t = transform.GetChild(i);
                list.Add(t);
                list[i].gameObject.SetActive(false);
            }
            stateTransforms = list.ToArray();
        }

        public void ResetConfig()
        {
            _config = null;
        }

        public virtual void OnLevelIncrease()
        {
            SetState(level);
        }

        public virtual void LevelUp()
        {
            // level is raised before the config reload, so the new level's section is read.
            level++;
            OnLevelIncrease();
            ResetConfig();
            LoadConfig();
        }

        public override void LoadConfig()
        {
            base.LoadConfig();
            // restoretime is read as an int, and both the countdown and the bar's full value start
            // from it.
            timeout = config.GetInt("restoretime", 0);
            maxTimeout = timeout;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            // Counts down only at level 0, while running and not paused. With SLOW_BOMBS equipped,
            // time passes at half rate, so a 10 s bomb takes 20 s.
            if (!isPaused && isRunning && level == 0 && timeout > 0)
            {
                timeout -= equipmentService != null 
                    && equipmentService.GetCurrentEquipment() == EquipmentService.eEquipmentType.SLOW_BOMBS 
                    ? Time.deltaTime / 2 
                    : Time.deltaTime;
                // On expiry the loop sound stops, the bar is hidden, the bomb levels up, and the
                // explosion sound and the optional fxRestore effect play.
                if (timeout <= 0)
                {
                    if(bombSound != null)
                    {
                        bombSound.Stop();
                    }
                    var hideCmd = new HideSimplebarCmd();
                    hideCmd.target = this;
                    Publish(hideCmd);
                    LevelUp();
                    SoundManager.GetInstance().PlaySound(
                        "explosion_3", false);

                    if (!string.IsNullOrEmpty(fxRestore))
                    {
                        var playFXEvent = new PlayFXCmd();
                        playFXEvent.fxName = fxRestore;
                        playFXEvent.position = GetFXPosition();
                        playFXEvent.owner = this;
                        Publish(playFXEvent);
                    }
                    CheckInputEnter();
                }
                else
                {
                    UpdateSimpleBar();
                }
            }
        }

        public override string GetConfigKey(int overrideLevel = -1)
        {
            // Same key scheme as the building: the id, two underscores and the level, with
            // overrideLevel used when it is 0 or more.
            return id + "__" + (overrideLevel >= 0 ? overrideLevel : level);
        }

        private void UpdateSimpleBar()
        {
            var progressCmd = new ProgressSimplebarCmd();
            progressCmd.target = this;
            // Progress runs from 1 at full time down to 0; for example, 3 s left of 12 gives 0.25.
            progressCmd.progress = timeout / maxTimeout;
            Publish(progressCmd);
        }

        public override void OnTaskStatus(Task.eTaskStatus taskStatus)
        {
            base.OnTaskStatus(taskStatus);

            // Only a level 0 bomb reacts to task status.
            if (level != 0) return;

            // A pending task or the default status hides the bar, and a cancel shows it again with
            // the current progress. Every status except CANCELLED pauses the countdown, sound and
            // animator; CANCELLED resumes them.
            if (taskStatus == Task.eTaskStatus.PENDING || taskStatus == default(Task.eTaskStatus))
            {
                var hideProgress = new HideSimplebarCmd();
                hideProgress.target = this;
                Publish(hideProgress);
            }
            else if (taskStatus == Task.eTaskStatus.CANCELLED)
            {
                var showCmd = new ShowSimplebarCmd();
                showCmd.target = this;
                Publish(showCmd);
                UpdateSimpleBar();
            }

            if (taskStatus != Task.eTaskStatus.CANCELLED)
            {
                if(bombSound != null)
                {
                    bombSound.Pause();
                }
                Pause(true);
            }
            else
            {
                if(bombSound != null)
                {
                    bombSound.Continue();
                }
                Pause(false);
            }
        }

        public void Pause(bool toggle)
        {
            if (animator != null)
            {
                // Setting animator speed to 0 freezes the animation while paused.
                animator.speed = toggle ? 0 : 1;
            }
            isPaused = toggle;
        }

        public override void OnTaskFinished()
        {
            base.OnTaskFinished();
            // Only a bomb finished while still at level 0 counts toward BOMB_REMOVED; the loop
            // sound stops either way.
            if (level == 0)
            {
                var ev = new AchievementCounterEvent();
                ev.ev = "BOMB_REMOVED";
                Publish(ev);
            }
            if(bombSound != null)
            {
                bombSound.Stop();
            }
        }

        protected override void OnDestroy()
        {
            // Stops the looping sound so it does not outlive the bomb.
            base.OnDestroy();
            if (bombSound != null)
            {
                bombSound.Stop();
            }
        }

    }


}
