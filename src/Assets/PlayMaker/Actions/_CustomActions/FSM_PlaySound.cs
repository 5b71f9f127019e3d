/*
 * Waits the given number of seconds after entry, then asks the SoundManager singleton to play the
 * named sound and finishes.
 */
using HutongGames.PlayMaker;
using GartaLin.Services;
using UnityEngine;

[HutongGames.PlayMaker.Tooltip("Custom actions")]
[UIHint(UIHint.Variable)]
public class FSM_PlaySound : FsmStateAction
{
	// Целевой объект
	public FsmGameObject go = new FsmGameObject();
	// Время задержки
	public FsmFloat time = new FsmFloat();
	// Имя звука
	public FsmString soundName = new FsmString();
	// Позиция звука
	public FsmVector3 soundPosition = new FsmVector3();
	// Оставшееся время задержки
	private float timer;

	public override void Reset()
	{
		base.Reset();
		go.Value = null;
		time.Value = 0;
		soundName.Value = null;
	}

	public override void OnUpdate()
	{
		timer -= Time.deltaTime;
		// The test is strict, so a delay of 0 still plays on the first update rather than in
		// OnEnter.
		if (timer < 0) {
			// Play sound here
			SoundManager.GetInstance ().PlaySound (soundName.Value);
			Finish ();
		}
	}

	public override void OnEnter ()
	{
		timer = time.Value;
	}

}
