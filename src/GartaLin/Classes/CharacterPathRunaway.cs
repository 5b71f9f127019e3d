/*
 * Walks the character through its targets in order, and each leg starts only when the trigger
 * object is inactive and a path to that target exists.
 */
using GartaLin.Classes.CharacterActions;
using UnityEngine;

namespace GartaLin.Classes
{
    internal class CharacterPathRunaway : CharacterEntity
    {
        public override void Awake()
        {
            base.Awake();
        }

        public GameObject[] targets;
        public GameObject trigger;

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            for (int i = 0; i < targets.Length; ++i) {
                // Re-checked before every leg, so if the trigger becomes active again, the
                // character halts at its current target until the trigger goes inactive.
                brain.PushTask(new CharacterTaskWaitCondition(x => {
                    return !trigger.activeSelf;
                }));
                brain.PushTask(new CharacterTaskWaitForPath(targets[i]));
                brain.PushTask(new CharacterTaskMoveTo(targets[i]));
            }
        }
    }
}
