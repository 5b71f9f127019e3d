/*
 * Cleans blockers off a character's paths like a timed cleaner, except that each stay at a blocker
 * ends on an outside signal. When path data loads, it queues for each target a visit to every
 * blocker on the path, then the walk to the target. At each blocker the action animation runs
 * until Skip clears isWaiting, and then the blocker's task is completed. Skip fires when an
 * EventTaskCreated arrives for any of the skipTriggers. The pause event freezes the animator.
 */
using GartaLin;
using GartaLin.Classes.CharacterActions;
using GartaLin.Events;
using GartaLin.Services;
using UniRx;
using UnityEngine;

namespace GartaLin.Classes
{
    public class CharacterPathCleanerByMessage : CharacterEntity
    {
        public override void Awake()
        {
            base.Awake();

            Animator animator = GetComponent<Animator>();
            // Pausing sets the animator speed to 0 and resuming restores 1; a missing animator is
            // skipped.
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
            
            this.OnEvent<EventPathLoaded>()
                .Subscribe(x => {
                    OnPathLoaded();
                });

            if (skipTriggers != null && skipTriggers.Length > 0) {
                for (int i = 0; i < skipTriggers.Length; ++i) {
                    // Copied into a local so each subscription compares against its own trigger;
                    // capturing the shared loop variable i would make every filter read the index
                    // left after the loop.
                    GameObject skipTrigger = skipTriggers[i];
                    // One subscription per trigger, and any of them ends the current wait.
                    this.OnEvent<EventTaskCreated>()
                        .Where(x => x.target.GetGameObject() == skipTrigger)
                        .Subscribe(x => {
                            Skip();
                        });
                }
            }
        }

        public GameObject[] skipTriggers;
        public GameObject[] targets;
        private ITaskTarget currentTask;
        /// <summary>
        /// Shared between Skip and the queued tasks: reset to true on reaching a blocker and polled
        /// by the wait condition.
        /// </summary>
        bool isWaiting = true;

        public override void OnAnimatorEvent(string ev)
        {
            base.OnAnimatorEvent(ev);
            currentTask.OnWorkerAnimatorEvent(ev);
        }

        public void OnPathLoaded()
        {
            for (int i = 0; i < targets.Length; ++i) {
                var request = new PathRequestEvent() {
                    from = gameObject,
                    to = targets[i]
                };
                // request.result is read right after Publish, so the path has to be supplied
                // during the call; without a valid result, only the walk to the target is queued.
                Publish(request);

                if (request.result != null && request.result.IsValid() == true) {
                    var blockerObjects = request.result.GetAllBlockerObjects();
                    for (int c = 0; c < blockerObjects.Count; ++c) {
                        if (blockerObjects[c] != null) {
                            var target = blockerObjects[c].GetComponent<ITaskTarget>();

                            brain.PushTask(new CharacterTaskMoveTo(blockerObjects[c]));

                            brain.PushTask(new CharacterFunctionTask(x => {
                                // Reset on arrival at each blocker, so a Skip received earlier,
                                // for example while walking, does not shorten this stay.
                                isWaiting = true;
                                currentTask = target;
                            }));

                            brain.PushTask(new CharacterFunctionTask(x => {
                                GetComponent<Animator>().SetBool("action", true);
                            }));

                            // Holds the character at this blocker until Skip sets isWaiting to
                            // false; with no matching trigger event, it stays here.
                            brain.PushTask(new CharacterTaskWaitCondition(x => {
                                return isWaiting == false;
                            }));

                            brain.PushTask(new CharacterFunctionTask(x => {
                                GetComponent<Animator>().SetBool("action", false);
                            }));

                            brain.PushTask(new CharacterFunctionTask(x => {
                                (target as ResourceMapEntity).SimulateTaskComplete();
                            }));
                        }
                    }
                }

                brain.PushTask(new CharacterTaskMoveTo(targets[i]));
            }
        }

        public void Skip()
        {
            isWaiting = false;
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
        }
    }
}
