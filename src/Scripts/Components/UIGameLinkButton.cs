/*
 * Opens a configured URL when the attached Button is clicked, and can swap the button's image for
 * a sprite built from a texture.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Components
{
	public class UIGameLinkButton : MonoBehaviour {

		public string url;

		// Use this for initialization
		void Awake () {
			GetComponent<Button>().onClick.AddListener(() => {OnButtonClick();});
		}

		void OnButtonClick() {
			// An empty or null url makes the click do nothing.
			if (!string.IsNullOrEmpty(url)) {
				Application.OpenURL(url);
			}
		}

		public void SetupTexture(Texture2D texture) {
			// The sprite covers the whole texture, with its pivot at the bottom-left corner.
			Sprite sprite=Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
			GetComponent<Image>().sprite=sprite;
		}
	}
}
