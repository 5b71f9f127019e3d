/*
 * Popup announcing newly unlocked equipment. ShowAdvanced sets the image and passes the header and
 * description through TR._ before showing. Show fades the window in and pushes the
 * ui-equipment-unlocked input context. Hide, also reached through Close after a sound, stops the
 * tween, clears visibility and pops that context. inputService is set in KernelLoaded, so Show
 * needs the kernel loaded.
 */
using GartaLin.Interfaces;
using GartaLin.Services;
using uFrame.Kernel;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Components {
    public class UIEquipmentUnlockedWindow : BaseWindow {
        InputService inputService;
        public Text header;
        public Text description;

        public Image image;

        public override void Awake() {
            base.Awake();
        }

        public override void KernelLoaded() {
            base.KernelLoaded();
            inputService = uFrameKernel.Container.Resolve<InputService>();
            gameObject.SetActive(false);
        }

        public override void Show() {
            gameObject.SetActive(true);
            group.alpha = 0f;
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "onupdate", "OnAlphaUpdate", "time", 0.2f));
            group.interactable = true;
            group.blocksRaycasts = true;
            inputService.Push("ui-equipment-unlocked");
        }

        public void ShowAdvanced(Sprite equipmentSprite, string header, string description) {
            image.sprite = equipmentSprite;
            this.header.text = GartaLin.Utils.TR._(header);
            this.description.text = GartaLin.Utils.TR._(description);
            Show();
        }

        public override void Hide() {
            iTween.Stop(gameObject);
            group.alpha = 0f;
            group.interactable = false;
            group.blocksRaycasts = false;
            // Pops the context that Show pushed, so Show and Hide must be called in pairs.
            inputService.Pop();
        }

        public void Close() {
            Services.SoundManager.GetInstance().PlaySound("assign");
            Hide();
        }
    }
}
