/*
 * Clears isEnabled and sets eventOnDisabled on the owner's ResourceMapEntity, then finishes in the
 * same frame; the owner must carry that component.
 */
using UnityEngine;
using GartaLin;
using GartaLin.Classes;
using GartaLin.Services;

namespace HutongGames.PlayMaker.Actions
{
	[UIHint(UIHint.Variable)]
	[Tooltip("Custom actions")]
	public class FSM_DisableObjectWithNotification : FsmStateAction
	{
		public override void OnEnter ()
		{
			// Деактивируем
			Owner.GetComponent<ResourceMapEntity> ().isEnabled = false;
			Owner.GetComponent<ResourceMapEntity> ().eventOnDisabled = true;
			Finish ();
		}
	}
}
