/*
 * Cutscene that sends the MAINHERO and AURIKA workers to the object named exit. As each arrives it
 * is hidden and the wagon is told which rider to show. It then publishes a TRAIN_DRIVE achievement
 * count and starts the wagon, with input held in the cutscene context until then.
 */
using System;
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
	public class Cutscene25 : Cutscene
	{
		public GameObject vagon;

		private void Awake()
		{
			
		}

		public override IEnumerator RunSceneFinal ()
		{
			yield return new WaitForSeconds (0.1f);
			uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>().Push("cutscene");

			WorkerManager workerManager = uFrame.Kernel.uFrameKernel.Container.Resolve<WorkerManager> ();
			List<WorkerEntity> workers = workerManager.GetAllWorkers ();
			List<WorkerEntity> workersForWait = new List<WorkerEntity> ();
			int idx = 0;
			foreach (WorkerEntity worker in workers) {
				if ((worker.workerType == WorkerEntity.eWorkerType.MAINHERO ||
					worker.workerType == WorkerEntity.eWorkerType.AURIKA)) {
					Debug.Log("Start running: " + worker);
					// When isNeedHideHome is set, the worker exits home before receiving its move
					// task.
					if (worker.isNeedHideHome) {
						worker.ExitHome();
					}
					worker.ResetBrain ();
					worker.workerStatus = WorkerEntity.eWorkerStatus.BUSY;
					worker.brain.PushTask(
						new CharacterTaskMoveTo(
							GameObject.Find("exit"),
							idx
						)
					);
					workersForWait.Add (worker);
				}
			}

			yield return new WaitForSeconds(1.0f);

			bool isFinished = false;
			workers = workersForWait;
			Debug.Log ("Waiting for workers:" + workers.Count);
			// A worker with no current task is hidden and reported to the wagon; any worker still
			// busy keeps the loop going for another 0.2 s pass.
			while (!isFinished) {
				isFinished = true;
				foreach (WorkerEntity worker in workers) {
					if (worker.workerType == WorkerEntity.eWorkerType.MAINHERO && worker.brain.GetCurrentTask () == null) {
						worker.Hide ();
						vagon.SendMessage ("SetAlicia");
					} else if (worker.workerType == WorkerEntity.eWorkerType.AURIKA && worker.brain.GetCurrentTask () == null) {
						worker.Hide ();
						vagon.SendMessage ("SetWorker");
					} else {
						isFinished = false;
					}
				}

				yield return new WaitForSeconds(0.2f);
			}		

			Debug.Log ("Start running trolley");
			// Counts one TRAIN_DRIVE step for achievements before the wagon starts.
			uFrame.Kernel.uFrameKernelExtensions.Publish(
				uFrame.Kernel.uFrameKernel.Instance, 
				new AchievementCounterEvent() {
					count = 1,
					ev = "TRAIN_DRIVE"
				}
			);
			vagon.SendMessage("StartRun");
			uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>().Pop();
		}
	}
}
