/*
 * On the LevelGameStart event, publishes a PlayFXCmd for the "fx-main-building" effect at the
 * building's FX position; the subscription is made once in Awake, after the base setup.
 */
using UnityEngine;
using GartaLin.Services;
using UniRx;

namespace GartaLin.Classes
{
    public class MainBuilding : LivingBuilding
    {
        public override void Awake()
        {
            base.Awake();
            this.OnEvent<LevelGameStart>().Subscribe(x => 
            {
                var cmd = new PlayFXCmd();
                cmd.fxName = "fx-main-building";
                cmd.position = GetFXPosition();
                Publish(cmd);
            });
        }
    }
}
