/*
 * Start-of-level prompt. Show fades the panel in and pushes the ui-start-panel input context, and
 * Update then pulses its alpha until that input is pressed. The press hides the panel, publishes
 * LevelGameStart and reports the level start with its game mode to analytics.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GartaLin;
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine.Analytics.Experimental;

namespace GartaLin.Components
{
	public class UIStartPanel : BaseWindow
	{
		private InputService inputService;
		private bool isShowing;
		private float showTime;

		public UIStartPanel()
		{

		}

		public override void Awake()
		{
			base.Awake();
		}

		public override void KernelLoaded()
		{
			base.KernelLoaded();
			inputService = uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>(null, false, new object[]
			{

			});
			gameObject.SetActive (false);
		}

		public override void Show()
		{
			// Pulsing waits until the fade-in completes, when OnShowComplete sets this.
			isShowing = false;
			gameObject.SetActive (true);
			group.alpha = 0;
			iTween.ValueTo (gameObject, iTween.Hash (
				"from", 0,
				"to", 1,
				"onupdate", "OnAlphaUpdate",
				"time", 0.2f,
				"oncomplete", "OnShowComplete"));
			group.interactable = true;
			group.blocksRaycasts = true;
			inputService.Push ("ui-start-panel");
		}

		public void OnShowComplete(){
			isShowing = true;
			// Starting at pi/2 makes the pulse begin from full alpha, since |sin(pi/2)| is 1.
			showTime = (float)Math.PI / 2;
		}

		public override void Hide()
		{
			// Stops a running fade so it cannot set alpha again after hiding.
			iTween.Stop (gameObject);

			group.alpha = 0;
			group.interactable = false;
			group.blocksRaycasts = false;
			inputService.Pop ();

			gameObject.SetActive (false);
		}

		public void Update()
		{
			// Nothing runs until the kernel is loaded, as inputService is resolved in
			// KernelLoaded.
			if (uFrame.Kernel.uFrameKernel.IsKernelLoaded) {
				if (isShowing && group.interactable) {
					showTime += Time.deltaTime;
					// Alpha follows |sin|, going from 1 to 0 and back every pi seconds.
					group.alpha = Mathf.Abs (Mathf.Sin (showTime));
				}

				// The interactable check keeps the press from being handled while hidden, since
				// Hide clears it.
				if (group.interactable && inputService.GetInputDown ("ui-start-panel")) {
					Hide ();

					Publish (new LevelGameStart ());

					int currentLevel = uFrame.Kernel.uFrameKernel.Container.Resolve<LevelSettingsService> ().currentLevel;
					eGameMode gameMode = uFrame.Kernel.uFrameKernel.Container.Resolve<LevelRuleController> ().GetGameMode ();
					AnalyticsEvent.LevelStart (
						currentLevel, 
						currentLevel.ToString(),
						new Dictionary<string, object> {
							{ "gamemode", gameMode.ToString () }
						}
					);
					Publish (
						new SendAnalyticsEvent {
							name = "LevelStarted",
							parameters = new Dictionary<string, object> {
								{ "level", currentLevel.ToString () },
								{ "gamemode", gameMode.ToString () }
							}
						}
					);
				}
			}
		}

	}
}
