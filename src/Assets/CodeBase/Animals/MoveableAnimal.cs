/*
 * Animal that wanders instead of idling in place: it overrides SetupBrain to push a random-walk
 * task. That task is limited to GetRect, taken once when the brain is set up, so the walk area
 * stays fixed around the starting position. Idle intervals default to 10–20 s.
 */
using UnityEngine;
using GartaLin.Classes.AnimalActions;
using GartaLin.Services;

namespace GartaLin.Classes.Animals
{
    public class MoveableAnimal : BaseAnimal
    {
        public override void Awake()
        {
            base.Awake();
        }

        public override void OnSceneLoaded()
        {
            base.OnSceneLoaded();
        }

        public override void SetupBrain()
        {
            var idleMin = config.GetFloat(id + ".idlemin", 10.0f);
            var idleMax = config.GetFloat(id + ".idlemax", 20.0f);
            brain.PushTask(new AnimalRandomWalkTask(GetRect(), idleMin, idleMax));
        }
    }
}
