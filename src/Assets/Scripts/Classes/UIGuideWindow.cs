/*
 * Guide window opened from the guide-help button once the current level has a guide asset. When
 * level settings load, it fetches the guide from the preloader, hides the help button if there is
 * none, and wires one button per sprite. Show pushes a guide input context and reopens the last
 * page, and Hide pops that context. Select disables the chosen page's button and fills the header,
 * description and image from level-and-index keys.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GartaLin.Components;
using GartaLin.Services;
using UniRx;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using uFrame.Kernel;
using GartaLin.Utils;


namespace GartaLin.Classes
{
    public class UIGuideWindow : BaseWindow
    {
        private GuideAsset guideAsset;
        public Image guideImage;
        public Text description;
        public Text header;
        public Button[] buttons;
        bool isBonusMode = false;
        int lastSelected = 0;
        public override void Awake()
        {
            base.Awake();
            // guide-help must exist in the scene when Awake runs, since Find returns null
            // otherwise.
            var helpButton = GameObject.Find("guide-help").GetComponentInChildren<Button>();
            helpButton.onClick.AddListener(OnHelpClick);

            this.OnEvent<LevelSettingsServiceLoadedEvent>().Subscribe(x =>
            {
                var level = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;
                isBonusMode = GartaLin.Components.UIGlobalMapWindow.IsBonusLevel(level);
                GuideAsset loadedGuideAsset = null;

                if (PreloaderService.instance != null)
                {
                    loadedGuideAsset = PreloaderService.instance.GetGuide(level);
                }
                
                if (loadedGuideAsset != null)
                {
                    guideAsset = loadedGuideAsset;

                    if (!isBonusMode)
                    {
                        // Normal levels reserve the last button for the last sprite. For example,
                        // with 3 sprites and 5 buttons, buttons 0 and 1 show sprites 0 and 1,
                        // buttons 2 and 3 stay hidden, and button 4 shows sprite 2.
                        for (int i = 0; i < buttons.Length - 1; i++)
                        {
                            buttons[i].gameObject.SetActive(false);
                        }

                        for (int i = 0; i < guideAsset.sprites.Length - 1; i++)
                        {
                            buttons[i].gameObject.SetActive(true);
                            // A copy of i is captured so each listener selects its own index
                            // rather than the loop's final value.
                            var j = i;
                            buttons[i].onClick.AddListener(()=>{
                                Select(j);
                            });
                        }

                        buttons[buttons.Length - 1].onClick.AddListener(()=>{
                            
                            Select(guideAsset.sprites.Length-1);
                            
                        });

                    }
                    else
                    {

                        // Bonus levels map buttons one to one onto sprites, with no reserved last
                        // button.
                        for (int i = 0; i < buttons.Length; i++)
                        {
                            buttons[i].gameObject.SetActive(false);
                        }

                        for (int i = 0; i < guideAsset.sprites.Length; i++)
                        {
                            buttons[i].gameObject.SetActive(true);
                            var j = i;
                            buttons[i].onClick.AddListener(()=>{
                                Select(j);
                            });
                        }

                    }
                }
                else
                {
                    GameObject.Find("guide-help").SetActive(false);
                }
            });

            // Hidden right after subscribing, so the window starts closed.
            this.gameObject.SetActive(false);
        }

        private void OnHelpClick()
        {
            if (guideAsset != null)
            {
                Show();
            }
        }

        public override void Show()
        {
            // Paired with the Pop in Hide, so every Show needs exactly one matching Hide.
            uFrameKernel.Container.Resolve<InputService>().Push("guide");
            base.Show();
            Select(lastSelected);
        }

        public void Select(int idx)
        {
            for (var i = 0; i < buttons.Length; i++)
            {
                buttons[i].interactable = true;
            }
            if(isBonusMode)
            {
                buttons[idx].interactable = false;
            }
            else
            {
                // In normal levels the last sprite belongs to the last button, so that button is
                // disabled instead of buttons[idx].
                if(idx == guideAsset.sprites.Length-1)
                {
                    buttons[buttons.Length - 1].interactable = false;
                }
                else // Sprites
                {
                    buttons[idx].interactable = false;
                }
                
            }

            var level = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;
            header.text = TR._("level_" + level + ".header");
            // For level 5 and page 2, the key is guide_5_2.
            description.text = GetDescription(string.Format("guide_{0}_{1}", level, idx));
            guideImage.sprite = guideAsset.sprites[idx];

            lastSelected = idx;
        }

        private string GetDescription(string key)
        {
            var tr = TR._(key);
            // The text is split on #@, empty pieces are dropped, and each piece goes through TR._
            // again. Pieces x and y give TR._(x) + ". " + TR._(y) + ".".
            var rows = tr.Split(new string[] { "#@" }, StringSplitOptions.RemoveEmptyEntries);
            var trRows = rows.Select(x => TR._(x)).ToArray();

            return string.Join(". ", trRows) + ".";
        }

        public override void Hide()
        {
            uFrameKernel.Container.Resolve<InputService>().Pop();
            base.Hide();

        }

        public void Close()
        {
            Hide();
        }
    }
}
