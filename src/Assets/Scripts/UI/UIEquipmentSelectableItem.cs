/*
 * One entry in the equipment list, bound to a single equipmentType. On each ChangeEquipmentEvent
 * it redraws in one of three states: equipped, unlocked but not equipped, or locked. Clicking the
 * equip button, or pressing anywhere on the item, asks EquipmentService to equip the type, but
 * only when that type is unlocked. Redrawing follows the event, not the click itself.
 */
using UnityEngine;
using GartaLin.Classes;
using uFrame.Kernel;
using GartaLin.Services;
using UnityEngine.UI;
using System;
using UniRx;
using UnityEngine.EventSystems;

namespace GartaLin.Components {
    public class UIEquipmentSelectableItem : uFrameComponent, IPointerDownHandler, IEventSystemHandler, IPointerExitHandler, IPointerEnterHandler {
        /// <summary>
        /// Set in the Inspector; decides which EquipmentService entry this item shows and equips.
        /// </summary>
        public EquipmentService.eEquipmentType equipmentType;

        public Image icon;
        
        public GameObject[] lockObjects;

        public GameObject selectedObject;

        public Button equipButton;

        public Text description;

        void Awake() {
            this.OnEvent<ChangeEquipmentEvent>().Subscribe(x => {
                UpdateState(x.equipment);
            });
            equipButton.onClick.AddListener(OnEquipClick);
        }

        void OnEquipClick() {
            // Locked types are ignored, so pressing a locked item does nothing.
            if (uFrameKernel.Container.Resolve<EquipmentService>().IsEquipmentUnlocked(equipmentType)) {
                uFrameKernel.Container.Resolve<EquipmentService>().SetEquipment(equipmentType);
            }
        }

        private void UpdateState(EquipmentService.eEquipmentType currentEquipment) {
            // Equipped state: the equip button stays visible but disabled, the selection marker
            // and icon are shown, and the lock objects are hidden.
            if (currentEquipment == equipmentType) {
                equipButton.gameObject.SetActive(true);
                equipButton.interactable = false;
                for (int i = 0; i < lockObjects.Length; i++) {
                    lockObjects[i].SetActive(false);
                }
                selectedObject.SetActive(true);
                icon.gameObject.SetActive(true);
                icon.sprite = uFrameKernel.Container.Resolve<EquipmentService>().GetSpriteFor(equipmentType);
                description.text = uFrameKernel.Container.Resolve<EquipmentService>().GetHintFor(equipmentType);
            } else {
                selectedObject.SetActive(false);
                // Unlocked but not equipped: the button is enabled, the icon and hint are shown,
                // the locks are hidden, and the selection marker stays off.
                if (uFrameKernel.Container.Resolve<EquipmentService>().IsEquipmentUnlocked(equipmentType)) {
                    equipButton.gameObject.SetActive(true);
                    equipButton.interactable = true;
                    icon.gameObject.SetActive(true);
                    icon.sprite = uFrameKernel.Container.Resolve<EquipmentService>().GetSpriteFor(equipmentType);
                    description.text = uFrameKernel.Container.Resolve<EquipmentService>().GetHintFor(equipmentType);
                    for (int i = 0; i < lockObjects.Length; i++) {
                        lockObjects[i].SetActive(false);
                    }
                } else {
                    // Locked: the button and icon are hidden, the lock objects are shown, and the
                    // description becomes TR._ of ui.equipment.locked.
                    equipButton.gameObject.SetActive(false);
                    icon.gameObject.SetActive(false);
                    description.text = GartaLin.Utils.TR._("ui.equipment.locked");
                    for (int i = 0; i < lockObjects.Length; i++) {
                        lockObjects[i].SetActive(true);
                    }
                }
            }
        }

        public override void KernelLoaded() {
            base.KernelLoaded();
            if (uFrameKernel.Container.Resolve<EquipmentService>().IsEquipmentUnlocked(equipmentType)) {
            }
        }

        public void OnPointerDown(PointerEventData eventData) {
            OnEquipClick();
        }

        public void OnPointerEnter(PointerEventData eventData) {
        }

        public void OnPointerExit(PointerEventData eventData) {
        }

    }
}
