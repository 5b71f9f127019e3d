/*
 * Captures the Text component's string once in Awake. Start and any later Translate call then
 * display TR._ applied to that captured string, so repeated calls always begin from the first
 * value and never from their own output.
 */
using UnityEngine;
using UnityEngine.UI;
using uFrame.Kernel;
using GartaLin.Utils;

namespace GartaLin.Components {
    public class TextTranslated : uFrameComponent {
        string _original;
        private Text text;

        public void Awake() {
            text = GetComponent<Text>();
            if (text != null) {
                _original = text.text;
            }
        }

        public void Start() {
            Translate();
        }

        public void Translate() {
            if (text != null) {
                text.text = TR._(_original);
            }
        }

    }
}
