/*
 * Runs the usual worker setup, then switches this worker to the skin on animator layer 1 once the
 * current level number is above 10.
 */
namespace GartaLin.Classes
{
    public class WorkerSmallBrotherEntity : WorkerEntity
    {

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            int currentLevel = uFrame.Kernel.uFrameKernel.Container.Resolve<Services.LevelSettingsService>().currentLevel;

            if (currentLevel > 10)
            {
                SetSkinIndex(1);
            }
        }
    }
}
