/*
 * Resource step that counts down restoretime after a task finishes while further levels remain,
 * showing progress on a simple bar. If no unfinished task targets it before the countdown ends, it
 * falls back to level 0, reloads its config and hides the bar. Each counting frame publishes the
 * remaining fraction, and finishing at the last level hides the bar instead.
 */
using UnityEngine;
using GartaLin;
using UnityEngine.UI;

namespace GartaLin.Classes
{
	public class TimerEntity : ResourceStepEntity
	{
		public float timeout = -1;
		public float maxTimeout = -1;

		public override void Awake ()
		{
			base.Awake ();
			deactivateOnFinished = false;
		}

		public override void OnTaskFinished ()
		{
			base.OnTaskFinished ();			
			if(IsHaveNextState())
			{
				GetComponent<Animator>().SetTrigger("throw");
				timeout = config.GetFloat("restoretime", 0);
				maxTimeout = config.GetFloat("restoretime", 0);
				Services.ShowSimplebarCmd showCmd = new Services.ShowSimplebarCmd();
				showCmd.target = this;
				Publish(showCmd);

				Services. ProgressSimplebarCmd progressCmd = new Services .ProgressSimplebarCmd();
				progressCmd.target = this;
				progressCmd.progress = timeout/maxTimeout;
				Publish(progressCmd);
			}
			else
			{
				GetComponent<Animator>().SetTrigger("throw");

				Services. HideSimplebarCmd hideCmd = new Services. HideSimplebarCmd();
				hideCmd.target = this;
				Publish(hideCmd);
			}
				
		}

		protected override bool IsHaveNextState ()
		{
			if (stateTransforms == null) return false;
			// With three state transforms, levels 0 and 1 still have a next state and level 2 does
			// not. Without transforms there is no next state.
			return (level<stateTransforms.Length-1);
		}
		public override void OnUpdate ()
		{
			base.OnUpdate ();
			// Level 0 never counts down. An unfinished task targeting this entity pauses the timer
			// without resetting it.
			if(IsHaveNextState() && !IsHaveTaskForTarget() && level>0)
			{
				timeout-=Time.deltaTime;

				if(timeout<0)
				{
					level = 0;
					SetState(level);
					ResetConfig();
					LoadConfig();
					timeout = config.GetFloat("restoretime", 0);
					maxTimeout = config.GetFloat("restoretime", 0);

					Services.HideSimplebarCmd hideCmd = new Services .HideSimplebarCmd();
					hideCmd.target = this;
					Publish(hideCmd);
				}
				else
				{
					Services. ProgressSimplebarCmd progressCmd = new Services .ProgressSimplebarCmd();
					progressCmd.target = this;
					progressCmd.progress = timeout/maxTimeout;
					Publish(progressCmd);
				}
				
			}
		}

		public bool IsHaveTaskForTarget()
		{
			var request = new RequestTaskCmd();
			request.taskTarget = this;
			Publish(request);
			return (request.result!=null && request.result.status!=Task.eTaskStatus.FINISHED);
		}
	}
}
