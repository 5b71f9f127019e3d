/*
 * Runs the in-game pause menu. Show and Hide toggle the panel, sound, camera blur and a set of
 * tagged objects, and they push or pop a "pause" input frame. Setup finds the panel and the
 * objects tagged HideOnPause, wires the buttons and the on-screen menu button, and starts with the
 * panel hidden. Once the kernel is loaded, Escape toggles the menu. The restart, map and menu
 * buttons ask for confirmation, log the matching analytics event and load a scene through the
 * preloader. Skipping a level does not ask: it records the skip, publishes an empty score, unlocks
 * the next level and moves on.
 */
using System.Collections.Generic;
using UnityEngine;
using GartaLin.Classes;
using GartaLin.Components;
using UnityEngine.SceneManagement;
using UniRx;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using uFrame.Kernel;
using uFrame.IOC;
using UnityEngine.Analytics.Experimental;
using GartaLin.Utils;

namespace GartaLin.Services
{
    public class PauseService : SystemServiceMonoBehavior
    {
        [Inject]
        public InputService inputService;

        private UnityEngine.Transform panelTransform;
        /// <summary>
        /// True while the menu is shown; it guards Show and Hide so that repeated calls do not push
        /// or pop the input frame twice.
        /// </summary>
        private bool state;

        public Button btnContinue;
        public Button btnOptions;
        public Button btnRestart;
        public Button btnMap;
        public Button btnMenu;
        public Button btnSkip;

        /// <summary>
        /// Collected once in Setup, so objects tagged later are not hidden. The parallel bool array
        /// remembers each object's own active flag.
        /// </summary>
        private GameObject[] hideOnPause;
        private bool[] hideOnPausePreviousState;

        public void Hide()
        {
            if (state)
            {
                SoundManager.GetInstance().Toggle(true);

                // Pops the frame pushed in Show; the state check keeps each push paired with one
                // pop.
                inputService.Pop();

                this.panelTransform.gameObject.SetActive(false);
                Camera.main.GetComponent<Blur>().enabled = false;
                RestoreObjects();

                state = false;
            }
        }

        public void Show()
        {
            if (!state)
            {
                SoundManager.GetInstance().Toggle(false);

                inputService.Push("pause");

                this.panelTransform.gameObject.SetActive(true);
                Camera.main.GetComponent<Blur>().enabled = true;
                HideObjects();

                state = true;
            }
        }

        public void HideObjects()
        {
            for (int i = 0; i < hideOnPause.Length; ++i)
            {
                // Saving activeSelf first means objects that were already inactive stay inactive
                // after RestoreObjects.
                hideOnPausePreviousState[i] = hideOnPause[i].activeSelf;
                hideOnPause[i].gameObject.SetActive(false);
            }
        }

        public void RestoreObjects()
        {
            for (int i = 0; i < hideOnPause.Length; ++i)
            {
                hideOnPause[i].SetActive(hideOnPausePreviousState[i]);
            }
        }

        public override void Setup()
        {
            base.Setup();

            hideOnPause = GameObject.FindGameObjectsWithTag("HideOnPause");
            hideOnPausePreviousState = new bool[hideOnPause.Length];
            for (int i = 0; i < hideOnPausePreviousState.Length; ++i)
            {
                hideOnPausePreviousState[i] = false;
            }

            this.panelTransform = GameObject.Find("ui-pause-panel").transform;
            btnContinue.onClick.AddListener(OnButtonContinue);
            btnOptions.onClick.AddListener(OnButtonOptions);
            btnRestart.onClick.AddListener(OnButtonRestart);
            btnMap.onClick.AddListener(OnButtonMap);
            // The menu and skip buttons are optional per scene, while the other four must be
            // assigned before their listeners are added.
            if (btnMenu != null)
            {
                btnMenu.onClick.AddListener(OnButtonMenu);
            }
            if (btnSkip != null)
            {
                btnSkip.onClick.AddListener(OnSkipLevel);
            }

            this.panelTransform.gameObject.SetActive(false);

            GameObject.Find("ui-menu-button").GetComponent<Button>().onClick.AddListener(() =>
            {
                this.Show();
            });
        }

