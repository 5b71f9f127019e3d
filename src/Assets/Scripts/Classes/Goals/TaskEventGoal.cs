/*
 * A goal that completes the first time OnEvent receives the configured event name, and then stays
 * complete. Its targets are the ResourceMapEntity objects in the scene whose guid equals the
 * configured guid, found by searching the scene on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GartaLin.Classes.Goals
{
    public class TaskEventGoal : BaseGoal
    {
        private string ev;
        private string guid; // Entity that was targeted

        private bool isComplete;

        public TaskEventGoal(IniSectionAccessor accessor)
            : base(accessor)
        {
            ev = accessor.GetString("event", string.Empty);
            guid = accessor.GetString("guid", string.Empty);
        }

        public override bool IsComplete()
        {
            return isComplete;
        }

        public override string GetDescription()
        {
            return header;
        }

        public override void OnEvent(string ev, params object[] data)
        {
            base.OnEvent(ev, data);

            // Only the incoming name is lowercased, so the configured event name must already be
            // lowercase to match.
            if (this.ev == ev.ToLower())
                isComplete = true;
        }

        public override UnityEngine.GameObject[] GetTargets()
        {
            ResourceMapEntity[] entities = UnityEngine.Object.FindObjectsOfType<ResourceMapEntity>();

            List<UnityEngine.GameObject> targets = new List<UnityEngine.GameObject>();

            // With no guid configured, the goal has no targets and returns an empty array.
            if (!string.IsNullOrEmpty(guid))
            {
                for (int i = 0; i < entities.Length; i++)
                {
                    if (entities[i].guid == guid)
                        targets.Add(entities[i].gameObject);
                }
            }

            return targets.ToArray();
        }
    }
}
