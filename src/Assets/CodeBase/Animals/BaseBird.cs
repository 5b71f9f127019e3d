/*
 * Bird entity that pushes a fly task on scene load, with its idle interval (default 10–30 s) and
 * walk speed (default 3.5) read from config under its id. Updates run only once the uFrame kernel
 * has loaded.
 */
using UnityEngine;
using GartaLin.Classes.AnimalActions;
using GartaLin.Services;

namespace GartaLin.Classes.Animals
{
    public class BaseBird : CharacterEntity
    {
        public override void OnSceneLoaded()
        {
            base.OnSceneLoaded();
            var idleMin = config.GetFloat(id + ".idlemin", 10.0f);
            var idleMax = config.GetFloat(id + ".idlemax", 30.0f);
            mover.speed = GetCurrentSpeed();
            brain.PushTask(new AnimalBirdFlyTask(idleMin, idleMax));
        }

        public override float GetCurrentSpeed()
        {
            return config.GetFloat(id + ".walkspeed", 3.5f);
        }

        public override bool IsNeedUpdate()
        {
            return uFrame.Kernel.uFrameKernel.IsKernelLoaded;
        }
    }
}
