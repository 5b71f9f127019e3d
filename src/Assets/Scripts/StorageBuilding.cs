/*
 * Storage building that raises the resource cap by publishing AddMaxResourcesCmd with the config
 * value maxresources. This happens when a level starts with the building at level 1 or higher, and
 * again after each LevelUp. Finishing its task sends STORAGE_BUILDED to the FSM when one exists.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace GartaLin.Classes
{
    public class StorageBuilding : BaseBuilding
    {
        public override void OnLevelInitialize()
        {
            base.OnLevelInitialize();
            // An unbuilt storage, at level 0, adds nothing to the cap.
            if (level > 0)
            {
                var addMaxCmd = new AddMaxResourcesCmd();
                addMaxCmd.maxResources = config.GetInt("maxresources");
                Publish(addMaxCmd);
            }
        }

        public override void LevelUp()
        {
            base.LevelUp();
            var addMaxCmd = new AddMaxResourcesCmd();
            addMaxCmd.maxResources = config.GetInt("maxresources");
            Publish(addMaxCmd);
        }

        public override void OnTaskFinished()
        {
            base.OnTaskFinished();
            if (fsm != null)
            {
                fsm.SendEvent("STORAGE_BUILDED");
            }
        }

        public override void LoadConfig()
        {
            base.LoadConfig();
        }
    }
}
