/*
 * Slides two UI bars in and out in response to ShowCutsceneCmd and HideCutsceneCmd events,
 * tweening a value between 0 and 1 with iTween that repositions both bars on each update.
 */
using uFrame.Kernel;
using UniRx;
using UnityEngine;

namespace GartaLin.Services
{
    public class ShowCutsceneCmd
    {
    }

    public class HideCutsceneCmd
    {
    }

    public class CutsceneService : SystemServiceMonoBehavior
    {
        public GameObject top;

        public GameObject bottom;

        public override void Setup()
        {
            base.Setup();

            OnEvent<ShowCutsceneCmd>().Subscribe(x => ShowCutscene());
            OnEvent<HideCutsceneCmd>().Subscribe(x => HideCutscene());
        }

        public void ShowCutscene()
        {
            // iTween calls OnPositionUpdate by name on this GameObject, so renaming that method
            // stops the bars moving.
            iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "onupdate", "OnPositionUpdate"));
        }

        public void HideCutscene()
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "onupdate", "OnPositionUpdate"));
        }

        public void OnPositionUpdate(float value)
        {
            // At 0 the top bar sits at y 100 and the bottom at -100; at 0.5 they are at 50 and
            // -50, and at 1 both reach 0.
            top.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 100f - 100 * value, 0f);
            bottom.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, -100f + 100 * value, 0f);
        }
    }
}
