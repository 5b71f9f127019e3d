/*
 * Carries workers between the two path points it is attached to. Once the path service is ready,
 * it fetches those points, snaps to the nearer one, and pairs each point with the nearer entry
 * anchor. OnPathCompleted pauses a worker whose next point is the opposite side and queues it.
 * OnUpdate starts one trip at a time: it moves to the worker's side, carries the worker as a
 * child, drops it at the far point and unpauses its mover.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GartaLin.Services;

namespace GartaLin.Classes
{
	public class TransportEntity : MapEntity
	{
		/// <summary>
		/// Filled by _Init. Its indexes match anchorPositions, which lets GetPositionForPoint map a
		/// point to its anchor.
		/// </summary>
		private PathPoint[] attachedPoints;
		public PathPoint currentPoint;
		private Vector3[] anchorPositions;

		public float speed = 2;

		private Queue<sWaitingData> queue = new Queue<sWaitingData>();

		/// <summary>
		/// Starts as WAITING, the first enum value, so the first queued worker is taken without
		/// extra setup.
		/// </summary>
		private eState currentState;

		public override void Awake ()
		{
			base.Awake ();
		}

		public override void OnSceneLoaded ()
		{
			base.OnSceneLoaded ();
		}

		public override void KernelLoaded ()
		{
			base.KernelLoaded ();

			StartCoroutine(_Init());
		}
			

		IEnumerator _Init()
		{
			var pathService = uFrame.Kernel.uFrameKernel.Container.Resolve<PathService>(); // service load not loaded in Awake
			while(!pathService.IsReady())
			{
				yield return null;
			}
			var request = new RequestAnnouncedPointsCmd(){target = this.gameObject};
			Publish(request);
			attachedPoints = request.result;

			if(Vector2.Distance(attachedPoints[0].transform.position, this.transform.position) < Vector2.Distance(attachedPoints[1].transform.position, this.transform.position))
			{
				currentPoint = attachedPoints[0];
			}
			else
			{
				currentPoint = attachedPoints[1];
			}

			// Entry point 0 goes first when it lies nearer point 0, keeping the anchor order
			// aligned with attachedPoints.
			if(Vector2.Distance(GetEntryPoint(0), attachedPoints[0].transform.position) < Vector2.Distance(GetEntryPoint(0), attachedPoints[1].transform.position))
			{
				anchorPositions = new Vector3[]{GetEntryPoint(0), GetEntryPoint(1)};
			}
			else
			{
				anchorPositions = new Vector3[]{GetEntryPoint(1), GetEntryPoint(0)};
			}

			AlignAnchor();
		}

		public void AlignAnchor()
		{
			transform.position = GetPositionForPoint(currentPoint);
		}

		public Vector3 GetPositionForPoint(PathPoint point)
		{
			return anchorPositions[Array.IndexOf(attachedPoints, point)];
		}

		public PathPoint GetOppositePoint(PathPoint point)
		{
			// Any point other than the first, including one not attached, maps to the first.
			return (attachedPoints[0] == point)?attachedPoints[1]:attachedPoints[0];
		}

		public void OnPathCompleted(Hashtable data)
		{
			var mover = data["mover"] as Mover;
			var point = data["point"] as PathPoint;

			if(mover.NextPointIs(GetOppositePoint(point)))
			{
				mover.TogglePause(true);
				// The worker is paused and skips the crossing point; the trip in _Transport later
				// places it at the far point.
				mover.SkipPoint();
				queue.Enqueue(new sWaitingData(){worker = mover.GetComponent<WorkerEntity>(), point = point});
			}
		}

		public override void OnUpdate ()
		{
			base.OnUpdate ();

			if(currentState == eState.WAITING && queue.Count>0)
			{
				currentState = eState.MOVING;
				StartCoroutine(_Transport(queue.Dequeue()));
			}
		}

		IEnumerator _Transport(sWaitingData waitingData)
		{
			yield return StartCoroutine(_MoveTo(GetPositionForPoint(waitingData.point)));

			// The original parent is saved so the worker returns to it after riding as a child.
			Transform defaultTransform = waitingData.worker.transform.parent;

			waitingData.worker.transform.SetParent(transform);
			waitingData.worker.transform.localPosition = Vector3.zero;
			yield return StartCoroutine(_MoveTo(GetPositionForPoint(GetOppositePoint(waitingData.point))));
			waitingData.worker.transform.SetParent(defaultTransform);
			waitingData.worker.transform.position = GetOppositePoint(waitingData.point).transform.position;

			waitingData.worker.mover.TogglePause(false);

			currentState = eState.WAITING;
		}

		IEnumerator _MoveTo(Vector3 position)
		{
			// Moves at speed units per second and stops once within 0.01 in 2D distance.
			while(Vector2.Distance(transform.position, position) > 0.01f)
			{
				transform.position = Vector3.MoveTowards(transform.position, position, speed*Time.deltaTime);
				yield return null;
			}
		}

		public enum eState
		{
			WAITING,
			MOVING
		}

		public struct sWaitingData
		{
			public WorkerEntity worker;
			public PathPoint point;
		}

	}
}