        public void Update()
        {
            if (uFrameKernel.IsKernelLoaded)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    // Escape closes the menu only when the pause frame is on top of the input
                    // stack, so it is ignored while another frame has been pushed above it. It
                    // opens the menu only when the panel is hidden.
                    if (this.panelTransform.gameObject.activeSelf && inputService.GetCurrentFrame() == "pause")
                    {
                        this.Hide();
                    }
                    else if (!this.panelTransform.gameObject.activeSelf)
                    {
                        this.Show();
                    }
                }
            }
        }

        public void OnButtonContinue()
        {
            this.Hide();
        }

        public void OnButtonOptions()
        {
            UIOptionsWindow.instance.ShowInGame();
        }

        public void OnButtonRestart()
        {
            var levelService = uFrameKernel.Container.Resolve<LevelSettingsService>();
            // The level is read before the prompt, so the analytics call logs the level that was
            // current when the button was pressed.
            int level = levelService.currentLevel;

            UIPromptWindow.instance.ShowPromptInGame(TR._("ui.messages.surerestart"), () =>
            {
                AnalyticsEvent.LevelFail(level);
                if (PreloaderService.instance != null)
                {
                    // Reloads the active scene by name with the default fade; the empty second
                    // callback makes cancelling do nothing.
                    PreloaderService.instance.LoadScene(SceneManager.GetActiveScene().name);
                }
            }, () =>
            {
                
            });
        }

        public void OnButtonMap()
        {
            var levelService = uFrameKernel.Container.Resolve<LevelSettingsService>();
            int level = levelService.currentLevel;

            UIPromptWindow.instance.ShowPromptInGame(TR._("ui.messages.sureexitmap"), () =>
            {
                AnalyticsEvent.LevelQuit(level);
                if (PreloaderService.instance != null)
                {
                    PreloaderService.instance.LoadScene(UIGlobalMapWindow.GetMapScene());
                }
            }, () =>
            {
                
            });
        }

        public void OnSkipLevel()
        {
            var levelService = uFrameKernel.Container.Resolve<LevelSettingsService>();
            int level = levelService.currentLevel;

            /// Register in analytics
            
            AnalyticsEvent.LevelSkip(level);
            // Marks the profile to move the map forward and saves it before the analytics and
            // score messages are published.
            UserProfileManager.GetInstance().GetCurrentProfile(true).SetMoveMapForward(true);
            UserProfileManager.GetInstance().Save();
            // Analytics are sent both through the static AnalyticsEvent call and as a published
            // SendAnalyticsEvent. A score of zero stars, time and points follows for the skipped
            // level.
            this.Publish(new SendAnalyticsEvent()
            {
                name = "LevelSkipped",
                parameters = new Dictionary<string, object>()
                {
                    {"level", level.ToString()}
                }
            });

            /// Save score
            
            this.Publish(new ScoreData() {starsCount = 0, time = 0, pointsCount = 0});

            var profile = UserProfileManager.GetInstance().GetCurrentProfile(true);

            /// Unlock if we need it.
            
            int nextLevelId = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel + 1;

            // The next id is the current level plus one, so 12 gives 13; 40 is the one value
            // remapped, to 44.
            if (nextLevelId == 40)
            {
                nextLevelId = 44;
            }

            // The unlock flag is stored under the mode-prefixed level key and saved before the
            // next scene loads.
            profile.storage[profile.MODE_PREFIX(Assets.Game.Components.UILevelMapAdvancedButton.GetLevelKey(nextLevelId))] = true;
            UserProfileManager.GetInstance().Save();

            if (PreloaderService.instance != null)
            {
                // The skip takes effect at once and loads the scene that comes after this level.
                PreloaderService.instance.LoadScene(UIGlobalMapWindow.GetNextSceneAfterLevel(level));
            }
        }

        public void OnButtonMenu()
        {
            var levelService = uFrameKernel.Container.Resolve<LevelSettingsService>();
            int level = levelService.currentLevel;

            // Same flow as the map button, but it returns to the main menu.
            UIPromptWindow.instance.ShowPromptInGame(TR._("ui.messages.sureexitmenu"), () =>
            {
                AnalyticsEvent.LevelQuit(level);
                if (PreloaderService.instance != null)
                {
                    PreloaderService.instance.LoadScene("mainmenu");
                }
            }, () =>
            {

            });
        }
    }
}
