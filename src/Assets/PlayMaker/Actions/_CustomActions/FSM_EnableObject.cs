/*
 * Re-enables the target's ResourceMapEntity and clears its eventOnDisabled flag, then publishes a
 * GoalUpdateAttentionCmd and finishes in the same frame.
 */
using UnityEngine;
using GartaLin;
using GartaLin.Classes;
using GartaLin.Services;
using uFrame.Kernel;

namespace HutongGames.PlayMaker.Actions
{
	[UIHint(UIHint.Variable)]
	[Tooltip("Custom actions")]
	public class FSM_EnableObject : FsmStateAction
	{
		public FsmGameObject gameObject = new FsmGameObject ();

		public override void OnEnter ()
		{
			if (gameObject.Value != null && gameObject.Value.GetComponent<ResourceMapEntity>() != null) {
				gameObject.Value.GetComponent<ResourceMapEntity>().isEnabled = true;
				gameObject.Value.GetComponent<ResourceMapEntity>().eventOnDisabled = false; 
			}

			// This is published even when the target is missing or has no ResourceMapEntity.
			uFrame.Kernel.uFrameKernel.Instance.Publish(
				new GoalUpdateAttentionCmd()
			);

			Finish ();
		}
	}
}
