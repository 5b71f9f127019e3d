/*
 * Shows the currently equipped item's icon and, after the pointer rests on it for a second, fades
 * in its hint. The display starts invisible and non-interactive. On each ChangeEquipmentEvent it
 * stores the new type and refreshes from EquipmentService, and NONE hides it again.
 */
using UnityEngine;
using System.Collections;
using GartaLin.Classes;
using GartaLin.Interfaces;
using GartaLin.Services;
using UnityEngine.UI;
using uFrame.Kernel;
using UniRx;
using UnityEngine.EventSystems;
using System;

public class UIEquipmentDisplay : uFrameComponent, IEventSystemHandler, IPointerExitHandler, IPointerEnterHandler {
    [HideInInspector]
    public CanvasGroup hintGroup;
    [HideInInspector]
    public Text hintText;
    [HideInInspector]
    public Transform hintTransform;

    public Image icon;
    [HideInInspector]
    public CanvasGroup group;

    public EquipmentService.eEquipmentType selectedEquipment = EquipmentService.eEquipmentType.NONE;

    void Awake() {
        hintTransform = transform.FindChild("hint");
        hintText = hintTransform.GetComponentInChildren<Text>();
        hintGroup = hintTransform.GetComponent<CanvasGroup>();
        hintGroup.alpha = 0f;
        
        group = GetComponent<CanvasGroup>();

        group.interactable = false;
        group.blocksRaycasts = false;
        group.alpha = 0f;

        this.OnEvent<ChangeEquipmentEvent>().Subscribe(x => {
            selectedEquipment = x.equipment;
            UpdateState();
        });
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
            hintText.text = uFrameKernel.Container.Resolve<EquipmentService>().GetCurrentHint();
        }
    }

    public void HideHint() {
        // Stopping all coroutines cancels any pending or running fade, so the hint does not
        // reappear after the pointer leaves.
        StopAllCoroutines();
        hintGroup.alpha = 0f;
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if (selectedEquipment != EquipmentService.eEquipmentType.NONE) {
            StartCoroutine(_ShowHint());
        }
    }

    /// <summary>
    /// After a one-second wait, hint alpha rises by twice the frame time each frame, so the fade
    /// takes about half a second; at 60 fps each frame adds about 0.033. The final assignment pins
    /// alpha at exactly 1 after any overshoot.
    /// </summary>
    public IEnumerator _ShowHint() {
        yield return new WaitForSeconds(1f);
        var t = 0f;
        while (t < 1f) {
            t += Time.deltaTime * 2f;
            hintGroup.alpha = t;
            yield return null;
        }
        hintGroup.alpha = 1f;
    }

    public void OnPointerExit(PointerEventData eventData) {
        HideHint();
    }
}
