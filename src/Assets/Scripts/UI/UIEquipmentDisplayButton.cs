/*
 * Button form of the equipment display. It stays invisible and non-interactive until a
 * ChangeEquipmentEvent names equipment other than NONE, then shows with EquipmentService's current
 * sprite. Each event stores the type and calls UpdateState, which hides the button again for NONE.
 */
using UnityEngine;
using GartaLin.Classes;
using GartaLin.Interfaces;
using GartaLin.Services;
using UnityEngine.UI;
using uFrame.Kernel;
using UniRx;
using UnityEngine.EventSystems;
using System;

public class UIEquipmentDisplayButton : uFrameComponent {
    public Image icon;
    public Button button;

    [HideInInspector]
    public CanvasGroup group;

    public EquipmentService.eEquipmentType selectedEquipment = EquipmentService.eEquipmentType.NONE;

    void Awake() {
        // The listener is attached in Awake, so button must already be assigned in the Inspector.
        button.onClick.AddListener(OnButtonClick);

        group = GetComponent<CanvasGroup>();

        group.interactable = false;
        group.blocksRaycasts = false;
        group.alpha = 0f;

        this.OnEvent<ChangeEquipmentEvent>().Subscribe(x => {
            selectedEquipment = x.equipment;
            UpdateState();
        });
    }

    void OnButtonClick() {
    }

    public void UpdateState() {
        if (selectedEquipment == EquipmentService.eEquipmentType.NONE) {
            group.interactable = false;
            group.blocksRaycasts = false;
            group.alpha = 0f;
        } else {
            group.interactable = true;
            group.blocksRaycasts = true;
            group.alpha = 1f;
            icon.sprite = uFrameKernel.Container.Resolve<EquipmentService>().GetCurrentSprite();
        }
    }

}
