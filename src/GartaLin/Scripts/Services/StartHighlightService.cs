/*
 * Points an arrow at the level's main building when the level starts. During setup, the service
 * looks for a MainBuilding once. If one is found, each LevelGameStart publishes a ShowArrowCmd
 * targeting it for 4 seconds at 1.5 scale.
 */
using System;
using GartaLin;
using UnityEngine;
using uFrame.Kernel;
using GartaLin.Services;
using GartaLin.Components;
using GartaLin.Classes;
using UniRx;

namespace GartaLin.Services
{
    public class StartHighlightService : SystemServiceMonoBehavior
    {
        public override void Setup()
        {
            Init();
        }
        private void Init()
        {
            base.Setup();
            // The search runs once, at setup; if no MainBuilding exists yet, no LevelGameStart
            // arrow handler is registered.
            var main = GameObject.FindObjectOfType<MainBuilding>();
            if (main != null)
            {
                this.OnEvent<BriefingEndEvent>().Subscribe(x =>
                {
                });
                this.OnEvent<LevelGameStart>().Subscribe(x =>
                {
                    this.Publish(new ShowArrowCmd()
                    {
                        target = main,
                        timeout = 4f,
                        scale = 1.5f
                    });
                });
            }
        }
    }
}
