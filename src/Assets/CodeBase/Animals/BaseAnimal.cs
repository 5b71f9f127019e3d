/*
 * Animal entity that stands in place. On scene load it sets the mover speed from config, with a
 * default of 0.5, then builds its brain. The idle interval limits come from config keys prefixed
 * with the entity id, with defaults of 5 and 20 seconds. Input presses are forwarded to the brain
 * as "OnInputDown" so the running task can react. GetRect gives a world-space box centred on the
 * animal, which subclasses use as a walking area.
 */
using UnityEngine;
using GartaLin.Classes.AnimalActions;
using GartaLin.Services;
using Rect = UnityEngine.Rect;

namespace GartaLin.Classes.Animals
{
    public class BaseAnimal : CharacterEntity
    {
        public float width;
        public float height;
        public int idleCount = 1;

        public override void OnSceneLoaded()
        {
            base.OnSceneLoaded();
            mover.speed = GetCurrentSpeed();
            SetupBrain();
        }
        
        /// <summary>
        /// Virtual so subclasses can push a different task in place of the idle one; OnSceneLoaded
        /// calls it after the speed is set.
        /// </summary>
        public virtual void SetupBrain()
        {
            var idleMin = config.GetFloat(id + ".idlemin", 5.0f);
            var idleMax = config.GetFloat(id + ".idlemax", 20.0f);
            brain.PushTask(new AnimalIdleTask(idleMin, idleMax, idleCount));
        }

        public Rect GetRect()
        {
            var p = transform.position;
            // The box is centred on the position, and the cast to Vector2 drops z; for example, at
            // (4,2) with width 2 and height 1 the rect starts at (3,1.5) with size (2,1).
            return new Rect((Vector2)p - new Vector2(width, height) * 0.5f, new Vector2(width, height));
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
        }
        
        public override float GetCurrentSpeed()
        {
            return config.GetFloat(id + ".walkspeed", 0.5f);
        }

        public override bool IsNeedUpdate()
        {
            return uFrame.Kernel.uFrameKernel.IsKernelLoaded;
        }

        public override void OnInputDown()
        {
            base.OnInputDown();
            brain.SendEvent("OnInputDown");
        }
    }
}
