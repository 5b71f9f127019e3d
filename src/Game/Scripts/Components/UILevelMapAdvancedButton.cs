/*
 * A map button whose clickability follows the current profile's progress. State reads the profile
 * on every call, and Start disables a locked button and sends clicks to the parent
 * UIGlobalMapWindow's Select. Selected toggles a child named "selected".
 */
using GartaLin.Classes;
using GartaLin.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Game.Components
{
    /// <summary>
    /// Кнопка уровня на карте. Уровень открыт, если профиль его открыл (ключ GetLevelKey) или он первый;
    /// закрытый уровень не выбирается.
    /// </summary>
    public class UILevelMapAdvancedButton : Button
    {
        public enum eLevelState
        {
            LOCKED,
            OPENED,
            PASSED
        }

        /// <summary>
        /// The value -1 means no level is set; with levelNum &lt;= 0, State reports OPENED unless
        /// the level is passed.
        /// </summary>
        public int levelNum = -1;
        public bool isPuzzle;
        public bool isBonus;
        public bool isComics;

        private bool selected;

        /// <summary>
        /// For level 7 this gives "level_open_7"; State prefixes it with MODE_PREFIX before looking
        /// it up.
        /// </summary>
        public static string GetLevelKey(int level)
        {
            return "level_open_" + level;
        }

        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                var mark = transform.FindChild("selected");
                // A missing mark is tolerated, and only the flag changes.
                if (mark != null)
                {
                    mark.gameObject.SetActive(value);
                }
            }
        }

        public eLevelState State
        {
            get
            {
                var profile = UserProfileManager.GetInstance().GetCurrentProfile();
                // PASSED wins over OPENED and is checked only for levelNum >= 0.
                if (levelNum > -1 && profile.IsLevelPassed(levelNum))
                {
                    return eLevelState.PASSED;
                }
                // Level 3, for example, is open only if storage holds the prefixed "level_open_3".
                if (levelNum <= 0 || profile.storage.ContainsKey(profile.MODE_PREFIX(GetLevelKey(levelNum))))
                {
                    return eLevelState.OPENED;
                }
                return eLevelState.LOCKED;
            }
        }

        public void Start()
        {
            // State is read once here, so a later profile change does not change interactable.
            interactable = State != eLevelState.LOCKED;
            onClick.AddListener(() => GetComponentInParent<UIGlobalMapWindow>().Select(this));
        }
    }
}
