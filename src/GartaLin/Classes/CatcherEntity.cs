using GartaLin.Components;
using GartaLin.Services;

namespace GartaLin.Classes
{
    /// <summary>
    /// Объект карты с интерактивной кнопкой (InteractButtonService): кнопка показывает, можно ли сейчас
    /// заказать работу, и по нажатию заказывает ее, как щелчок по объекту.
    /// </summary>
    public class CatcherEntity : ResourceMapEntity
    {
        private UIInteractButton button;

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            button = uFrame.Kernel.uFrameKernel.Container.Resolve<InteractButtonService>().GetButtonInstance(this);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            var isAvailable = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>().IsAvailable(this);
            button.SetState(isAvailable ? 0 : 1, isAvailable);
        }

        public void OnInteractButtonClick()
        {
            OnInputDown();
        }
    }
}
