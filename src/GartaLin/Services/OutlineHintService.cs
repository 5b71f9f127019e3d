/*
 * Keeps at most one pooled outline hint entity for each IOutlineHintable target, created on
 * ShowOutlineHintCmd and returned to the pool on HideOutlineHintCmd. Setup registers the prototype
 * with the pool and deactivates it. Every shown entity refreshes its sprite after path, resource
 * and task events, and an entity moves with its target on EventObjectMoved. A scene unload clears
 * the list without releasing the entities to the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using GartaLin.Classes;
using System;
using uFrame.Kernel;
using uFrame.IOC;
using UniRx;
using GartaLin.Events;

namespace GartaLin.Services
{
	public class ShowOutlineHintCmd
    {
        public IOutlineHintable target;
        public bool dynamic;
    }

    public class HideOutlineHintCmd
    {
        public IOutlineHintable target;
    }

    public class OutlineHintService : SystemServiceMonoBehavior 
	{
        [Inject]
        public PoolService poolService;

        public OutlineHintEntity original;

        private List<OutlineHintEntity> entities = new List<OutlineHintEntity>();

        public override void Setup()
        {
            base.Setup();

            poolService.Register(original, 1);

            OnEvent<ShowOutlineHintCmd>().Subscribe(x =>
            {
                Show(x.target, x.dynamic);
            });

            OnEvent<HideOutlineHintCmd>().Subscribe(x =>
            {
                Hide(x.target);
            });

            OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Unloaded).Subscribe(x=>
            { 
                entities.Clear(); 
            });

            OnEvent<EventPathChanged>().Subscribe(x =>
            {
                foreach (var entity in entities)
                {
                    entity.UpdateSprite();
                }
            });
            OnEvent<EventResourcesChanged>().Subscribe(x =>
            {
                foreach (var entity in entities)
                {
                    entity.UpdateSprite();
                }
            });
            OnEvent<EventTaskCancelled>().Subscribe(x =>
            {
                foreach (var entity in entities)
                {
                    entity.UpdateSprite();
                }
            });
            OnEvent<EventTaskCompleted>().Subscribe(x =>
            {
                foreach (var entity in entities)
                {
                    entity.UpdateSprite();
                }
            });
            OnEvent<EventTaskCreated>().Subscribe(x =>
            {
                foreach (var entity in entities)
                {
                    entity.UpdateSprite();
                }
            });

            OnEvent<EventObjectMoved>().Subscribe(x =>
            {
                foreach (var entity in entities)
                {
                    if(entity.target == x.target)
                    {
                        // This uses the same placement rule as Show: the target's hint position,
                        // pushed 10 units along z.
                        entity.transform.position = x.target.GetOutlineHintPosition() + Vector3.forward * 10;
                    }
                }
            });

            // The prototype is deactivated only after it has been registered with the pool.
            original.gameObject.SetActive(false);
        }

        private void Show(IOutlineHintable target, bool dynamic = false)
        {
            // Targets whose hint type is NONE never get an entity.
            if (target.GetHintType() == eHintType.NONE)
            {
                return;
            }
            // This duplicate check is what keeps the list to one entity per target.
            for (int i = 0; i < entities.Count; i++)
            {
                if (entities[i].target == target)
                {
                    return;
                }
            }

            // The entity is fetched from the pool by the prototype's name; its scale comes from
            // the target and its position is set before SetTarget.
            var entity = poolService.Fetch(original.name) as OutlineHintEntity;
            entity.transform.localScale = Vector3.one * target.GetHintScale();
            entity.transform.position = target.GetOutlineHintPosition() + Vector3.forward * 10;
            entity.SetTarget(target, dynamic);
            entities.Add(entity);
        }

        private void Hide(IOutlineHintable target)
        {
            for (int i = 0; i < entities.Count; i++)
            {
                // Show prevents duplicates, so one match at most exists, and the loop stops after
                // RemoveAt because the removal shifts the later indices.
                if (entities[i].target == target)
                {
                    poolService.Release(entities[i]);
                    entities.RemoveAt(i);
                    break;
                }
            }
        }
    }
}
