/*
 * Shows a translated hint panel while the pointer is over this object. After a delay it fades the
 * hint's CanvasGroup in, and it hides the panel at once on exit.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GartaLin.Utils;

namespace GartaLin.Components
{
	public class UIHintable : MonoBehaviour, IPointerExitHandler, IPointerEnterHandler  {

		public CanvasGroup hintGroup;
		public Text hintText;

		public string text;

		public float delay;

		public float showSpeed=3;

		public void Awake()
		{
			HideHint();
		}

		/// <summary>
		/// Stopping the coroutines first keeps a pending fade from making the hint visible again
		/// after it is hidden.
		/// </summary>
		public void HideHint()
		{
			StopAllCoroutines();
			hintGroup.alpha=0;
			hintGroup.gameObject.SetActive(false);
		}

		public void OnPointerEnter (PointerEventData eventData)
		{
			StartCoroutine(_ShowHint());
		}

		public IEnumerator _ShowHint()
		{
			hintGroup.gameObject.SetActive(true);
			hintText.text=TR._(text);
			// The panel is active but still transparent during the delay.
			yield return new WaitForSeconds(delay);
			float t=0;
			// Alpha rises by showSpeed per second; with showSpeed 3 the fade takes about a third
			// of a second.
			while (t<1)
			{
				t+=Time.deltaTime*showSpeed;
				hintGroup.alpha=t;
				yield return null;
			}
			// Clamps the overshoot from the last frame.
			hintGroup.alpha=1;
		}

		public void OnPointerExit (PointerEventData eventData)
		{
			HideHint();
		}
	}
}
