/*
 * Hands a roof's SpriteRenderer and two timeouts to the LevelRuleController, which carries out the
 * timed removal; the action only collects values on entry and delegates in its first update.
 */
using GartaLin.Services;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Custom actions")]
	[UIHint(UIHint.Variable)]
	public class FSM_RemoveRoofByTime : FsmStateAction
	{
		public FsmGameObject fsmGameObject = new FsmGameObject();
		public FsmFloat maxTimeout = new FsmFloat();
		public FsmFloat maxWaitTimeout = new FsmFloat();

		private SpriteRenderer renderer;
		private float timeout;
		private float waitTimeout;

		public override void OnEnter ()
		{
			if (fsmGameObject.Value != null) {
				renderer = fsmGameObject.Value.GetComponent<SpriteRenderer>();
			}

			timeout = maxTimeout.Value;
			waitTimeout = maxWaitTimeout.Value;
		}

		public override void OnUpdate()
		{
			base.OnUpdate();

			// The action finishes only after delegating, so with no SpriteRenderer on the object
			// the state keeps updating without effect.
			if (renderer != null) {
				LevelRuleController ruleController = uFrame.Kernel.uFrameKernel.Container.Resolve<LevelRuleController> ();
				ruleController.RemoveRoof (fsmGameObject.Value, renderer, waitTimeout, timeout);

				Finish ();
			}
		}

	}
}
