/*
 * Repairable resource that deactivates when finished and reports a next state while level is below
 * its number of state transforms.
 */
using UnityEngine;

namespace GartaLin.Classes
{
    public class ResourceStepEntity : ResourceRepairable
    {
        public ResourceStepEntity() : base()
        {
        }

        public override void Awake()
        {
            base.Awake();

            deactivateOnFinished = true;
        }

        protected override bool IsHaveNextState()
        {
            return level < stateTransforms.Length;
        }
    }
}
