/*
 * A tutorial popup that shows a spell's sprite with a localized header and description. Show and
 * Hide replace the base behaviour. Show fades the CanvasGroup in with iTween and pushes the
 * "ui-spell-tutorial" input context. Hide clears the group at once and pops that context, so the
 * two calls are expected in pairs.
 */
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Classes;
using GartaLin.Services;
using uFrame.Kernel;
using GartaLin.Utils;

namespace GartaLin.Components
{
    public class UISpellTutorialWindow : BaseWindow
    {
        InputService inputService;
        public Text header;
        public Text description;
        public Image image;


        public override void Awake()
        {
            base.Awake();
        }
        public override void KernelLoaded()
        {
            base.KernelLoaded();
            // The InputService is resolved here, so Show and Hide need the kernel loaded first.
            // The window is also deactivated here rather than in Awake.
            inputService = uFrameKernel.Container.Resolve<InputService>();
            gameObject.SetActive(false);
        }

        public override void Show()
        {
            gameObject.SetActive(true);
            this.group.alpha = 0;
            // Tweens from 0 to 1 over 0.2 seconds and passes each value to OnAlphaUpdate.
            iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "onupdate", "OnAlphaUpdate", "time", 0.2f));
            group.interactable = true;
            group.blocksRaycasts = true;
            inputService.Push("ui-spell-tutorial");
        }

        public void ShowAdvanced(Sprite spellSprite, string header, string description)
        {
            image.sprite = spellSprite;
            this.header.text = TR._(header);
            this.description.text = TR._(description);
            Show();
        }

        public override void Hide()
        {
            // Stopping the tween first keeps a fade in progress from raising alpha again after it
            // is set to 0. The object stays active and is only made invisible and non-blocking.
            iTween.Stop(this.gameObject);
            group.alpha = 0;
            group.interactable = false;
            group.blocksRaycasts = false;
            inputService.Pop();
        }

        public void Close()
        {
            SoundManager.GetInstance().PlaySound("assign");

            Hide();
        }
    }

}
