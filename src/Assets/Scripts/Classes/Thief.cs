/*
 * Thief that, while idle and activated, waits a random time, then picks a reachable resource
 * target that has work. It walks there, cancels a task that has not started, takes a bag and
 * returns home. A tap, a disable event or a level win clears its queue and sends it home.
 * StartTarget sets WORKING, and the last queued step of each trip sets FREE, which reopens the
 * timer. isRunning and isHaveBag feed both the animator and the speed choice.
 */
using System;
using UniRx;
using UnityEngine;
using GartaLin.Classes.CharacterActions;
using GartaLin.Services;
namespace GartaLin.Classes
{
	public class Thief : CharacterEntity
	{
		public ResourceMapEntity[] targets;

		private Vector3 homePosition;
		private GameObject homeObject;
		/// <summary>
		/// Created lazily on the first free, activated frame, with a random value between
		/// minCheckTimeout and maxCheckTimeout.
		/// </summary>
		private Timer cTimer;
		private Animator animator;

		private bool isHaveBag;
		private bool isRunning;
		public eState state = eState.FREE;

		public float minCheckTimeout = 15;
		public float maxCheckTimeout = 30;

		float walkSpeed = 1;
		float runSpeed = 2;

		bool isThiefActivated = true;

		public override void Awake ()
		{
			base.Awake ();
			// A false state also sends the thief home through OnInputDown, while true only
			// re-enables the idle checks.
			this.OnEvent<EnableThiefCmd> ().Subscribe (x =>
			{
				isThiefActivated = x.state;
				if(x.state)return;
				OnInputDown();
			});

			homePosition = this.transform.position;
			// A separate scene object marks the start position so that move tasks have a
			// GameObject to target.
			homeObject = new GameObject("home_for_thief");
			homeObject.transform.position = homePosition;
			animator = GetComponent<Animator>();

			this.OnEvent<LevelGameWin> ().Subscribe (x =>
			{
				brain.Reset();
				mover.Clear();
				brain.PushTask(new CharacterTaskMoveTo(homeObject, 0));
				brain.PushTask(new CharacterFunctionTask(c => {
					state = eState.FREE;
				}));
			});
			
		}

		public override void OnInputDown ()
		{
			base.OnInputDown ();
			// Ignored while already running, so repeated taps neither count the achievement again
			// nor restart the return.
			if(isRunning)return;

			AchievementCounterEvent achievementCounterEvent = new AchievementCounterEvent();
			achievementCounterEvent.ev = "THIEF_CLICK";
			Publish(achievementCounterEvent);

			brain.Reset();
			mover.Clear();
			isRunning = true;
			brain.PushTask(new CharacterTaskMoveTo(homeObject, 0));
			brain.PushTask(new CharacterFunctionTask(c => {
				state = eState.FREE;
			}));
		}

		public override void Update ()
		{
			if(state == eState.FREE && isThiefActivated)
			{
				
				if(cTimer == null)cTimer = new Timer(UnityEngine.Random.Range(minCheckTimeout, maxCheckTimeout));

				if(cTimer.Tick())
				{
					cTimer.Restart(UnityEngine.Random.Range(minCheckTimeout, maxCheckTimeout));
					// THIEF ACTION
					for(int i=0; i<targets.Length; i++)
					{
						// Targets are tried in array order and null slots are skipped. The first
						// target that has work and a clear path wins, and the rest wait for the
						// next timer fire.
						if(targets[i]!=null && targets[i].IsWorkAvailable())
						{
							if(CheckPathForTarget(targets[i]))
							{
								StartTarget(targets[i]);

								break;
							}
						}
					}
				}
			}

			ProcessAnimatorParameters();

			base.Update ();
		}

		public bool CheckPathForTarget(ResourceMapEntity target)
		{
			var pathRequest = new PathRequestEvent(){from = this.gameObject, to = target.GetGameObject()};
			Publish(pathRequest);

			// The result is read back right after publishing, so a handler must fill it during
			// Publish. A missing, invalid or blocked path counts as unreachable.
			return pathRequest.result!=null && pathRequest.result.IsValid() && !pathRequest.result.IsBlocked();
		}

		protected virtual void ProcessAnimatorParameters()
		{
			animator.SetBool("free_mode", !isRunning);
			animator.SetFloat("have_bag", (isHaveBag)?1:0);
		}

		public void StartTarget(ResourceMapEntity target)
		{
			state = eState.WORKING;
			isHaveBag = false;
			isRunning = false;
			brain.PushTask(new CharacterTaskMoveTo(target.gameObject, 0));
			brain.PushTask(new CharacterFunctionTask(c => {
				// Rechecked on arrival, because the target may have lost its work during the walk.
				if(target.IsWorkAvailable())
				{
					var requestTask = new RequestTaskCmd(){taskTarget = target};
					Publish(requestTask);

					// Only a task that has not begun (none, default, pending, preparing or waiting
					// for others) is cancelled and the bag taken. A running or finished task
					// leaves the thief empty-handed, but it still runs home.
					if(requestTask.result == null || requestTask.result.status == default(Task.eTaskStatus) || requestTask.result.status == Task.eTaskStatus.PENDING || requestTask.result.status == Task.eTaskStatus.PREPARING || requestTask.result.status == Task.eTaskStatus.WAITING_OTHERS)
					{
						var cancelTaskCmd = new CancelTaskCmd(){taskTarget = target};
						Publish(cancelTaskCmd);

						target.OnTaskFinished();
						isHaveBag = true;
					}
				}
				isRunning = true;
			}));
			brain.PushTask(new CharacterTaskMoveTo(homeObject, 0));
			brain.PushTask(new CharacterFunctionTask(c => {
				state = eState.FREE;
			}));
		}

		public override void LoadConfig ()
		{
			base.LoadConfig ();
			walkSpeed = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("thief.walkspeed", 1);
			runSpeed = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("thief.runspeed", 2);
		}

		public override float GetCurrentSpeed ()
		{
			// Run speed applies only while carrying a bag, so the trip out and an empty return use
			// walk speed.
			return (isHaveBag)?GetRunSpeed():GetWalkSpeed();
		}

		public virtual float GetWalkSpeed()
		{
			return walkSpeed;
		}

		public virtual float GetRunSpeed()
		{
			return runSpeed;
		}


		public enum eState
		{
			WORKING,
			FREE
		}
	}
}
