/*
 * A pooled UI entity whose three buttons send a resource command to the radio tower held in
 * target. Food maps to FOOD, wood to MATERIALS and gold to GOLD. Listeners are wired once in
 * Awake, and the pool hooks reset the state that changes with each use.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Classes
{
    public class UIRadioEntity : Entity
    {
        public RadioTower target;
        public Button foodButton;
        public Button woodButton;
        public Button goldButton;

        /// <summary>
        /// Awake runs once per object, so each button keeps exactly one listener however often the
        /// entity is reused from the pool.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            foodButton.onClick.AddListener(onFoodButtonClick);
            woodButton.onClick.AddListener(onWoodButtonClick);
            goldButton.onClick.AddListener(onGoldButtonClick);
        }

        void onFoodButtonClick()
        {
            // Clicks are ignored while no tower is assigned, as is the case after a pool release.
            if (target != null)
            {
                target.OnCommand(Resource.eType.FOOD);
            }
        }

        void onWoodButtonClick()
        {
            if (target != null)
            {
                target.OnCommand(Resource.eType.MATERIALS);
            }
        }

        void onGoldButtonClick()
        {
            if (target != null)
            {
                target.OnCommand(Resource.eType.GOLD);
            }
        }

        public override void OnPoolRelease()
        {
            base.OnPoolRelease();
            // Cleared so that a released instance no longer forwards clicks to its old tower.
            target = null;
        }

        public override void OnPoolFetch()
        {
            base.OnPoolFetch();
            // Scale is forced back to one on every fetch, whatever a previous use left it at.
            GetComponent<RectTransform>().localScale = Vector3.one;
        }
    }
}
