/*
 * Drives a raven that counts down two random timers whenever its task brain is idle. When the wait
 * timer runs out and a stealable resource is free, the raven flags that resource and queues a
 * fly-in, a stealing task and a fly-back. When the idle timer runs out, it queues a plain fly task
 * instead. IsHaveStealTarget stores its pick in currentTarget and StartStealing then reads it, so
 * the two must run in that order. Scene load gathers the candidate targets and resolves the worker
 * and task services that the search needs. A tap during the stealing task sends a hit event to the
 * brain and plays a feather effect.
 */
using System;
using System.Timers;
using System.Linq;
using UnityEngine;
using uFrame.IOC;
using GartaLin;
using GartaLin.Classes;
using GartaLin.Classes.AnimalActions;
using GartaLin.Components;
using GartaLin.Interfaces;
using GartaLin.Services;
using GartaLin.Utils;
using UniRx;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Time = UnityEngine.Time;
using Vector3 = UnityEngine.Vector3;

namespace GartaLin.Classes.Animals
{
    public class RavenBird : CharacterEntity {
        public const string kHitingKey  = "hit_begin"; 
        private TaskService taskService;
        private WorkerManager workerManager;
        /// <summary>
        /// Seconds left before the next steal attempt, drawn from min_wait_time..max_wait_time; it
        /// only decreases while the brain has no task.
        /// </summary>
        private float timeout;
        /// <summary>
        /// Seconds left before the next idle flight, drawn from min_idle_time..max_idle_time; it
        /// only decreases while the brain has no task.
        /// </summary>
        private float idleTimeout;
        /// <summary>
        /// Snapshot taken at scene load of every ResourceRestoreable whose IsStealable returns
        /// true; objects created later are not included, and destroyed ones compare equal to null
        /// and are skipped by the search.
        /// </summary>
        private ResourceRestoreable[] avalibleTargetObjects;
        public UnityEngine.Animator flyToMainAnimator;
        public UnityEngine.Animator mainToAnimator;
        public UnityEngine.Animator hitAnimator;
        public UnityEngine.Animator stealAnimator;
        public UnityEngine.Animator flyAnimator;
        public float min_idle_time;
        public float max_idle_time;
        public float min_wait_time;
        public float max_wait_time;
        public float steal_timeout;
        public int hit_count;

        public override void Awake()  {
            base.Awake();
            timeout = Random.Range(min_wait_time, max_wait_time);
            idleTimeout = Random.Range(min_idle_time, max_idle_time);
            currentTarget = null;
        }

        public override void OnSceneLoaded() {
            base.OnSceneLoaded();

            mover.speed = GetCurrentSpeed();
            avalibleTargetObjects = FindObjectsOfType<ResourceRestoreable>().Where(x => x.IsStealable()).ToArray();
            workerManager = uFrame.Kernel.uFrameKernel.Container.Resolve<WorkerManager>();
            taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();
        }

        public override float GetCurrentSpeed() {
            return config.GetFloat(id + ".walkspeed", 3.5f);
        }

        public override bool IsNeedUpdate() {
            return uFrame.Kernel.uFrameKernel.IsKernelLoaded;
        }

        public override void Update() {
            base.Update();
            if (!uFrame.Kernel.uFrameKernel.IsKernelLoaded) return;

            // Both timers freeze while any task runs, so a steal or idle flight is never started
            // on top of another task.
            if (brain.GetCurrentTask() != null)
                return;
            
            timeout -= Time.deltaTime;
            idleTimeout -= Time.deltaTime;
            // If the wait timer has expired but no target is free, timeout stays negative and the
            // search is retried on every idle frame until one is found.
            if (timeout < 0 && IsHaveStealTarget())  {
                StartStealing();
                return;
            }
            
            if (idleTimeout < 0) {
                // The idle flight is given two zero vectors as its endpoints; only idleTimeout is
                // redrawn, and the steal timer keeps running.
                brain.PushTask(new RavenBirdFlyTask(new Vector3(), new Vector3()));
                idleTimeout = Random.Range(min_idle_time, max_idle_time);
            }
        }

        private Boolean IsHaveStealTarget()  {
            // Targets are tried in array order, and the first one that has work available, is
            // reachable by path and is not the target of any worker's current task is chosen. For
            // example, if entry 0 is being worked on and entry 1 is free, entry 1 becomes
            // currentTarget.
            if (avalibleTargetObjects == null) return false;
            for (int i = 0; i < avalibleTargetObjects.Length; i++) {
                if (avalibleTargetObjects[i] != null) {
                    if (!avalibleTargetObjects[i].IsWorkAvailable()) continue;
                    if (!taskService.CheckPathForTarget(avalibleTargetObjects[i])) continue;
                    
                    var list = workerManager.GetAllWorkers();
                    var isWorkingOnTarget = false;
                    foreach (var workerEntity in list) {
                        if(workerEntity.GetCurrentTask() != null && workerEntity.GetCurrentTask().target.GetGuid() == avalibleTargetObjects[i].GetGuid()) {
                            isWorkingOnTarget = true;
                            break;
                        }
                    }
                    if (isWorkingOnTarget) continue;
                    currentTarget = avalibleTargetObjects[i];
                    return true;
                }
            }
            return false;
        }

        private void StartStealing() {
            // The target is flagged before the tasks are queued, and the wait timer is redrawn so
            // the next attempt comes after a fresh random delay.
            currentTarget.SetStealing(true);
            timeout = Random.Range(min_wait_time, max_wait_time);
            // Three tasks go to the brain in this order: a flight from the origin to the target's
            // raven position, a stealing task with steal_timeout and hit_count, and a flight from
            // that position back to the origin.
            brain.PushTask(new RavenBirdFlyTask(Vector3.zero, currentTarget.GetRavenPosition()));
            brain.PushTask(new RavenStealing(steal_timeout, hit_count));
            brain.PushTask(new RavenBirdFlyTask(currentTarget.GetRavenPosition(), Vector3.zero));
        }

        /// <summary>
        /// Passes an animation event string unchanged to the brain's SendEvent.
        /// </summary>
        public void SendAnimationEvent(string strEvent) {
            brain.SendEvent(strEvent);
        }
        public ResourceRestoreable currentTarget;

        public override void OnInputDown() {
            base.OnInputDown();
            // Only reacts while the current task is a RavenStealing; taps during flights or while
            // idle get only the base handling.
            if (brain.GetCurrentTask() != null && (brain.GetCurrentTask() as RavenStealing) != null) {
                brain.SendEvent(kHitingKey);
                var fxCmd = new PlayFXCmd();
                fxCmd.owner = this;
                fxCmd.timeout = 0;
                fxCmd.position = transform.position;
                fxCmd.fxName = "fx-feathers";
                Publish(fxCmd);
            }
        }
    }
}
