/*
 * One icon-and-number row in a resource hint, filled through setters from UIHintResources.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Utils;

namespace GartaLin.Components
{
	public class UIHintResourceSlot : MonoBehaviour 
	{
		Image icon;
		Text text;

		public void Awake()
		{
			// Takes the first Image and Text found on this object or its children, so the
			// hierarchy order decides which are used.
			icon = GetComponentInChildren<Image>();
			text = GetComponentInChildren<Text>();
		}

		public void SetIcon(string path) 
		{
			// Icons are looked up by path in SpriteDatabase.
			icon.sprite = SpriteDatabase.GetSprite(path);
		}

		public void SetText(string text)
		{
			this.text.text = text;
		}

		public void SetTextColor(Color color)
		{
			text.color = color;
		}

	}
}
