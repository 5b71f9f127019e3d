/*
 * Slot view with an enabled and a disabled child. ToggleVisible shows or hides the whole slot, and
 * ToggleEnabled shows exactly one of the two children.
 */
using UnityEngine;

namespace GartaLin.Components {
    public class UIClipSlot : UnityEngine.MonoBehaviour {
        GameObject enabledObject, disabledObject;

        public void Awake() {
            enabledObject = transform.FindChild("enabled").gameObject;
            disabledObject = transform.FindChild("disabled").gameObject;
        }

        public void ToggleVisible(bool flag) {
            gameObject.SetActive(flag);
        }

        public void ToggleEnabled(bool flag) {
            // Looks the children up again if Awake has not run yet, which happens when
            // ToggleEnabled is called on a slot that has never been active.
            if (enabledObject == null || disabledObject == null) {
                enabledObject = transform.FindChild("enabled").gameObject;
                disabledObject = transform.FindChild("disabled").gameObject;
            }
            if (enabledObject != null && disabledObject != null) {
                enabledObject.SetActive(flag);
                disabledObject.SetActive(!flag);
            }
        }


    }
}
