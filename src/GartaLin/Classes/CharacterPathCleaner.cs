/*
 * Clears the way for a character once path data is loaded. For each target in order, it requests
 * the path, queues a visit to every blocker on it, and then queues the walk to the target itself.
 * At each blocker the character plays its action animation for a time scaled by the blocker's
 * interaction count, then completes that blocker's task. Animator events go to whichever blocker
 * is being worked.
 */
using GartaLin;
using GartaLin.Classes.CharacterActions;
using GartaLin.Events;
using GartaLin.Services;
using UniRx;
using UnityEngine;

namespace GartaLin.Classes
{
    public class CharacterPathCleaner : CharacterEntity
    {
        public override void Awake()
        {
            base.Awake();

            this.OnEvent<EventPathLoaded>()
                .Subscribe(x => {
                    OnPathLoaded();
                });
        }

        public GameObject[] targets;
        private ITaskTarget currentTask;

        public override void OnAnimatorEvent(string ev)
        {
            base.OnAnimatorEvent(ev);
            // currentTask is set by a queued function task only when the character reaches a
            // blocker.
            currentTask.OnWorkerAnimatorEvent(ev);
        }

        public void OnPathLoaded()
        {
            for (int i = 0; i < targets.Length; ++i) {
                var request = new PathRequestEvent()
                {
                    from = gameObject,
                    to = targets[i]
                };
                // request.result is read right after Publish, so a subscriber has to fill it in
                // during the call; a null or invalid result queues no blocker visits, but the walk
                // to the target is still queued.
                Publish(request);

                if (request.result != null && request.result.IsValid() == true) {
                    var blockerObjects = request.result.GetAllBlockerObjects();
                    for (int c = 0; c < blockerObjects.Count; ++c) {
                        if (blockerObjects[c] != null) {
                            var target = blockerObjects[c].GetComponent<ITaskTarget>();

                            brain.PushTask(new CharacterTaskMoveTo(blockerObjects[c]));

                            brain.PushTask(new CharacterFunctionTask(x => {
                                // Assigned when the brain reaches this task, not when it is
                                // pushed, so animator events follow the blocker currently being
                                // worked.
                                currentTask = target;
                            }));

                            brain.PushTask(new CharacterFunctionTask(x => {
                                GetComponent<Animator>().SetBool("action", true);
                            }));

                            // Three seconds per interaction: a blocker with an interaction count
                            // of 2 keeps the action animation running for 6 seconds.
                            brain.PushTask(new CharacterTaskTimeout(target.GetInteractCount() * 3));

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

        public override void KernelLoaded()
        {
            base.KernelLoaded();
        }
    }
}
