/*
 * Passes button clicks and pointer hover from a UI button to a target ResourceMapEntity, and lets
 * callers set the button's sprite and interactability.
 */
using UnityEngine;
using uFrame.Kernel;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GartaLin.Classes;

namespace GartaLin.Components {
	public class UIInteractButton : uFrameComponent, IPointerExitHandler, IPointerEnterHandler
	{
		public ResourceMapEntity target;
		public Sprite[] states;

		Button button;
		Image image;

		void Awake()
		{
			button=GetComponent<Button>();
			image=GetComponent<Image>();
			// The click reaches the target by SendMessage on the name "OnInteractButtonClick", so
			// the receiver is found by that name at runtime.
			button.onClick.AddListener(() => {target.SendMessage("OnInteractButtonClick");});
		}

		/// <summary>
		/// idx must be a valid index into states; disabling the button still swaps the sprite.
		/// </summary>
		public void SetState(int idx, bool isEnabled)
		{
			button.interactable=isEnabled;
			image.sprite=states[idx];
		}

		/// <summary>
		/// Hover is forwarded to the target whether or not the button is interactable.
		/// </summary>
		public void OnPointerEnter (PointerEventData eventData)
		{
			target.OnInputEnter();
		}

		public void OnPointerExit (PointerEventData eventData)
		{
			target.OnInputExit();
		}
	}
}
