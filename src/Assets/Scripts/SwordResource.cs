/*
 * Repairable resource that switches to state 1 once its task reports RUNNING. Finishing runs the
 * base logic after looking up all workers.
 */
using UnityEngine;
using uFrame.Kernel;
using GartaLin.Services;

namespace GartaLin.Classes
{
    public class SwordResource : ResourceRepairable
    {
        public override void OnTaskStatus(Task.eTaskStatus taskStatus)
        {
            base.OnTaskStatus(taskStatus);
            if (taskStatus == Task.eTaskStatus.RUNNING)
            {
                SetState(1);
            }
        }

        public override void OnTaskFinished()
        {
            var workers = uFrameKernel.Container.Resolve<WorkerManager>().GetAllWorkers();
            base.OnTaskFinished();
        }
    }
}
