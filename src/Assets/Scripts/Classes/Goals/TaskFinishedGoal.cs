/*
 * A goal that lists entity guids under the param key and completes when count, which starts at the
 * list length, has been reduced to zero by matching events. Each matching event carries a guid as
 * its first data item; that guid lowers count and is removed from the remaining list. GetTargets
 * returns the scene entities whose guid is still in that remaining list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GartaLin.Utils;

namespace GartaLin.Classes.Goals
{
    public class TaskFinishedGoal : BaseGoal
    {
        private string[] guids;
        private List<string> remainingGuids;
        private int count;
        private string ev;

        public TaskFinishedGoal(IniSectionAccessor accessor)
            : base(accessor)
        {
            guids = accessor.GetStringArray("param");
            count = guids.Length;
            ev = accessor.GetString("event", string.Empty);

            remainingGuids = new List<string>(guids);
        }

        public override bool IsComplete()
        {
            return count == 0;
        }

        public override string GetDescription()
        {
            return header;
        }

        public override void OnEvent(string ev, params object[] data)
        {
            base.OnEvent(ev, data);

            // Only the incoming event name is lowercased before the comparison.
            if (this.ev == ev.ToLower())
            {
                if (data.Length > 0 && data[0] is string)
                {
                    // Membership is checked against the full guids array, not remainingGuids, so
                    // the same guid reported twice lowers count twice.
                    if (Array.IndexOf(guids, data[0]) > -1)
                    {
                        count--;
                        remainingGuids.Remove(data[0] as string);
                    }
                }
            }
        }

        public override UnityEngine.GameObject[] GetTargets()
        {
            ResourceMapEntity[] entities = UnityEngine.Object.FindObjectsOfType<ResourceMapEntity>();

            List<UnityEngine.GameObject> targets = new List<UnityEngine.GameObject>();

            for (int i = 0; i < entities.Length; i++)
            {
                for (int j = 0; j < remainingGuids.Count; j++)
                {
                    if (entities[i].guid == remainingGuids[j])
                        targets.Add(entities[i].gameObject);
                }
            }

            return targets.ToArray();
        }
    }
}
