/*
 * Modal briefing window. ShowWithCallback fills the header, description and goal slots, then fades
 * the panel in and pushes the ui-briefing input context. Close publishes BriefingEndEvent, plays a
 * sound, hides the panel (popping the context) and runs the stored callback once. inputService is
 * resolved in KernelLoaded, so Show and Hide need the kernel loaded first.
 */
using GartaLin.Interfaces;
using GartaLin.Services;
using uFrame.Kernel;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Components {
    /// <summary>
    /// Empty marker event published when the briefing closes.
    /// </summary>
    public class BriefingEndEvent {
    }
    
    public class UIBriefingPanel : BaseWindow {
        InputService inputService;

        System.Action closeCallback;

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
            inputService.Push("ui-briefing");
        }

        public void ShowWithCallback(System.Action callback, string header, string description, string[] goals) {
            closeCallback = callback;
            transform.FindChild("main_container/header_text").GetComponentInChildren<Text>(true).text = header;
            transform.FindChild("main_container/container/discription").GetComponentInChildren<Text>(true).text = description;
            var goalsGo = transform.FindChild("main_container/container/goals");
            // Goal slots are the children of the goals container. The first goals.Length slots are
            // filled and shown, and the rest are hidden: for example, 4 slots and 2 goals leave
            // slots 2 and 3 hidden. Goals beyond the slot count are dropped.
            for(int i=0;i<goalsGo.childCount;i++) {
                if (i < goals.Length) {
                    goalsGo.GetChild(i).GetComponentInChildren<Text>(true).text = goals[i];
                    goalsGo.GetChild(i).gameObject.SetActive(true);
                } else {
                    goalsGo.GetChild(i).gameObject.SetActive(false);
                }
            }
            Show();
        }

        public override void Hide() {
            iTween.Stop(gameObject);
            group.alpha = 0f;
            group.interactable = false;
            group.blocksRaycasts = false;
            inputService.Pop();
        }

        public void Close() {
            Publish(new BriefingEndEvent());
            Services.SoundManager.GetInstance().PlaySound("assign");
            Hide();
            if (closeCallback != null) {
                // The callback is cleared after it runs, so a second Close does not call it again.
                closeCallback();
                closeCallback = null;
            }
        }

    }
}
