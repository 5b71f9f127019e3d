/*
 * Fills the child resource slots of a hint with a cost list: an icon, a count and a colour for
 * each resource. Costs the player cannot afford turn red. For worker types other than WORKER, the
 * first slot is reserved for the worker and the resources shift one slot along. Slots beyond the
 * list are hidden.
 */
using UnityEngine;
using GartaLin.Classes;
using GartaLin.Services;
using uFrame.Kernel;

namespace GartaLin.Components {
	public class UIHintResources : MonoBehaviour {

		UIHintResourceSlot[] slots;
		private ResourceManager _resourceManager;

		/// <summary>
		/// Resolved lazily from the uFrame kernel container on first use, unless a value was
		/// assigned earlier.
		/// </summary>
		public ResourceManager resourceManager {
			get {
				if (_resourceManager == null) {
					_resourceManager = uFrameKernel.Container.Resolve<ResourceManager>();
				}
				return _resourceManager;
			}
			set {
				_resourceManager = value;
			}
		}

		private WorkerManager _workerManager;

		public WorkerManager workerManager {
			get {
				if (_workerManager == null) {
					_workerManager = uFrameKernel.Container.Resolve<WorkerManager>();
				}
				return _workerManager;
			}
			set {
				_workerManager = value;
			}
		}

		readonly Color normalTextColor = new Color(36 / 255f, 09 / 255f, 01 / 255f, 255f);

		public void Awake()
		{
			// Slots are taken in hierarchy order, which sets their display order.
			slots = GetComponentsInChildren<UIHintResourceSlot>();
		}

		/// <summary>
		/// Shows a cost of one worker of the given type. The slot turns red when no such worker is
		/// available. On click, a missing worker shows "-1" and calls MarkBuilding, while an
		/// available worker hides the slot.
		/// </summary>
		private void BrotherHandler(UIHintResourceSlot slot, WorkerEntity.eWorkerType workerType, bool click)
		{
			slot.gameObject.SetActive(true);
			slot.SetText("1");
			slot.SetIcon("Icons/SimpleResources/" + workerType.ToString().ToLower());
			slot.SetTextColor(normalTextColor);
			// The colour is reset to normal first, so a slot reused from an earlier hint does not
			// stay red.
			if (!workerManager.IsHaveWorker(workerType)) 
			{
				slot.SetTextColor(Color.red);
				if (click)
				{
					slot.SetText("-1");
					MarkBuilding(workerType);
				}
			}
			else
			if (click)
			{
				slot.gameObject.SetActive(false);
			}
		}

		private void MarkBuilding(WorkerEntity.eWorkerType workerType)
		{
			LivingBuilding[] houses = GameObject.FindObjectsOfType<LivingBuilding>();
			foreach (var house in houses)
			{

			}
		}

		/// <summary>
		/// Resources must not be null; the non-WORKER branch also needs at least one slot for the
		/// worker.
		/// </summary>
		public void Setup(Resource[] resources, bool checkResources = false, WorkerEntity.eWorkerType workerType=WorkerEntity.eWorkerType.WORKER, bool click=false) {
			// WORKER means no worker cost is shown, so resource i maps straight to slot i.
			if (workerType==WorkerEntity.eWorkerType.WORKER)
			{
				for (int i = 0; i < slots.Length; i++) {
					if (i < resources.Length) {
						slots[i].gameObject.SetActive(true);
						slots[i].SetText(resources[i].Count.ToString());
						slots[i].SetIcon("Icons/SimpleResources/" + resources[i].Type.ToString().ToLower());
						slots[i].SetTextColor(normalTextColor);

						if (checkResources) 
						{
							// Red when stock is below the cost or the count is negative; for
							// example, 3 wood held against a cost of 5 gives red.
							if (resourceManager.GetCount(resources[i].Type) < resources[i].Count || resources[i].Count<0) 
							{
								slots[i].SetTextColor(Color.red);
							}
						}
					} else {
						slots[i].gameObject.SetActive(false);
					}
				}
			}
			else
			{
				BrotherHandler(slots[0], workerType, click);
				// Example: with 3 slots and 1 resource, slot 0 shows the worker, slot 1 shows
				// resources[0], and slot 2 is hidden because 2 < 1+1 fails.
				for (int i = 1; i < slots.Length; i++) {
					if (i < resources.Length+1) {
						slots[i].gameObject.SetActive(true);
						slots[i].SetText(resources[i-1].Count.ToString());
						slots[i].SetIcon("Icons/SimpleResources/" + resources[i-1].Type.ToString().ToLower());
						slots[i].SetTextColor(normalTextColor);
						
						if (checkResources) 
						{
							if (resourceManager.GetCount(resources[i-1].Type) < resources[i-1].Count || resources[i-1].Count<0) 
							{
								slots[i].SetTextColor(Color.red);
							}
						}
					} else {
						slots[i].gameObject.SetActive(false);
					}
				}
			}
		}
	}
}
