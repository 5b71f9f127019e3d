/*
 * Holds the resource counts of the current level and publishes EventResourcesChanged on every
 * change. On each level scene load, the limit comes from the level config ("maxresources", default
 * 50). Food, materials and gold are set to 0, and the starting "resources" are then applied. Push,
 * pop and limit raises arrive as kernel commands, and pushes cap the limited types at the current
 * limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaLin.Services;
using uFrame.IOC;
using uFrame.Kernel;
using UniRx;

namespace GartaLin
{
    /// <summary>
    /// Запасы уровня. В начале уровня - "resources" из конфигурации уровня; еда, материалы и золото
    /// не больше "maxresources" (склады поднимают предел командой AddMaxResourcesCmd).
    /// </summary>
    public class ResourceManager : SystemServiceMonoBehavior
    {
        /// <summary>
        /// Only these types are capped and reset to zero on load; other types have no upper bound.
        /// </summary>
        private static readonly Resource.eType[] limited = { Resource.eType.FOOD, Resource.eType.MATERIALS, Resource.eType.GOLD };

        [Inject]
        public LevelSettingsService levelSettingsService;

        private Dictionary<Resource.eType, int> counts = new Dictionary<Resource.eType, int>();
        /// <summary>
        /// Shared cap for all limited types; AddMaxResourcesCmd adds to it and each level load
        /// resets it.
        /// </summary>
        private int maxCount;

        public override void Setup()
        {
            base.Setup();

            this.OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Loaded && x.SceneRoot is GameScene).Subscribe(x =>
            {
                var levelConfig = levelSettingsService.levelConfig;
                maxCount = levelConfig.GetInt("maxresources", 50);
                counts.Clear();
                // Zeroing these first sends a change event for each, so displays reset even when
                // the level gives none of that type.
                foreach (var type in limited)
                {
                    SetCount(type, 0);
                }
                foreach (var resource in levelConfig.GetResources("resources"))
                {
                    // Starting amounts are set directly, not pushed, so they can be above the cap.
                    SetCount(resource.Type, resource.Count);
                }
            });

            this.OnEvent<PushResourcesCmd>().Subscribe(x => PushResources(x.resources));
            this.OnEvent<PopResourcesCmd>().Subscribe(x => PopResources(x.resources));
            this.OnEvent<AddMaxResourcesCmd>().Subscribe(x => maxCount += x.maxResources);
        }

        private void SetCount(Resource.eType type, int count)
        {
            counts[type] = count;
            Publish(new EventResourcesChanged { Type = type, Count = count });
        }

        public int GetCount(Resource.eType type)
        {
            int count;
            return counts.TryGetValue(type, out count) ? count : 0;
        }

        /// <summary>Запас как доля предела.</summary>
        public float GetResourceAmount(Resource.eType type)
        {
            // For example, 25 food with a limit of 50 gives 0.5.
            return (float)GetCount(type) / maxCount;
        }

        public Resource[] GetResources()
        {
            // Types at zero are left out.
            return counts.Where(x => x.Value > 0).Select(x => new Resource(x.Key, x.Value)).ToArray();
        }

        public bool HasResources(Resource[] resources)
        {
            return GetNotEnoughResources(resources).Length == 0;
        }

        /// <summary>Чего не хватает: для каждого ресурса - недостающее количество.</summary>
        public Resource[] GetNotEnoughResources(Resource[] resources)
        {
            var result = new List<Resource>();
            if (resources != null)
            {
                // Amounts of the same type are summed before comparing. Needing FOOD 2 and FOOD 3
                // while holding 4 reports FOOD 1 missing.
                foreach (var group in resources.GroupBy(x => x.Type))
                {
                    var need = group.Sum(x => x.Count) - GetCount(group.Key);
                    if (need > 0)
                    {
                        result.Add(new Resource(group.Key, need));
                    }
                }
            }
            return result.ToArray();
        }

        public bool IsMaxResource(Resource.eType type)
        {
            // Types without a cap are never at maximum.
            return Array.IndexOf(limited, type) > -1 && GetCount(type) >= maxCount;
        }

        public void PushResources(Resource[] resources)
        {
            if (resources == null)
            {
                return;
            }
            foreach (var resource in resources)
            {
                var count = GetCount(resource.Type) + resource.Count;
                if (Array.IndexOf(limited, resource.Type) > -1 && count > maxCount)
                {
                    // With a limit of 50, 45 food plus 10 becomes 50 and raises
                    // EventMaxResourcesReached. A count already above the limit, such as 60 from
                    // the level start, stays 60 rather than dropping.
                    count = Math.Max(maxCount, GetCount(resource.Type));
                    Publish(new EventMaxResourcesReached { type = resource.Type });
                }
                SetCount(resource.Type, count);
            }
        }

        public void PopResources(Resource[] resources)
        {
            if (resources == null)
            {
                return;
            }
            foreach (var resource in resources)
            {
                // Popping more than is held stops at zero.
                SetCount(resource.Type, Math.Max(0, GetCount(resource.Type) - resource.Count));
            }
        }

        /// <summary>Во что превращается тайный ресурс: в основной ресурс, которого меньше всего.</summary>
        public Resource.eType GetSecretResourceType()
        {
            // OrderBy keeps equal counts in their original order, so ties go to food, then
            // materials, then gold.
            return limited.OrderBy(GetCount).First();
        }

        public void SetMax()
        {
            // Fills every limited type to the current cap and publishes a change for each.
            foreach (var type in limited)
            {
                SetCount(type, maxCount);
            }
        }
    }
}
