using uFrame.Kernel;

namespace GartaLin.Classes.CharacterActions
{
    /// <summary>
    /// Ждет, пока до цели не дойдут все рабочие ее задачи.
    /// </summary>
    public class CharacterWaitOthersTask : BrainTask
    {
        public override bool Update()
        {
            var task = character.GetCurrentTask();
            return task == null || uFrameKernel.Container.Resolve<TaskService>().IsAllWaitingOrRunning(task.target);
        }
    }
}
