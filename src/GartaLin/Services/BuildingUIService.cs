/*
 * Places pooled button panels over alchemy buildings and radio towers in response to show and hide
 * commands. Each kind of panel keeps its own list. A show command for a building that already has
 * a panel is ignored, so a building gets at most one panel of each kind. Panels are positioned at
 * the building's progress-bar point. Hide commands return the matching panel to the pool, and a
 * scene unload empties both lists.
 */
using System.Collections.Generic;
using GartaLin.Classes;
using uFrame.IOC;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Services
{
    public class ShowUIAlchemyCmd
    {
        public AlchemyBuilding target;
    }

    public class HideUIAlchemyCmd
    {
        public AlchemyBuilding target;
    }

    public class ShowUIRadioCmd
    {
        public RadioTower target;
    }

    public class HideUIRadioCmd
    {
        public RadioTower target;
    }

    /// <summary>
    /// Кнопки над зданиями: заказ алхимику (UIAlchemyEntity) и выбор сброса радиовышки (UIRadioEntity).
    /// </summary>
    public class BuildingUIService : SystemServiceMonoBehavior
    {
        [Inject]
        public PoolService poolService;

        public UIAlchemyEntity alchemyOriginal;
        public UIRadioEntity radioOriginal;

        private List<UIAlchemyEntity> alchemy = new List<UIAlchemyEntity>();
        private List<UIRadioEntity> radio = new List<UIRadioEntity>();

        public override void Setup()
        {
            base.Setup();
            poolService.Register(alchemyOriginal, 1);
            poolService.Register(radioOriginal, 1);
            alchemyOriginal.gameObject.SetActive(false);
            radioOriginal.gameObject.SetActive(false);

            this.OnEvent<ShowUIAlchemyCmd>().Subscribe(x =>
            {
                // This guard keeps one panel per building. Without it, repeated show commands
                // would stack panels, and one hide would release only the first.
                if (alchemy.Exists(e => e.target == x.target))
                {
                    return;
                }
                var entity = poolService.Fetch(alchemyOriginal.name) as UIAlchemyEntity;
                entity.target = x.target;
                entity.transform.position = x.target.GetProgressBarPosition();
                // Runs after target and position are assigned, so the refresh works against the
                // new building. Radio panels have no such step.
                entity.UpdateButtonsAviability();
                alchemy.Add(entity);
            });
            this.OnEvent<HideUIAlchemyCmd>().Subscribe(x => poolService.ReleaseFirst(alchemy, e => e.target == x.target));
            this.OnEvent<ShowUIRadioCmd>().Subscribe(x =>
            {
                if (radio.Exists(e => e.target == x.target))
                {
                    return;
                }
                var entity = poolService.Fetch(radioOriginal.name) as UIRadioEntity;
                entity.target = x.target;
                entity.transform.position = x.target.GetProgressBarPosition();
                radio.Add(entity);
            });
            this.OnEvent<HideUIRadioCmd>().Subscribe(x => poolService.ReleaseFirst(radio, e => e.target == x.target));
            this.OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Unloaded).Subscribe(x =>
            {
                alchemy.Clear();
                radio.Clear();
            });
        }
    }
}
