/*
 * Pooled UI entry that forwards its button's clicks to an AlchemyBuilding and keeps the button in
 * step with that building. On each EventResourcesChanged, and only while the building waits for a
 * command, it copies the header, icon and price onto the UIAlchemyButton. It then enables the
 * button only if the ResourceManager reports that the price is affordable.
 */
using UnityEngine;
using GartaLin.Classes;
using System;
using UniRx;
using GartaLin.Services;
using GartaLin.Components;
using UnityEngine.Events;
using uFrame.Kernel;

namespace GartaLin.Classes {
    public class UIAlchemyEntity : Entity {

        public AlchemyBuilding target;

        public UnityEngine.UI.Button button;

		public override void Awake() {
			base.Awake();
            button.onClick.AddListener(onButtonClick);

            this.OnEvent<EventResourcesChanged>().Subscribe(x => {
                UpdateButtonsAviability();
            });
		}

        void onButtonClick() {
            if (target != null) {
                target.OnCommand();
            }
        }

        public void UpdateButtonsAviability() {
            var mode = UserProfileManager.GetInstance().GetCurrentProfile().GetGameMode();
            if (target != null && target.IsWaitingCommand()) {
                button.GetComponent<UIAlchemyButton>().SetHeader(target.buttonHeader);
                button.GetComponent<UIAlchemyButton>().SetIcon(target.icon);
                button.GetComponent<UIAlchemyButton>().SetPrice(target.GetPrice());
                button.interactable = uFrameKernel.Container.Resolve<ResourceManager>().HasResources(target.GetPrice());
            }
        }

        public override void OnPoolRelease() {
            base.OnPoolRelease();
            // Clearing target stops a pooled instance from acting on its previous building if
            // resource events arrive before it is assigned again.
            target = null;
        }

        public override void OnPoolFetch() {
            base.OnPoolFetch();
            GetComponent<RectTransform>().localScale = Vector3.one;
        }

    }
}
