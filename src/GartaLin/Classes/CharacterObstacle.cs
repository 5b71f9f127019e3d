/*
 * Drives a map obstacle through a per-frame state machine. It waits a random time, walks to a
 * target, stays there until something removes it, then runs back to where it spawned and starts
 * waiting again. OnUpdate advances the state. Runaway, the task-status callbacks and the level-win
 * event change it from outside. The obstacle is enabled only once it sets out for or reaches a
 * target, and while it is enabled and under input it publishes EventObjectMoved every frame.
 */
namespace GartaLin.Classes
{
    using System;
    using System.Linq;
    using GartaLin.Classes.CharacterActions;
    using GartaLin.Events;
    using GartaLin.Services;
    using UniRx;
    using UnityEngine;

    public class CharacterObstacle : CharacterMapEntity
    {
        public enum eState
        {
            WAITING,
            MOVE_TO,
            STAY,
            RUNAWAY,
            SCARY,
        }

        /// <summary>
        /// Starts as WAITING, which is the enum's first member and so the field's default value.
        /// </summary>
        eState state;

        /// <summary>
        /// Bounds for UnityEngine.Random.Range on floats, which is inclusive at both ends; with 2
        /// and 5, each wait lasts somewhere between 2 and 5 seconds.
        /// </summary>
        public float waitTimeMin;
        public float waitTimeMax;
        float waitTime;

        /// <summary>
        /// Captured once in Awake, so Runaway returns to the spawn point, not to the last target.
        /// </summary>
        Vector3 homePosition;

        public GameObject target;
        public GameObject[] multipleTargets;

        bool isUnderInput;
        private TaskService taskService;

        public override void Awake()
        {
            base.Awake();

            // The first wait is drawn here; later waits are redrawn when no target is reachable or
            // after a runaway ends.
            waitTime = UnityEngine.Random.Range(waitTimeMin, waitTimeMax);
            homePosition = transform.position;

            Animator animator = GetComponent<Animator>();
            // Pausing sets the animator speed to 0 and resuming restores 1; the animator is
            // fetched once, and a missing one is skipped.
            this.OnEvent<PauseEvent>().Subscribe(x =>
            {
                if (animator != null) {
                    if (x.flag == true) {
                        animator.speed = 0;
                    } else {
                        animator.speed = 1;
                    }
                }
            });

            this.OnEvent<LevelGameWin>().Subscribe(x =>
            {
                Runaway();
            });
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();
        }

        public override void OnInputEnter()
        {
            base.OnInputEnter();

            isUnderInput = true;
        }

        public override void OnInputExit()
        {
            base.OnInputExit();

            isUnderInput = false;
        }

        private void OnScaryWorker(Vector3 target)
        {
            // Only an obstacle standing at its target reacts; SCARY then lasts 1 second, counted
            // down in OnUpdate, before it returns to STAY.
            if (state == eState.STAY) {
                state = eState.SCARY;
                mover.LookAt(target);
                GetComponent<Animator>().SetTrigger("scary");
                waitTime = 1;
            }
        }

        private GameObject GetTarget()
        {
            // With a target list, returns a random reachable entry or null; otherwise falls back
            // to the single target field, which may itself be null.
            if (multipleTargets != null && multipleTargets.Length > 0)
            {
                var pathService = uFrame.Kernel.uFrameKernel.Container.Resolve<PathService>();
                var rnd = new System.Random();
                
                // Ordering by a fresh random key per element shuffles the list, so the first
                // reachable entry is a random pick; with three targets where only the second has
                // an unblocked path, that one is returned whatever the order.
                GameObject [] shuffledTargets = multipleTargets.OrderBy(x => rnd.Next()).ToArray();

                for (int i = 0; i < shuffledTargets.Length; ++i)
                {
                    if (pathService.PathIsValidAndUnblockedInclusive(gameObject, shuffledTargets[i]) == true)
                    {
                        return shuffledTargets[i];
                    }
                }
                return null;
            }

            return (target);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (state == eState.WAITING) {
                waitTime -= Time.deltaTime;
                if (waitTime <= 0) {
                    var nextTarget = GetTarget();
                    // No reachable target: stay in WAITING and retry after a new random wait
                    // instead of on every frame.
                    if (nextTarget == null) {
                        waitTime = UnityEngine.Random.Range(waitTimeMin, waitTimeMax);
                    } else {
                        state = eState.MOVE_TO;
                        mover.MoveTo(GetTarget());
                        
                        // Enabling at departure lets EventObjectMoved be published while the
                        // obstacle is still walking, if it is under input.
                        isEnabled = true;
                    }
                }
            } else if (state == eState.MOVE_TO) {
                // Arrival is detected by the mover having no target left; the obstacle then stays
                // until a task status, a finished task or the win event moves it on.
                if (mover.IsHaveTarget() == false) {
                    state = eState.STAY;
                    isEnabled = true;
                    CheckInputEnter();
                }                
            } else if (state == eState.RUNAWAY) {
                if (mover.IsHaveTarget() == false) {
                    // Back home: a new wait is drawn so the cycle starts over.
                    waitTime = UnityEngine.Random.Range(waitTimeMin, waitTimeMax);
                    state = eState.WAITING;
                }
            } else if (state == eState.SCARY) {
                waitTime -= Time.deltaTime;
                if (waitTime <= 0) {
                    state = eState.STAY;
                }            
            }



            // Published on every frame while both flags hold, not just once.
            if (isEnabled == true && isUnderInput == true) {
                Publish(new EventObjectMoved(){ target = this });
            }
        }

        public void Runaway()
        {
            state = eState.RUNAWAY;
            mover.MoveTo(homePosition);

            // Disabled for the trip home, which stops the EventObjectMoved publishing until the
            // obstacle next sets out for a target.
            isEnabled = false;
        }

        public override void OnTaskStatus(Task.eTaskStatus taskStatus)
        {
            base.OnTaskStatus(taskStatus);

            // An invalid or pending task stops the obstacle where it is; a cancelled one sends it
            // back to WAITING with a zero wait, so the next OnUpdate looks for a new target at
            // once.
            if (taskStatus == Task.eTaskStatus.INVALID || taskStatus == Task.eTaskStatus.PENDING) {
                mover.Clear();
                state = eState.STAY;
            } else if (taskStatus == Task.eTaskStatus.CANCELLED) {
                state = eState.WAITING;
                waitTime = 0;
            }
        }

        public override void OnTaskFinished()
        {
            Runaway();

            // Removing the obstacle adds 1 to the THIEF_AWAY achievement counter.
            Publish(new AchievementCounterEvent()
                {
                    count = 1,
                    ev = "THIEF_AWAY"
                });
        }

        void ScaryMe()
        {
            Runaway();
        }
    }
}
