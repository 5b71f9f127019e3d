using GartaLin.Services;
using uFrame.Kernel;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Показывает диалог из конфига dialogues (ShowDialogueCmd); когда его закроют, DialogueService
	/// рассылает событие DIALOGUE_CLOSED.
	/// </summary>
	[UIHint(UIHint.Variable)]
	[Tooltip("Custom actions")]
	public class FSM_ShowDialogue : FsmStateAction
	{
		// Имя диалога
		public FsmString dialogue = new FsmString();

		public override void OnEnter ()
		{
			uFrame.Kernel.uFrameKernel.Instance.Publish(
				new ShowDialogueCmd() { name = dialogue.Value }
			);

			// Finishes right after publishing and does not wait for the dialogue; its closing
			// arrives as a separate event.
			Finish ();
		}
	}
}
