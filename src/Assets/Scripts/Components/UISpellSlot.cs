/*
 * One spell medal in the spell bar. It reports pointer clicks as UISpellSlotClickedEvent with its
 * slotIdx and holds the state that UISpellPanel assigns. When the pointer rests on it, it shows a
 * localized hint. The hint fades in from a coroutine, and pointer exit cancels it.
 */
using System.Collections;
using uFrame.Kernel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GartaLin.Classes;
using GartaLin.Services;
using GartaLin.Utils;

namespace GartaLin.Components
{

    public class UISpellSlot : Entity, IPointerDownHandler, IEventSystemHandler, IPointerExitHandler, IPointerEnterHandler
    {

        public enum eState
        {
            UNAVAILABLE,
            AVAILABLE,
            RUNNING
        }

        public int slotIdx;

        public Image active;
        public Image inactive;

        [HideInInspector] public Services.eSpellType spellType;
        public eState state = eState.UNAVAILABLE;

        public CanvasGroup hintGroup;
        public Text hintText;
        public Transform hintTransform;

        public void Awake()
        {
            // Requires a "hint" child with a CanvasGroup on it and a Text below it, and the hint
            // starts invisible.
            hintTransform = transform.FindChild("hint");
            hintText = hintTransform.GetComponentInChildren<Text>();
            hintGroup = hintTransform.GetComponent<CanvasGroup>();

            hintGroup.alpha = 0;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Clicks made before the kernel is loaded are dropped.
            if (uFrameKernel.IsKernelLoaded)
            {
                uFrameKernel.Instance.Publish(new UISpellSlotClickedEvent { slotIdx = slotIdx });
            }
        }

        public void SetState(eState state)
        {
            // The booster effect plays only on a change into AVAILABLE, so repeated AVAILABLE
            // calls do not replay it.
            if (this.state != state && state == eState.AVAILABLE)
            {
                uFrameKernel.Instance.Publish(new PlayFXCmd() { fxName = "fx-booster_object", position = active.transform.position});
            }

            this.state = state;
        }

        public void HideHint()
        {
            // Stopping all coroutines cancels a pending or running fade, so leaving during the
            // one-second delay shows nothing.
            StopAllCoroutines();
            hintGroup.alpha = 0;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            StartCoroutine(_ShowHint());
        }

        public IEnumerator _ShowHint()
        {
            // The hint text is looked up under "spell." plus the lowercase spell type name.
            hintText.text = TR._(string.Format("spell.{0}", spellType.ToString().ToLower()));
            yield return new WaitForSeconds(1);
            float t = 0;
            while (t < 1)
            {
                // Alpha rises at two units per second, so the fade takes about half a second after
                // the one-second wait. The final assignment sets exactly 1 after any overshoot.
                t += Time.deltaTime*2;
                hintGroup.alpha = t;
                yield return null;
            }

            hintGroup.alpha = 1;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            HideHint();
        }
    }
}
