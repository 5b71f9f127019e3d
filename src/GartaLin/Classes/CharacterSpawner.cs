/*
 * Sends a character to an activation target, where it can play a one-second gathering animation.
 * It then activates that target, walks to the exit and deactivates itself. StartAction queues the
 * run, either as soon as a path to the activation target exists or each time an EventTaskCreated
 * arrives for the trigger target.
 */
using System.Linq;
using GartaLin;
using GartaLin.Classes.CharacterActions;
using GartaLin.Services;
using UniRx;
using UnityEngine;

namespace GartaLin.Classes
{
    public class CharacterSpawner : CharacterEntity
    {
        public override void Awake()
        {
            base.Awake();
            // Both targets are required; without either one, the spawner deactivates itself and
            // subscribes to nothing.
            if (activationTarget == null || exitTarget == null) {
                gameObject.SetActive(false);
                return;
            }

            if (triggerTarget != null) {
                // Each matching event calls StartAction again and queues another full run.
                this.OnEvent<EventTaskCreated>().Where(x => x.target.GetGameObject() == triggerTarget.GetGameObject()).Subscribe(x => {
                    StartAction();
                });
            } else {
                // Without a trigger, the run is queued at once, behind a wait for the path.
                brain.PushTask(new CharacterTaskWaitForPath(activationTarget));
                StartAction();
            }
        }

        public ResourceMapEntity triggerTarget;
        public GameObject activationTarget;
        public GameObject exitTarget;
        public bool useGatheringAnimation;

        public virtual void StartAction()
        {
            brain.PushTask(new CharacterTaskMoveTo(activationTarget));

            if (useGatheringAnimation == true) {
                brain.PushTask(new CharacterFunctionTask(x => x.GetComponent<Animator>().SetBool("action", true)));
                brain.PushTask(new CharacterTaskTimeout(1));
                brain.PushTask(new CharacterFunctionTask(x => x.GetComponent<Animator>().SetBool("action", false)));
            }

            brain.PushTask(new CharacterFunctionTask(x => {
                // activationTarget is a GameObject, so .gameObject is the object itself.
                activationTarget.gameObject.SetActive(true);
            }));
            brain.PushTask(new CharacterTaskMoveTo(exitTarget));
            brain.PushTask(new CharacterFunctionTask(x => {
                gameObject.SetActive(false);
            }));
        }
    }
}
