/*
 * Removes a roof object through its RoofEntity, or deactivates it when that component is absent;
 * an empty target is ignored, and the action always finishes on entry.
 */
using GartaLin.Classes;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Roofs")]
	[Tooltip("Remove roof")]
	public class FSM_RemoveRoof : FsmStateAction
	{
		[UIHint(UIHint.Variable)]
		[Tooltip("Roof object")]
		public FsmGameObject go = new FsmGameObject();

		public override void Reset ()
		{
			base.Reset ();
			go.Value = null;
		}

		public override void OnEnter ()
		{
			if (go.Value != null) {
				RoofEntity roofEntity = go.Value.GetComponent<RoofEntity>();
				if (roofEntity != null) {
					roofEntity.Remove();
				} else {
					go.Value.SetActive(false);
				}
			}
			Finish ();
		}
	}
}
