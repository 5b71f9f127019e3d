/*
 * Counts down from time after entry, then publishes a PlayFXCmd through the target's Entity and
 * finishes; each update subtracts the frame time from the delay.
 */
using HutongGames.PlayMaker;
using GartaLin.Services;
using UnityEngine;

[HutongGames.PlayMaker.Tooltip("Custom actions")]
[UIHint(UIHint.Variable)]
public class FSM_PlayFXByTime : FsmStateAction
{
	private GartaLin.Entity entity;
	// Оставшееся время задержки
	private float timer;

	// Целевой объект
	public FsmGameObject go = new FsmGameObject();
	// Время задержки
	public FsmFloat time = new FsmFloat();
	// Имя звука
	public FsmString fxName = new FsmString();
	// Позиция звука
	public FsmVector3 fxPosition = new FsmVector3();

	public override void Reset()
	{
		base.Reset ();
		go.Value = null;
		time.Value = 0;
		fxName.Value = null;
	}

	public override void OnUpdate()
	{
		// No Entity was found on entry, so there is nothing to publish through.
		if (entity == null) {
			return;
		}

		timer -= Time.deltaTime;
		if (timer < 0) {
			Vector3 playPosition;
			// A zero vector means unset: (0,0,0) falls back to the entity's position, while
			// (1,0,0) is used as given.
			if(fxPosition.Value.sqrMagnitude > 0.0f) {
				playPosition = fxPosition.Value;
			} else {
				playPosition = entity.transform.position;
			}

			entity.Publish (
				new PlayFXCmd()
				{
					owner = entity,
					fxName = fxName.Value,
					position = playPosition
				}
			);

			Finish();
		}
	}

	public override void OnEnter()
	{
		timer = time.Value;
		if (go.Value != null) {
			entity = go.Value.GetComponent<GartaLin.Entity>();
		}
	}

}
