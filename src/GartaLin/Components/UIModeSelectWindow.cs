using GartaLin.Classes;
using GartaLin.Services;

namespace GartaLin.Components
{
    /// <summary>
    /// Выбор режима игры для текущего профиля.
    /// </summary>
    public class UIModeSelectWindow : BaseWindow
    {
        public static UIModeSelectWindow instance;

        public override void Awake()
        {
            base.Awake();
            instance = this;
            gameObject.SetActive(false);
        }

        public void SelectMode(int mode)
        {
            SoundManager.GetInstance().PlaySound("assign");
            var manager = UserProfileManager.GetInstance();
            manager.GetCurrentProfile().SetGameMode((eGameMode)mode);
            manager.Save();
            Hide();
        }
    }
}
