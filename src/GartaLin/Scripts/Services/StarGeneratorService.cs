/*
 * Spawns collectible spell stars: the star prefab is registered with the pool service at setup. A
 * ThrowStarsCmd drops the requested number of stars at a position, but only when the level has at
 * least one spell slot. Live stars are tracked in entities until ReturnStar releases them to the
 * pool. On scene unload the list is cleared without releasing its stars.
 */
using System;
using System.Collections.Generic;
using GartaLin;
using GartaLin.Classes;
using GartaLin.Components;
using UnityEngine;
using uFrame.IOC;
using uFrame.Kernel;
using GartaLin.Services;
using System.Linq;
using UniRx;

namespace GartaLin.Services
{
    /// <summary>
    /// Requests count stars to be dropped at position.
    /// </summary>
    public class ThrowStarsCmd
    {
        public Vector3 position;
        public int count;
    }
    public class StarGeneratorService : SystemServiceMonoBehavior
    {
        public StarResourceEntity original;
        private List<StarResourceEntity> entities = new List<StarResourceEntity>();
        #region Inject
        [Inject]
        public PoolService poolService;
        [Inject]
        public LevelRuleController levelRuleController;

        [Inject]
        public SpellService spellService;

        [Inject]
        public EquipmentService equipmentService;

        #endregion
        private float dropChance;
        private float dropHitChance;
        private float scoreChance;
        private float daytimeChance;
        private float leveltimeChance;
        private float spellChance;
        public override void Setup()
        {
            base.Setup();
            this.poolService.Register(original, 0);
            this.OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Unloaded).Subscribe(x =>
            {
                entities.Clear();
            });
            
            //Drop stars effect spellfull
            this.OnEvent<ThrowStarsCmd>().Subscribe(x =>
            {
                if (spellService.IsHaveAnySpell())
                {
                    var count = x.count;
                    // The SECRET_1 equipment adds two extra stars; for example, a count of 3 drops
                    // 5.
                    if (equipmentService.GetCurrentEquipment() == EquipmentService.eEquipmentType.SECRET_1)
                        count += 2;
                    for (var i = 0; i < count; i++)
                    {
                        this.ThrowStars(x.position);
                    }
                }
            });
        }

        /// <summary>
        /// Each star fetched here is pooled, set to the SPELL type and dropped from the target's
        /// effect position.
        /// </summary>
        public void ThrowStars(ResourceMapEntity target)
        {
            var star = poolService.Fetch(original.name) as StarResourceEntity;
            star.starType = StarResourceEntity.eStarType.SPELL;
            star.DropFrom(target.GetFXPosition());
            this.entities.Add(star);
        }
        public void ThrowStars(UnityEngine.Vector3 position)
        {
            var star = poolService.Fetch(original.name) as StarResourceEntity;
            star.starType = StarResourceEntity.eStarType.SPELL;
            star.DropFrom(position);
            this.entities.Add(star);
        }
        
        /// <summary>
        /// Counterpart to ThrowStars. Stars released here leave the tracked list and go back to the
        /// pool.
        /// </summary>
        public void ReturnStar(StarResourceEntity entity)
        {
            this.entities.Remove(entity);
            poolService.Release(entity);
        }


    }
}
