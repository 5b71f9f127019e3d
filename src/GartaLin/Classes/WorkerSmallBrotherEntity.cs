namespace GartaLin.Classes
{
    public class WorkerSmallBrotherEntity : WorkerEntity
    {

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            int curId = uFrame.Kernel.uFrameKernel.Container.Resolve<Services.LevelSettingsService>().currentLevel;

            if (curId > 10)
            {
                SetSkinIndex(1);
            }
        }
    }
}
