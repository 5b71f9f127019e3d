/*
 * PlayMaker action that sends the owner's Mover toward the target object and holds the state until
 * the move ends. On entry it also publishes a path-unlink command for the owner.
 */
using UnityEngine;
using GartaLin.Classes;
using GartaLin.Classes.CharacterActions;
using uFrame.Kernel;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Character control")]
	[Tooltip("Move character to position")]
	public class FSM_MoveCharacter : FsmStateAction
	{
		[UIHint(UIHint.Variable)]
		[Tooltip("Target point")]
		public FsmGameObject go = new FsmGameObject();

		private global::GartaLin.Mover mover;

		public override void Awake ()
		{
			base.Awake ();
		}

		public override void Reset ()
		{
			base.Reset ();
			go.Value = null;
		}

		public override void OnEnter ()
		{
			// With no target the action finishes at once, and no mover is looked up.
			if (go.Value != null) {
				mover = Owner.GetComponent<global::GartaLin.Mover>();
				mover.MoveTo(
					go.Value
				);
				uFrame.Kernel.uFrameKernel.Instance.Publish
					(
						new global::GartaLin.PathRemoveObjectLinkCmd() { 
							target = mover.gameObject 
						}
					);
			} else {
				Finish ();
			}
		}

		public override void OnUpdate ()
		{
			base.OnUpdate ();
			// This is polled every frame, and the state continues only while the mover still has a
			// target.
			if (!mover.IsHaveTarget ()) {
				Finish ();
			}
		}
	}
}
