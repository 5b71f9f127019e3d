/*
 * Plays a random idle animation on a map enemy every few seconds and repeats action sounds while
 * its task is running. The idle delay is redrawn from config bounds, defaulting to 5 and 15 s, on
 * each config load and after each idle. The task status received through OnTaskStatus controls the
 * sound loop.
 */
using UnityEngine;
using GartaLin;
using GartaLin.Classes;
using GartaLin.Services;
using GartaLin.Utils;
using uFrame.IOC;
using System;
using UniRx;
using Random = UnityEngine.Random;
using Time = UnityEngine.Time;

namespace GartaLin.Classes
{
    public class BaseEnemy : ResourceMapEntity, IResource
    {
        private float idleTimeout;
        private float idleTimeoutMin;
        private float idleTimeoutMax;
        public int idleCount = 2;
        protected Animator animator;
        public string[] onActionSounds;
        private float time;

        public bool isNeedSword = false;

        public override void Awake()
        {
            base.Awake();
            animator = GetComponent<Animator>();
        }

        public override void LoadConfig()
        {
            base.LoadConfig();
            idleTimeoutMin = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("enemy.idletimeoutmin", 5);
            idleTimeoutMax = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("enemy.idletimeoutmax", 15);
            ResetIdleTimeout();
        }

        public void ResetIdleTimeout()
        {
            idleTimeout = Random.Range(idleTimeoutMin, idleTimeoutMax);
        }

        public override void Update()
        {
            base.Update();
            // The countdown only runs while it is positive; LoadConfig gives it its first value.
            if (idleTimeout > 0)
            {
                idleTimeout -= Time.deltaTime;
                if (idleTimeout <= 0)
                {
                    ResetIdleTimeout();
                    RunIdle();
                }
            }

            if (currentStatus == Task.eTaskStatus.RUNNING)
            {
                time -= Time.deltaTime;
                if (time < 0)
                {
                    // time starts at 0, so the first sound plays on the first RUNNING frame and
                    // then every 0.6 s, with the clip picked at random from onActionSounds.
                    time = 0.6f;
                    if (onActionSounds != null && onActionSounds.Length > 0)
                    {
                        SoundManager.GetInstance().PlaySound(transform.position, onActionSounds[Random.Range(0, onActionSounds.Length)], false);
                    }
                }
            }
        }

        public void RunIdle()
        {
            if (idleCount > 0)
            {
                if (animator != null)
                {
                    // Random.Range with ints excludes the maximum, so with idleCount 2 the
                    // animator gets 0 or 1.
                    animator.SetFloat("idle_idx", Random.Range(0, idleCount));
                    animator.SetTrigger("idle");
                }
            }
        }

        private Task.eTaskStatus currentStatus;
        public override void OnTaskStatus(Task.eTaskStatus taskStatus)
        {
            base.OnTaskStatus(taskStatus);
            currentStatus = taskStatus;
        }
    }

}
