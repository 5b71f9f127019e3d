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
        private TaskService taskService;

        public override void OnSceneLoaded()
        {
            base.OnSceneLoaded();
            taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();
            button = uFrame.Kernel.uFrameKernel.Container.Resolve<InteractButtonService>().GetButtonInstance(this);
        }

        /// <summary>Обновляется, когда кнопка уже получена: после загрузки сцены, когда TaskService знает главное здание.</summary>
        public override bool IsNeedUpdate()
        {
            return base.IsNeedUpdate() && button != null;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            var isAvailable = taskService.IsAvailable(this);
            button.SetState(isAvailable ? 0 : 1, isAvailable);
        }

        public void OnInteractButtonClick()
        {
            OnInputDown();
        }
    }
}
