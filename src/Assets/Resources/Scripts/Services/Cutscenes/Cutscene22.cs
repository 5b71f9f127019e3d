/*
 * Cutscene that walks the MAINHERO and AURIKA workers to the sledge and hides them once none has a
 * task left, then shows the sledge and slides it to the right. Input is switched to the cutscene
 * context for the walk and restored before the sledge appears.
 */
using System.Collections;
using System.Collections.Generic;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Classes.CharacterActions;
using GartaLin;
using UnityEngine;
using GartaLin.Services;

namespace GartaLin.Cutscenes
{
	public class Cutscene22 :Cutscene
	{
		public GameObject deerSledge;
		public GameObject deactivateTarget;

		void Awake()
		{
			// The sledge stays hidden until the workers have gone, and RunSceneFinal shows it at
			// the end.
			deerSledge.gameObject.SetActive (false);
		}

		public override IEnumerator RunSceneFinal ()
		{
			yield return new WaitForSeconds (0.1f);
			// The input context pushed here is popped later in this coroutine, so the two calls
			// must stay paired.
			uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>().Push("cutscene");

			WorkerManager workerManager = uFrame.Kernel.uFrameKernel.Container.Resolve<WorkerManager> ();
			List<WorkerEntity> workers = workerManager.GetAllWorkers ();
			int idx = 0;
			foreach (WorkerEntity worker in workers) {
				if ((worker.workerType == WorkerEntity.eWorkerType.MAINHERO ||
					worker.workerType == WorkerEntity.eWorkerType.AURIKA)) {
					worker.ResetBrain ();
					worker.workerStatus = WorkerEntity.eWorkerStatus.BUSY;
					worker.brain.PushTask(
						new CharacterTaskMoveTo(
							deerSledge,
							idx
						)
					);
				}
			}

			yield return new WaitForSeconds(1);

			bool isFinished = false;
			// Polls every 0.2 s, and the loop ends only when no MAINHERO or AURIKA worker has a
			// current task.
			while (!isFinished) {
				isFinished = true;
				foreach (WorkerEntity worker in workers) {
					if ((worker.workerType == WorkerEntity.eWorkerType.MAINHERO ||
						worker.workerType == WorkerEntity.eWorkerType.AURIKA) &&
						worker.brain.GetCurrentTask () != null) {
						isFinished = false;
						break;
					}
				}

				yield return new WaitForSeconds(0.2f);
			}		

			foreach (WorkerEntity worker in workers) {
				if ((worker.workerType == WorkerEntity.eWorkerType.MAINHERO ||
					worker.workerType == WorkerEntity.eWorkerType.AURIKA)) {
					worker.Hide();
				}
			}
			yield return null;

			uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>().Pop();

			if (deactivateTarget != null) {
				deactivateTarget.SetActive(false);
			}

			deerSledge.gameObject.SetActive (true);
			deerSledge.GetComponent<Animator>().Play ("Walk");
			// Moves the sledge 15 units right over 10 s at constant speed, while the coroutine
			// itself waits only 3 s of that.
			iTween.MoveAdd (deerSledge, iTween.Hash ("amount", Vector3.right * 15, 
				"time", 10.0f, "easetype", "linear"));
			yield return new WaitForSeconds(3);
		}
	}
}
