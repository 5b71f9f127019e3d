/*
 * Queues a route on kernel load: for each target in order, it waits until a path exists and then
 * walks there. After the last target it can publish a goal event named by questEventOnFinish, and
 * it sends PATH_REACHED to an attached PlayMakerFSM.
 */
using GartaLin.Classes.CharacterActions;
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Classes
{
    internal class CharacterPathFollower : CharacterEntity
    {
        public override void Awake()
        {
            base.Awake();
        }

        public string questEventOnFinish;

        public GameObject[] targets;

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            for (int i = 0; i < targets.Length; ++i) {
                brain.PushTask(new CharacterTaskWaitForPath(targets[i]));
                brain.PushTask(new CharacterTaskMoveTo(targets[i]));
            }

            // A null or empty name skips the goal event.
            if (string.IsNullOrEmpty(questEventOnFinish) == false) {
                brain.PushTask(new CharacterFunctionTask(character => {
                    Publish(new GoalEventCmd() { ev = questEventOnFinish });
                }));
            }

            // The FSM is looked up once here; its event is queued after the final leg.
            PlayMakerFSM fsm = GetComponent<PlayMakerFSM>();
            if (fsm != null) {
                brain.PushTask(new CharacterFunctionTask(character => {
                    fsm.SendEvent("PATH_REACHED");
                }));
            }
        }
    }
}
