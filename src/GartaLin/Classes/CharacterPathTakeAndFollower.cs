/*
 * Has the character fetch something before following a route. It waits for a path to the
 * interaction target, walks there, plays the action animation for half a second and completes that
 * target's task. It then walks through the targets in order, waiting for a path before each one.
 */
using GartaLin.Classes.CharacterActions;
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Classes
{
    internal class CharacterPathTakeAndFollower : CharacterEntity
    {
        public override void Awake()
        {
            base.Awake();
        }

        public bool waitPathForZeroTarget;
        public GameObject interactionTarget;

        public GameObject[] targets;

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            brain.PushTask(new CharacterTaskWaitForPath(interactionTarget));
            // With waitPathForZeroTarget, the first route leg must also be reachable before the
            // character leaves; an empty targets array skips this check.
            if (waitPathForZeroTarget == true && targets.Length > 0) {
                brain.PushTask(new CharacterTaskWaitForPath(targets[0]));
            }
            brain.PushTask(new CharacterTaskMoveTo(interactionTarget));

            brain.PushTask(new CharacterFunctionTask(x => {
                GetComponent<Animator>().SetBool("action", true);
            }));

            brain.PushTask(new CharacterTaskTimeout(0.5f));

            brain.PushTask(new CharacterFunctionTask(x => {
                GetComponent<Animator>().SetBool("action", false);
            }));

            brain.PushTask(new CharacterFunctionTask(x => {
                // The interaction target has to carry a ResourceMapEntity for this call.
                interactionTarget.GetComponent<ResourceMapEntity>().SimulateTaskComplete();
            }));

            for (int i = 0; i < targets.Length; ++i) {
                brain.PushTask(new CharacterTaskWaitForPath(targets[i]));
                brain.PushTask(new CharacterTaskMoveTo(targets[i]));
            }
        }
    }
}
