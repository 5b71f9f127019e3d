/*
 * Lose panel that stays hidden until a LevelGameLose event shows it. Showing pushes an input
 * context, and both buttons load another scene through PreloaderService.
 */
using GartaLin.Services;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Components
{
    /// <summary>
    /// Панель проигрыша: показывается, когда уровень проигран (LevelGameLose); заново или на карту.
    /// </summary>
    public class UILosePanel : BaseWindow
    {
        public override void Awake()
        {
            base.Awake();
            // The object is switched off here, but the subscription below is still made, because
            // the rest of Awake keeps running.
            gameObject.SetActive(false);
            this.OnEvent<LevelGameLose>().Subscribe(x => Show());
        }

        public override void Show()
        {
            base.Show();
            uFrameKernel.Container.Resolve<InputService>().Push("ui-lose-panel");
        }

        public void Restart()
        {
            // The level scene name comes from the current level number: level 3 loads "level3".
            PreloaderService.instance.LoadScene(string.Format("level{0}", uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel), true);
        }

        public void ExitMap()
        {
            PreloaderService.instance.LoadScene(UIGlobalMapWindow.GetMapScene(), true);
        }
    }
}
