/*
 * Shows pooled build and upgrade bars over targets, driven only by commands. Progress and hide
 * commands act on the first bar found for the target and ignore targets that have none. A scene
 * unload empties the list.
 */
using System.Collections.Generic;
using GartaLin.Classes;
using GartaLin.Interfaces;
using uFrame.IOC;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Services
{
    public class ShowUpgradeBarCmd
    {
        public IHintable target;
    }

    public class HideUpgradeBarCmd
    {
        public IHintable target;
    }

    public class ProgressUpgradeBarCmd
    {
        public IHintable target;
        public float progress;
    }

    /// <summary>
    /// Полоски постройки и улучшения зданий (UpgradeBarEntity из пула).
    /// </summary>
    public class UpgradeBarService : SystemServiceMonoBehavior
    {
        [Inject]
        public PoolService poolService;

        public UpgradeBarEntity original;

        private List<UpgradeBarEntity> bars = new List<UpgradeBarEntity>();

        public override void Setup()
        {
            base.Setup();
            poolService.Register(original, 1);
            original.gameObject.SetActive(false);
            // Each show adds a new bar starting at 0 even if the target already has one. Shows and
            // hides must therefore pair up: two shows for one target need two hides.
            this.OnEvent<ShowUpgradeBarCmd>().Subscribe(x =>
            {
                var bar = poolService.Fetch(original.name) as UpgradeBarEntity;
                bar.SetTarget(x.target);
                bar.UpdateProgress(0f);
                bars.Add(bar);
            });
            this.OnEvent<ProgressUpgradeBarCmd>().Subscribe(x =>
            {
                var bar = bars.Find(b => b.target == x.target);
                if (bar != null)
                {
                    bar.UpdateProgress(x.progress);
                }
            });
            this.OnEvent<HideUpgradeBarCmd>().Subscribe(x => poolService.ReleaseFirst(bars, b => b.target == x.target));
            this.OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Unloaded).Subscribe(x => bars.Clear());
        }
    }
}
