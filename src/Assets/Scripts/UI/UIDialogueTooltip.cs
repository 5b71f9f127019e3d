/*
 * Tooltip that, once Awake has found its icon and text children, shows a sprite fetched from
 * SpriteDatabase by name and the given text passed through TR._.
 */
using GartaLin.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Components {
    public class UIDialogueTooltip : UnityEngine.MonoBehaviour {
        Image icon;
        Text text;

        public void Awake() {
            icon = transform.FindChild("icon/Image").GetComponent<Image>();
            text = transform.FindChild("back/Text").GetComponent<Text>();
        }

        public void Setup(string icon, string text) {
            this.icon.sprite = SpriteDatabase.GetSprite(icon);
            this.text.text = TR._(text);
        }
    }
}
