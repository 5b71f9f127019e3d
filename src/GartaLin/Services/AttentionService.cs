/*
 * Keeps one pooled attention mark over each target of the current task. Show reconciles the marks
 * list with the given targets: marks whose target is no longer listed go back to the pool, and
 * targets without a mark get one fetched from the pool. HideAttentionCmd removes a single mark. On
 * scene unload the list is just emptied.
 */
using System.Collections.Generic;
using GartaLin.Classes;
using GartaLin.Interfaces;
using uFrame.IOC;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Services
{
    public class HideAttentionCmd
    {
        public IHintable target;
    }

    /// <summary>
    /// Знаки "сюда" (AttentionEntity из пула) над целями очередной задачи уровня.
    /// </summary>
    public class AttentionService : SystemServiceMonoBehavior
    {
        [Inject]
        public PoolService poolService;

        public AttentionEntity original;

        private List<AttentionEntity> marks = new List<AttentionEntity>();

        public override void Setup()
        {
            base.Setup();
            poolService.Register(original, 1);
            original.gameObject.SetActive(false);
            this.OnEvent<HideAttentionCmd>().Subscribe(x => Hide(x.target));
            this.OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Unloaded).Subscribe(x => marks.Clear());
        }

        public void Show(List<IHintable> targets)
        {
            // Iterates over a copy because Hide removes entries from marks inside the loop, and
            // enumerating the live list would throw.
            foreach (var mark in marks.ToArray())
            {
                if (!targets.Contains(mark.target))
                {
                    Hide(mark.target);
                }
            }
            foreach (var target in targets)
            {
                if (!marks.Exists(x => x.target == target))
                {
                    var mark = poolService.Fetch(original.name) as AttentionEntity;
                    mark.SetTarget(target);
                    marks.Add(mark);
                }
            }
        }

        private void Hide(IHintable target)
        {
            poolService.ReleaseFirst(marks, x => x.target == target);
        }
    }
}
