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
				Services.ShowSimplebarCmd analog = new Services.ShowSimplebarCmd();
				analog.target = this;
				Publish(analog);

				Services. ProgressSimplebarCmd analog2 = new Services .ProgressSimplebarCmd();
				analog2.target = this;
				analog2.progress = timeout/maxTimeout;
				Publish(analog2);
			}
			else
			{
				GetComponent<Animator>().SetTrigger("throw");

				Services. HideSimplebarCmd analog = new Services. HideSimplebarCmd();
				analog.target = this;
				Publish(analog);
			}
				
		}

		protected override bool IsHaveNextState ()
		{
			if (stateTransforms == null) return false;
			return (level<stateTransforms.Length-1);
		}
		public override void OnUpdate ()
		{
			base.OnUpdate ();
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

					Services.HideSimplebarCmd analog2 = new Services .HideSimplebarCmd();
					analog2.target = this;
					Publish(analog2);
				}
				else
				{
					Services. ProgressSimplebarCmd analog2 = new Services .ProgressSimplebarCmd();
					analog2.target = this;
					analog2.progress = timeout/maxTimeout;
					Publish(analog2);
				}
				
			}
		}

		public bool IsHaveTaskForTarget()
		{
			var task = new RequestTaskCmd();
			task.taskTarget = this;
			Publish(task);
			bool result = (task.result!=null && task.result.status!=Task.eTaskStatus.FINISHED);
            return result;
		}
	}
}
