/*
 * Keeps at most one pooled progress bar per target. It is driven by show, progress and hide
 * commands or by direct calls to its public methods. Show ignores a target that already has a bar
 * and starts a new bar at 0. UpdateProgress and Hide look up the bar by target and do nothing when
 * none exists. On scene unload the bar list is emptied.
 */
using System.Collections.Generic;
using GartaLin.Classes;
using GartaLin.Interfaces;
using uFrame.IOC;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Services
{
    public class ShowSimplebarCmd
    {
        public IHintable target;
    }

    public class HideSimplebarCmd
    {
        public IHintable target;
    }

    public class ProgressSimplebarCmd
    {
        public IHintable target;
        public float progress;
    }

    /// <summary>
    /// Полоски хода работы над объектами (SimplebarEntity из пула).
    /// </summary>
    public class SimplebarService : SystemServiceMonoBehavior
    {
        [Inject]
        public PoolService poolService;

        public SimplebarEntity original;

        private List<SimplebarEntity> bars = new List<SimplebarEntity>();

        public override void Setup()
        {
            base.Setup();
            poolService.Register(original, 1);
            original.gameObject.SetActive(false);
            this.OnEvent<ShowSimplebarCmd>().Subscribe(x => Show(x.target));
            this.OnEvent<HideSimplebarCmd>().Subscribe(x => Hide(x.target));
            this.OnEvent<ProgressSimplebarCmd>().Subscribe(x => UpdateProgress(x.target, x.progress));
            this.OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Unloaded).Subscribe(x => bars.Clear());
        }

        public void Show(IHintable target)
        {
            if (bars.Exists(x => x.target == target))
            {
                return;
            }
            var bar = poolService.Fetch(original.name) as SimplebarEntity;
            bar.SetTarget(target);
            // Resets the fill so a reused pooled bar starts from zero rather than from its last
            // shown value.
            bar.UpdateProgress(0f);
            bars.Add(bar);
        }

        public void UpdateProgress(IHintable target, float progress)
        {
            // Progress for a target without a bar, for example one sent before Show or after Hide,
            // is dropped.
            var bar = bars.Find(x => x.target == target);
            if (bar != null)
            {
                bar.UpdateProgress(progress);
            }
        }

        public void Hide(IHintable target)
        {
            poolService.ReleaseFirst(bars, x => x.target == target);
        }
    }
}
