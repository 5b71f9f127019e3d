/*
 * Drives the main menu buttons, each of which plays the "assign" sound where it does, then opens a
 * window or asks PreloaderService to load a scene. Awake returns to the "init" scene when no
 * PreloaderService instance exists and otherwise selects the translation language. Start records
 * an analytics event and opens profile creation when there is no current profile. It also loads
 * options if they are not loaded yet and refreshes the profile display.
 */
using UnityEngine;
using uFrame.Kernel;
using System.Collections;
using GartaLin;
using GartaLin.Services;
using GartaLin.Components;
using GartaLin.Utils;

namespace GartaLin.Classes
{
    public class MainMenuController : uFrameComponent
    {
        public void Awake()
        {
            // Every scene change below goes through PreloaderService.instance, so without it the
            // game reloads the "init" scene.
            if (PreloaderService.instance == null)
            {
                Application.LoadLevel("init");
            }
            else
            {
                TranslationsDataBase.SelectLanguage();
            }
        }

        protected override IEnumerator Start()
        {
            UnityEngine.Analytics.Analytics.CustomEvent("MainMenuEnter");
            SoundManager.GetInstance().PlaySound("assign", false, -1f);

            var pm = UserProfileManager.GetInstance();

            // With no current profile, the creation window is shown before the menu can be used.
            if (pm.GetCurrentProfile(false) == null)
            {
                GartaLin.Components.UIProfileCreateWindow.instance.Show();
            }

            if (!OptionsManager.isLoaded)
            {
                OptionsManager.LoadOptions();
            }

            FindObjectOfType<UIProfileDisplay>().Refresh();

            // Start is a coroutine override; this body runs at once and then returns the base
            // enumerator.
            return base.Start();
        }

        public void ChangeDifficulty()
        {
            GartaLin.Components.UIModeSelectWindow.instance.Show();
        }

        public void LoadLevel()
        {
            SoundManager.GetInstance().PlaySound("assign", false, -1f);
            var profile = UserProfileManager.GetInstance().GetCurrentProfile(true);
            // The "played" key marks that the game was started before. On the first run the map
            // scene is requested, the flag is saved, and then "comics1" is requested in the same
            // call.
            if (profile.storage.ContainsKey("played"))
            {
                GartaLin.Services.PreloaderService.instance.LoadScene(GartaLin.Components.UIGlobalMapWindow.GetMapScene());
            }
            else
            {
                GartaLin.Services.PreloaderService.instance.LoadScene(GartaLin.Components.UIGlobalMapWindow.GetMapScene());
                profile.storage.Add("played", true);
                UserProfileManager.GetInstance().Save();
                GartaLin.Services.PreloaderService.instance.LoadScene("comics1");
            }
        }

        public void Options()
        {
            SoundManager.GetInstance().PlaySound("assign", false, -1f);
            UIOptionsWindow.instance.Show();
        }

        public void Credits()
        {
            SoundManager.GetInstance().PlaySound("assign", false, -1f);
            PreloaderService.instance.LoadScene("titles");
        }

        public void Wallpapers()
        {
            UIWallpapersWindow.instance.Show();
        }

        public void Exit()
        {
            SoundManager.GetInstance().PlaySound("assign", false, -1f);
            // The confirm callback quits the application and the cancel callback does nothing.
            UIPromptWindow.instance.ShowPrompt(
                TR._("ui.mainmenu.prompt.sureexit"),
                delegate ()
                {
                    Application.Quit();
                },
                delegate ()
                {

                }
            );
        }
    }
}
