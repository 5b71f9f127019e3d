/*
 * Loads balance sections for a level once its game scene is instantiated. For that level it reads
 * the "maxlevels" and "levelbalance" sections from ConfigDatabase and stores them, with the level
 * number, in public fields. It then publishes LevelSettingsServiceLoadedEvent. LevelRuleController
 * reads currentLevel from here to build the names of its achievement counters.
 */
using UnityEngine;
using uFrame.Kernel;
using GartaLin.Components;
using uFrame.IOC;
using UniRx;
using System.Linq;

namespace GartaLin.Services
{
    /// <summary>
    /// Empty notice, published once for each instantiated game scene after all three fields are
    /// filled.
    /// </summary>
    public class LevelSettingsServiceLoadedEvent
    {

    }

    /// <summary>
    /// Сервис конфигурации баланса уровня. 
    /// Загружает секции конфигурации для текущего уровня.
    /// </summary>
    public class LevelSettingsService : SystemServiceMonoBehavior
    {
        /// <summary>
        /// Секция конфигурации баланса уровня по жизням. Уровни сгруппированы по жизням
        /// </summary>
        public IniSectionAccessor maxLevelConfig;

        /// <summary>
        /// Секция конфигурации баланса уровня. Общее кол-во очков на этом уровне
        /// </summary>
        public IniSectionAccessor levelConfig;

        /// <summary>
        /// Текущий уровень
        /// </summary>
        public int currentLevel = 0;

        #region Setup

        /// <summary>
        /// Инициализация
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            // Only game scene roots pass this filter. Other scenes leave the previous level's
            // sections and number in place.
            this.OnEvent<SceneLoaderEvent>()
                .Where(evt => evt.State == SceneState.Instantiated &&
                              evt.SceneRoot as GameScene != null)
                .Subscribe(evt =>
                {

                    var gsettings = (evt.SceneRoot as GameScene).Settings;

                    // Example: level 7 reads section "level_7" from both files. A scene without
                    // settings falls back to "level_0" and level 0.
                    maxLevelConfig = ConfigDatabase.instance.GetSection("maxlevels",
                                                                        "level_" + (gsettings == null
                                                                                        ? 0
                                                                                        : gsettings
                                                                                              .levelNumber));
                    levelConfig = ConfigDatabase.instance.GetSection("levelbalance",
                                                                     "level_" + (gsettings == null
                                                                                     ? 0
                                                                                     : gsettings.levelNumber));
                
                    currentLevel = gsettings == null ? 0 : gsettings.levelNumber;

                    // Published only after both sections and currentLevel are set, so its handlers
                    // already see the new level's values.
                    Publish(new LevelSettingsServiceLoadedEvent());
                });
        }
        #endregion
    }
}
