/*
 * Plays a scripted scene. It shows the cutscene overlay, disables input, waits until every
 * non-WORKER worker is FREE, sends each one out of home to this entity, and waits until all are
 * FREE again. It then plays a big flash, hides the workers one at a time with an optional effect,
 * hides the overlay, re-enables input after a second and publishes TASK_FINISHED with this
 * entity's guid. Workers are collected once, and null entries are skipped in every loop.
 */
using System.Collections;
using System.Linq;
using GartaLin;
using GartaLin.Classes.CharacterActions;
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Classes
{
    public class Cutscene01 : ResourceMapEntity
    {
        public override void Awake()
        {
            base.Awake();
        }

        public void StartScene()
        {
            StartCoroutine(_SceneCoroutine());
        }

        public IEnumerator _SceneCoroutine()
        {

            Publish(new ShowCutsceneCmd());
            uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>().enabled = false;

            // Only workers whose type is not WORKER take part, and the set is fixed here, so
            // workers that appear later are ignored.
            var workers = GameObject.FindObjectsOfType<WorkerEntity>().Where(x => x.workerType != WorkerEntity.eWorkerType.WORKER).ToArray();
            bool isAllFree = false;
            // Polls once per frame, so brains are reset only after all the collected workers are
            // FREE.
            while (isAllFree == false) {
                isAllFree = true;
                foreach(var worker in workers) {
                    if (worker != null) {
                        if (worker.workerStatus != WorkerEntity.eWorkerStatus.FREE) {
                            isAllFree = false;
                            break;
                        }
                    }
                }
                yield return null;
            }

            // idx counts only non-null workers, so each one gets a distinct index 0, 1, 2 for its
            // move to this entity.
            var idx = 0;


            foreach (var worker in workers) {
                if (worker != null) {
                    worker.ResetBrain();
                    // Marked BUSY here and set FREE by its last queued task; that is the status
                    // the second wait loop watches.
                    worker.workerStatus = WorkerEntity.eWorkerStatus.BUSY;
                    worker.brain.PushTask(new CharacterTaskExitHome());
                    worker.brain.PushTask(new CharacterTaskMoveTo(gameObject, idx));
                    worker.brain.PushTask(new CharacterFunctionTask(character => {
                        (character as WorkerEntity).workerStatus = WorkerEntity.eWorkerStatus.FREE;
                    }));
                    idx++;
                }
            }

            isAllFree = false;
            while (isAllFree == false) {
                isAllFree = true;
                foreach(var worker in workers) {
                    if (worker != null) {
                        if (worker.workerStatus != WorkerEntity.eWorkerStatus.FREE) {
                            isAllFree = false;
                            break;
                        }
                    }
                }
                yield return null;
            }

            Publish(new PlayFXCmd() { fxName = "fx-flash-big", position = GetFXPosition() });
            yield return new WaitForSeconds(0.5f);

            foreach (var worker in workers) {
                if (worker != null) {
                    if (string.IsNullOrEmpty(fxFinished) == false) {
                        Publish(new PlayFXCmd() { fxName = fxFinished, position = worker.GetPosition(), owner = this});
                    }

                    // The half-second wait is per worker, so three workers disappear 0.5 s apart
                    // over 1.5 s.
                    yield return new WaitForSeconds(0.5f);
                    worker.spriteRenderer.enabled = false;
                    worker.spriteRenderer.color = new Color(1,1,1, 0);
                }
            }

            Publish(new HideCutsceneCmd());
            yield return new WaitForSeconds(1);
            uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>().enabled = true;
            Publish(new GoalEventCmd() { ev = "TASK_FINISHED", data = new object[] { guid } });
            yield return null;
        }
    }
}
