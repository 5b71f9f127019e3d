/*
 * Shows dialogue lines one at a time in a shared UI panel. Setup caches the panel and its child
 * windows, hides the panel, and maps the show and hide commands onto ShowDialogue and HideTooltip.
 * ShowDialogue reads the named config section into a queue and displays the first entry. Update
 * then moves through the rest each time the dialogue input lands on the panel, and broadcasts
 * DIALOGUE_CLOSED once the queue is empty. While the panel is open a "dialogue" input layer is
 * pushed and the level time panel is hidden; hiding the panel undoes both.
 */
using uFrame.IOC;
using uFrame.Kernel;
using UnityEngine;
using UnityEngine.EventSystems;
using GartaLin.Components;
using System.Collections.Generic;
using GartaLin.Classes;
using GartaLin.Services;
using UniRx;
using UnityEngine.UI;

namespace GartaLin.Services
{
	public class DialogueService : SystemServiceMonoBehavior
	{
		[Inject] public InputService inputService;

		Transform panelTransform;
		
		UIDialogueTooltip[] windows;

		public override void Setup ()
		{
			base.Setup ();

			// GameObject.Find only finds active objects, so the panel must be active in the scene
			// when Setup runs.
			panelTransform = GameObject.Find("dialogues-panel").transform;
			// Without the includeInactive flag, windows that are inactive at this moment are not
			// collected.
			windows = panelTransform.gameObject.GetComponentsInChildren<UIDialogueTooltip>();
			panelTransform.gameObject.SetActive(false);

			OnEvent<ShowDialogueCmd>().Subscribe(x => {
				ShowDialogue (x.name, x.addInputLayer);
			});

			OnEvent<HideDialogueCmd>().Subscribe(x => {
				HideTooltip();
			});
		}

		public void ShowDialogue(string name, bool addInputLayer = true)
		{
			var section = ConfigDatabase.instance.GetSection("dialogues", name);
			var nodes = section.GetStringArray("node");
			// Each node needs exactly three colon-separated parts: icon, text and window index.
			// For example "hero:Hello:1" queues icon "hero", text "Hello" on window 1. Text that
			// contains a colon gives more parts and the node is skipped. A non-numeric third part
			// makes int.Parse throw.
			foreach (var node in nodes) {
				var sp = node.Split(':');
				if(sp.Length == 3)
				{
					showQueue.Add(new sDialogue{icon = sp[0], text = sp[1], p=int.Parse(sp[2])});
				}
			}
			// New entries are appended to whatever is still queued. Only the head is shown now;
			// Update shows the rest.
			if(showQueue.Count > 0)
			{
				ShowTooltip(showQueue[0].icon, showQueue[0].text, showQueue[0].p, addInputLayer);
				showQueue.RemoveAt(0);
			}
		}

		public void ShowTooltip(string icon, string text, int p, bool addInputLayer = true)
		{
			panelTransform.gameObject.SetActive(true);
			// Every window gets the same icon and text, but only the one whose index equals p
			// stays active. A p outside the array leaves the panel open with no visible window.
			for (int i = 0; i < windows.Length; i++)
			{
				windows[i].gameObject.SetActive(i == p); 
				windows[i].Setup("Icons/Dialogues/"+icon, text);
			}
			if(addInputLayer)
				inputService.Push("dialogue");
			LevelTimeService levelTimeService = uFrameKernel.Container.Resolve<LevelTimeService>();
			levelTimeService.HidePanel();
		}

		public void HideTooltip()
		{
			panelTransform.gameObject.SetActive(false);
			// The layer is popped only when "dialogue" is the top frame, so a layer pushed above
			// it is left in place.
			if(inputService.GetCurrentFrame() == "dialogue")
				inputService.Pop();

			LevelTimeService levelTimeService = uFrameKernel.Container.Resolve<LevelTimeService>();
			levelTimeService.ShowPanel();
		}

		List<sDialogue> showQueue = new List<sDialogue>();

		struct sDialogue
		{
			public string icon;
			public string text;
			public int p;
		}

		public void Update()
		{
			if(uFrameKernel.IsKernelLoaded && panelTransform.gameObject.activeSelf && inputService.GetInputDown("dialogue"))
			{
				PointerEventData pointerData = new PointerEventData(EventSystem.current);
				pointerData.position = Input.mousePosition;
				List<RaycastResult> results = new List<RaycastResult>();
				EventSystem.current.RaycastAll(pointerData, results);
				
				bool clickedPanel = false;
				for (int i = 0; i < results.Count; i++) {
					// Only direct children of the panel count as a hit, which means the dialogue
					// windows themselves. Clicks elsewhere leave the dialogue open.
					if(results[i].gameObject.transform.parent == panelTransform)
					{
						clickedPanel = true;
						break;
					}
				}

				if(clickedPanel)
				{
					// Hiding and then showing pops and re-pushes the input layer and toggles the
					// time panel between entries.
					HideTooltip();
					if(showQueue.Count > 0)
					{
						ShowTooltip(showQueue[0].icon, showQueue[0].text, showQueue[0].p);
						showQueue.RemoveAt(0);
					}
					else
					PlayMakerFSM.BroadcastEvent("DIALOGUE_CLOSED");
				}
			}
		}

		public bool IsDialogShow()
		{
			return panelTransform.gameObject.activeSelf;
		}
	}
}
