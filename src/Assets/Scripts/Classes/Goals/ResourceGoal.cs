/*
 * A goal that is complete once the ResourceManager holds at least the amount of one resource type
 * read from the param_0 key. Its description shows progress as current against target, and it has
 * no scene objects to point at.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaLin.Utils;

namespace GartaLin.Classes.Goals
{
    /// <summary>
    /// param_0 resource sections
    /// </summary>
    public class ResourceGoal : BaseGoal
    {
        protected Resource resource;

        public ResourceGoal(IniSectionAccessor accessor)
            : base(accessor)
        {
            // Only the first resource parsed from param_0 is kept, and any others are ignored.
            resource = accessor.GetResources("param_0")[0];
        }

        public override bool IsComplete()
        {
            return uFrame.Kernel.uFrameKernel.Container.Resolve<ResourceManager>().GetCount(resource.Type) >= resource.Count;
        }

        public override string GetDescription()
        {
            int current = uFrame.Kernel.uFrameKernel.Container.Resolve<ResourceManager>().GetCount(resource.Type);
            // The shown count is capped at the target, so holding 12 of 10 needed shows 10 of 10.
            if (current > resource.Count)
                current = resource.Count;
            if (IsComplete())
                current = resource.Count;

            return Template.@_(header, new Dictionary<string, string> 
            {
                {"current", current.ToString ()},
                {"target" , resource.Count.ToString ()}
            });
        }

        public override UnityEngine.GameObject[] GetTargets()
        {
            return new UnityEngine.GameObject[] { };
        }
    }
}
