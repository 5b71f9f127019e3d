using UnityEngine;

namespace GartaLin.Components {
    public class UIClipSlot : UnityEngine.MonoBehaviour {
        GameObject enabled, disabled;

        public void Awake() {
            enabled = transform.FindChild("enabled").gameObject;
            disabled = transform.FindChild("disabled").gameObject;
        }

        public void ToggleVisible(bool flag) {
            gameObject.SetActive(flag);
        }

        public void ToggleEnabled(bool flag) {
            if (enabled == null || disabled == null) {
                enabled = transform.FindChild("enabled").gameObject;
                disabled = transform.FindChild("disabled").gameObject;
            }
            if (enabled != null && disabled != null) {
                enabled.SetActive(flag);
                disabled.SetActive(!flag);
            }
        }


    }
}
