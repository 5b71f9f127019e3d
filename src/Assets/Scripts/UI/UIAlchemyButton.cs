/*
 * Button that serves as a hint source for an alchemy action. Pointer enter publishes a ShowHintCmd
 * with this button as its target, and pointer exit publishes a HideHintCmd. Header, icon and price
 * are pushed in from outside through SetHeader, SetIcon and SetPrice, and the hint reads them back
 * through the IHintable getters.
 */
using GartaLin.Classes;
using GartaLin.Interfaces;
using GartaLin.Services;
using GartaLin.Utils;
using uFrame.Kernel;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;

namespace GartaLin.Components {
	public class UIAlchemyButton : uFrameComponent, IHintable, IEventSystemHandler, IPointerExitHandler, IPointerEnterHandler {
		public string header;

		/// <summary>
		/// Starts as an empty array rather than null, so GetRequire returns an array even before
		/// SetPrice is called.
		/// </summary>
		Resource[] price = new Resource[0];

		Resource[] produce = new Resource[0];

		public string GetDescription() {
			return null;
		}

		public string GetHeader() {
			// An empty or null header returns null instead of running TR._ on an empty key.
			if (!string.IsNullOrEmpty(header)) {
				return TR._(header);
			}
			return null; 
		}

		public Vector3 GetHintPosition() {
			return transform.position;
		}

		public Resource[] GetProduce() {
			return produce;
		}

		public string GetProduceString() {
			return null;
		}

		public Vector3 GetProgressBarPosition() {
			return Vector3.zero;
		}

		public void SetHeader(string buttonHeader) {
			header = buttonHeader;
		}

		public Resource[] GetRequire() {
			return price;
		}

		public string GetRequireString() {
			return null;
		}

		public Resource[] GetStack() {
			return new Resource[0];
		}

		public string GetStackString() {
			return null;
		}

		public Resource[] GetWillProduce() {
			return new Resource[0];
		}

		public void SetIcon(Sprite icon) {
			// Expects the icon Image on the first child; with no children, GetChild throws.
			transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = icon;
		}

		public string GetWillProduceString() {
			return null;
		}

		public WorkerEntity.eWorkerType GetWorkerType() {
			return WorkerEntity.eWorkerType.WORKER;
		}

		public void OnPointerEnter(PointerEventData eventData) {
			var cmd = new GartaLin.Services.ShowHintCmd();
			cmd.target = this;
			cmd.showDescription = false;
			cmd.showHeader = false;
			cmd.showStack = false;
			cmd.showWillProduce = false;
			cmd.showProduce = false;
			Publish(cmd);
		}

		public void OnPointerExit(PointerEventData eventData) {
			var cmd = new GartaLin.Services.HideHintCmd();
			cmd.target = this;
			Publish(cmd);
		}

		public void SetPrice(Resource[] price) {
			this.price = price;
		}
	}
}
