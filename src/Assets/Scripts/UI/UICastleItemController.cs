/*
 * Places a priced unlock marker over castle objects in the scene and lets the player buy them.
 * Start gathers every sprite renderer and particle system under targetObjects. If CastleController
 * reports the item as unlocked, the marker is hidden. Otherwise the sprites are faded out,
 * UpdateStarRestEvent keeps the button enabled only while rest is at least price, and clicks open
 * a purchase prompt. Align keeps the marker over the first target on screen, repeating on timer
 * ticks.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GartaLin.Services;
using uFrame.Kernel;
using GartaLin.Components; using UnityEngine.Events;

using UniRx;
using GartaLin.Utils;

/// <summary>
/// Carries the amount each item compares against its price.
/// </summary>
public class UpdateStarRestEvent {
    public int rest;
}


public class UICastleItemController : uFrameComponent, IPointerExitHandler, IPointerEnterHandler
{
    public GameObject[] targetObjects;

    public int price;

    public UnityEngine.UI.Text text;

    public UnityEngine.UI.Button button;

    GartaLin.Timer timer = new GartaLin.Timer(1f);

    SpriteRenderer[] renderers;
    ParticleSystem[] particleSystems;
    ParticleSystem.EmissionModule[] emissionModules;

    bool isUnlocked;

    /// <summary>
    /// Hovering a locked item previews it by fading its sprites fully in and shows a hint keyed by
    /// "castle." plus the lowercase object name. Leaving fades the sprites back out.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData) {
        if (!isUnlocked) {
            SetAlpha(1f, true);
            GartaLin.Services.UIMapHint.instance.ShowHint(transform.position + Vector3.up * 0.15f, GartaLin.Utils.TR._("castle." + name.ToLower()), string.Empty);
        }
    }

    public void OnPointerExit(PointerEventData eventData) {
        if (!isUnlocked) {
            SetAlpha(0f, true);
            GartaLin.Services.UIMapHint.instance.HideHint();
        }
    }

	protected override IEnumerator Start() {
        var sprites = new List<SpriteRenderer>();
        for(int i=0;i<targetObjects.Length;i++) {
            sprites.AddRange(targetObjects[i].GetComponentsInChildren<SpriteRenderer>());
        }
        renderers = sprites.ToArray();
        var particles = new List<ParticleSystem>();
        for(int i=0;i<targetObjects.Length;i++) {
            particles.AddRange(targetObjects[i].GetComponentsInChildren<ParticleSystem>());
        }
        particleSystems = particles.ToArray();
        var modules = new List<ParticleSystem.EmissionModule>();
        // EmissionModule is a struct that refers back to its ParticleSystem, so the stored copies
        // still let SetAlpha switch emission later.
        for(int i=0;i<particleSystems.Length;i++) {
            modules.Add(particleSystems[i].emission);
        }
        emissionModules = modules.ToArray();

        isUnlocked = CastleController.instance.IsUnlocked(name);

        if (isUnlocked) {
            SetAlpha(1f, false);
            gameObject.SetActive(false);
        } else {
            for (int i = 0; i < renderers.Length; i++) {
                // Locked items get a SpriteFader on each renderer's object before any transitioned
                // SetAlpha sends Fade to it.
                renderers[i].gameObject.AddComponent<SpriteFader>();
            }

            SetAlpha(0f, false);

            this.OnEvent<UpdateStarRestEvent>().Subscribe(x => {
                UpdateInteractable(x.rest);
            });
            UpdateInteractable(CastleController.instance.Rest);

            button.onClick.AddListener(OnButtonClick);
        }

        

        text.text = price.ToString();

        Align();
        return base.Start();
	}

    public override void KernelLoaded() {
        base.KernelLoaded();
        Align();
    }

	void Update() {
        if (timer.Tick()) {
            Align();
        }
    }

    void Align() {
        
        // The anchor is the first child of the first target when one exists, otherwise the target
        // itself; GetPivot picks the same point. The anchor is projected to the screen by the main
        // camera, then back into the parent rect's plane through the UI Camera.
        var screenPoint = Camera.main.WorldToScreenPoint(targetObjects[0].transform.position);
        if (targetObjects[0].transform.childCount > 0) {
            screenPoint = Camera.main.WorldToScreenPoint(targetObjects[0].transform.GetChild(0).position);
        }
        Vector3 point = Vector3.zero;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(transform.parent.GetComponent<RectTransform>(), screenPoint, GameObject.Find("UI Camera").GetComponent<Camera>(), out point);

        GetComponent<RectTransform>().position = point;
    }

    void UpdateInteractable(int rest) {
        button.interactable = rest >= price;
    }

    void OnButtonClick() {
        GartaLin.Components.UIPromptWindow.instance.ShowPromptInShop(TR._("castle." + name.ToLower()), price.ToString(), delegate {
            // The purchase takes effect only if TryBuy succeeds. Then the sprites fade fully in,
            // the FX plays at the pivot and the marker is hidden.
            if (CastleController.instance.TryBuy(name, price)) {
                SetAlpha(1f, true);
                CastleController.instance.ShowFX(GetPivot());
                gameObject.SetActive(false);
            }
        }, delegate {
        });
    }

    Vector3 GetPivot() {
        var point = targetObjects[0].transform.position;
        if (targetObjects[0].transform.childCount > 0) {
            point = targetObjects[0].transform.GetChild(0).position;
        }
        return point;
    }

    /// <summary>
    /// Renderers whose names start with an underscore get the inverse alpha: at alpha 0 they are
    /// fully shown and the others hidden, and the reverse at alpha 1. Particle emission is on only
    /// at alpha 1.
    /// </summary>
    void SetAlpha(float alpha, bool transition = false) {
        for (int i = 0; i < renderers.Length; i++) {
            var reverse = false;
            if (renderers[i].name.StartsWith("_")) {
                reverse = true;
            }
            if (transition) {
                // With transition set, the alpha goes by message to components on the renderer's
                // object instead of being written to the colour directly.
                renderers[i].gameObject.SendMessage("Fade", (reverse ? 1f - alpha : alpha));
            } else {
                renderers[i].color = new Color(1f, 1f, 1f, reverse ? 1 - alpha : alpha);
            }
        }
        for (int i = 0; i < emissionModules.Length; i++) {
            var emission = emissionModules[i];
            emission.enabled = alpha < 1f ? false : true;
        }
    }
    
}
