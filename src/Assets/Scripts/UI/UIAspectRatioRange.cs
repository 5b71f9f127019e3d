/*
 * Feeds the screen's aspect ratio, clamped to min..max, into an AspectRatioFitter, recomputing
 * only when the screen size changes. For example, 2560x1080 gives 2.37, which is clamped to 1.777,
 * while 1024x768 gives 1.33 and is left as is. Without a fitter, the component disables itself.
 */
using UnityEngine;

namespace GartaLin.Components {
    public class UIAspectRatioRange : UnityEngine.MonoBehaviour {
        UnityEngine.UI.AspectRatioFitter fitter;
        public float min = 1.25f;
        public float max = 1.777f;

        int cachedWidth, cachedHeight;
        
		public void Awake() {
            fitter = GetComponent<UnityEngine.UI.AspectRatioFitter>();
            if (fitter == null) {
                enabled = false;
            }
        }

        public void Update() {
            if (cachedWidth != Screen.width || cachedHeight != Screen.height) {
                cachedWidth = Screen.width;
                cachedHeight = Screen.height;
                fitter.aspectRatio = Mathf.Clamp(cachedWidth / (float) cachedHeight, min, max);
            }
        }
    }
}
