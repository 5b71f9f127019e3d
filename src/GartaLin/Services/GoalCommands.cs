/*
 * Sequencer steps that add and remove rows in the GoalService goal panel. Update is called
 * repeatedly until it returns true. The create step fetches a pooled row on its first call,
 * registers it in currentUIGoals and then scales it up over later calls. The remove step finishes
 * in a single call.
 */
using GartaLin.Classes;
using GartaLin.Classes.Goals;
using GartaLin.Components;
using UnityEngine;

namespace GartaLin.Services
{
    /// <summary>
    /// Появление новой задачи уровня в панели: строка вырастает из нуля.
    /// </summary>
    public class CreateGoalAnimatedCmd : CommandSequencerAction
    {
        private GoalService service;
        private BaseGoal goal;
        private UIGoalEntity entity;
        private float time;

        public CreateGoalAnimatedCmd(GoalService service, BaseGoal goal)
        {
            this.service = service;
            this.goal = goal;
        }

        public override bool Update()
        {
            if (entity == null)
            {
                entity = service.poolService.Fetch(service.poolName) as UIGoalEntity;
                entity.goal = goal;
                service.currentUIGoals.Add(entity);
                entity.UpdateState();
            }
            // Doubling deltaTime makes the grow-in last half a second. At 60 fps, time gains about
            // 0.033 per frame and reaches 1 after about 30 frames. Clamp01 caps the final scale at
            // exactly 1.
            time += Time.deltaTime * 2f;
            entity.transform.localScale = Vector3.one * Mathf.Clamp01(time);
            return time >= 1f;
        }
    }

    /// <summary>
    /// Строка задачи уходит из панели.
    /// </summary>
    public class RemoveGoalCmd : CommandSequencerAction
    {
        private GoalService service;
        private BaseGoal goal;

        public RemoveGoalCmd(GoalService service, BaseGoal goal)
        {
            this.service = service;
            this.goal = goal;
        }

        public override bool Update()
        {
            var entity = service.GetUIGoalFor(goal);
            if (entity != null)
            {
                service.currentUIGoals.Remove(entity);
                service.poolService.Release(entity);
            }
            return true;
        }
    }
}
