/*
 * A yes/no dialog with one shared instance. Each prompt stores an OK callback and a cancel
 * callback. The OK and Cancel buttons play a sound, run the matching callback and hide the window.
 * The shop and in-game variants first push a "prompt" input context onto the InputService, and
 * Hide pops it.
 */
using uFrame.Kernel;
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Services;

namespace GartaLin.Components
{
    public class UIPromptWindow : BaseWindow
    {
        public static UIPromptWindow instance;

        System.Action okCallback;
        System.Action cancelCallback;

        public override void Awake()
        {
            instance = this;
            base.Awake();
            gameObject.SetActive(false);
        }

        public void ShowPrompt(string text, System.Action okCallback, System.Action cancelCallback)
        {
            Show();
            // The message Text must exist at "window/list/Text" under this window.
            transform.FindChild("window/list/Text").GetComponent<Text>().text = text;
            // Each call replaces the stored callbacks, so only the latest prompt's actions run.
            this.okCallback = okCallback;
            this.cancelCallback = cancelCallback;
        }

        public void ShowPromptInShop(string text, string price, System.Action okCallback, System.Action cancelCallback)
        {

            // If no InputService resolves, nothing is shown and no callbacks are stored.
            if (uFrameKernel.Container.Resolve<InputService>() != null)
            {
                uFrameKernel.Container.Resolve<InputService>().Push("prompt");
                ShowPrompt(text, okCallback, cancelCallback);
                // The price goes into "window/StarsRest/Text" after the shared prompt setup.
                transform.FindChild("window/StarsRest/Text").GetComponent<Text>().text = price;
            }
        }

        public void ShowPromptInGame(string text, System.Action okCallback, System.Action cancelCallback)
        {
            if (uFrameKernel.Container.Resolve<InputService>() != null)
            {
                uFrameKernel.Container.Resolve<InputService>().Push("prompt");
                ShowPrompt(text, okCallback, cancelCallback);
            }
        }

        

        public override void Hide()
        {
            base.Hide();
            // Pops one InputService entry on every hide, as long as the container and the service
            // resolve.
            if (uFrameKernel.Container != null && uFrameKernel.Container.Resolve<InputService>() != null)
            {
                uFrameKernel.Container.Resolve<InputService>().Pop();
            }
        }

        public void Ok()
        {
            SoundManager.GetInstance().PlaySound("assign");
            // The callback runs while the window is still shown, and Hide follows it. Both
            // callbacks must be non-null, since they are invoked without a check.
            okCallback();
            Hide();
        }

        public void Cancel()
        {
            SoundManager.GetInstance().PlaySound("assign");
            cancelCallback();
            Hide();
        }
    }
}
