/*
 * Dialog window with a message and an Ok button. Other code reaches it through the static
 * instance.
 */
using GartaLin.Services;
using UnityEngine.UI;

namespace GartaLin.Components
{
    /// <summary>
    /// Окно с сообщением и кнопкой Ok.
    /// </summary>
    public class UIMessageWindow : BaseWindow
    {
        public static UIMessageWindow instance;

        public Text messageText;

        public override void Awake()
        {
            base.Awake();
            instance = this;
            gameObject.SetActive(false);
        }

        public void ShowDialog(string text)
        {
            // The text is set in the same call as Show, so the fade-in already shows the new
            // message.
            Show();
            messageText.text = text;
        }

        public void Ok()
        {
            SoundManager.GetInstance().PlaySound("assign");
            Hide();
        }
    }
}
