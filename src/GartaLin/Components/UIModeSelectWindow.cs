/*
 * Window that shows the current profile's game mode and lets the player set another. The choice is
 * saved right away and the window closes.
 */
using GartaLin.Classes;
using GartaLin.Services;
using GartaLin.Utils;
using UnityEngine.UI;

namespace GartaLin.Components
{
    /// <summary>
    /// Выбор режима игры для текущего профиля.
    /// </summary>
    public class UIModeSelectWindow : BaseWindow
    {
        public static UIModeSelectWindow instance;

        public Text currentText;

        public override void Awake()
        {
            base.Awake();
            instance = this;
            gameObject.SetActive(false);
        }

        public override void Show()
        {
            base.Show();
            var mode = UserProfileManager.GetInstance().GetCurrentProfile().GetGameMode();
            // The mode name is lowercased to build its label key. For example, RELAX gives
            // "ui.mode.relax", and that translation is put into the "ui.mode.current" format.
            currentText.text = string.Format(TR._("ui.mode.current"), TR._("ui.mode." + mode.ToString().ToLower()));
        }

        public void SelectMode(int mode)
        {
            SoundManager.GetInstance().PlaySound("assign");
            var manager = UserProfileManager.GetInstance();
            // Button handlers pass the enum's number, for example 2 for CHALLENGE.
            manager.GetCurrentProfile().SetGameMode((eGameMode)mode);
            manager.Save();
            Hide();
        }
    }
}
