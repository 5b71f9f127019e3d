/*
 * Popup that hides itself in Awake and shows an achievement message split into a title and a
 * description. Show pushes the ui-achievements input context and Hide pops it, so every Show must
 * be paired with one Hide.
 */
using GartaLin.Classes;
using GartaLin.Interfaces;
using uFrame.Kernel;
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Services;
using GartaLin.Utils;
using System;

namespace GartaLin.Components {
    public class UIAchievementsPanel : BaseWindow {
        public static UIAchievementsPanel instance;
        public Text titleText;
        public Text descriptionText;

        public override void Awake() {
            base.Awake();
            gameObject.SetActive(false);
            instance = this;
        }

        public void ShowAdvanced(string achievementText) {
            // The limit of 2 keeps later colons inside the description: "A:B:C" gives title "A"
            // and description "B:C". With no colon, both texts keep their old values.
            var strings = achievementText.Split(new char[]{':'}, 2);
            if (strings.Length > 1) {
                titleText.text = strings[0];
                descriptionText.text = strings[1];
            }
            Show();
        }

        public override void Show() {
            base.Show();
            uFrameKernel.Container.Resolve<InputService>().Push("ui-achievements");
        }

        public override void Hide() {
            base.Hide();
            uFrameKernel.Container.Resolve<InputService>().Pop();
        }
        
    }
}
