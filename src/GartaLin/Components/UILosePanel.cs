using GartaLin.Services;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Components
{
    /// <summary>
    /// Панель проигрыша: показывается, когда уровень проигран (LevelGameLose).
    /// </summary>
    public class UILosePanel : BaseWindow
    {
        public override void Awake()
        {
            base.Awake();
            gameObject.SetActive(false);
            this.OnEvent<LevelGameLose>().Subscribe(x => Show());
        }
    }
}
