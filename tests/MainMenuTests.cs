/*
 * Tests the main menu scene: creating and selecting profiles, the game mode, options, exit, scene
 * loading and wallpapers. Each session runs on a set of saves. Passing an earlier session's Saves
 * to MainMenu starts the program again on those saves, which is how the tests check that a name, a
 * mode or an option was stored and read back. Without a profile the create window is open, so
 * tests that need the menu first create a profile or press cancel.
 */
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MainMenuTests
    {
        static Session MainMenu(string saves = null)
        {
            // The three-second wait lets the menu come up before the first press.
            var game = new Session(saves);
            game.Run("wait 3");
            return game;
        }

        static void CreateProfile(Session game, string name)
        {
            // Types the name, presses create and waits one second for the window that follows.
            game.Run("type ui-profile-create-window/name-input " + name, "press ui-profile-create-window/create", "wait 1");
        }

        [Fact]
        public void ACreatedProfileIsKeptAndAnEmptyNameIsRefused()
        {
            var game = MainMenu();
            // Typing "Al ice!?" leaves "Alice" in the field, so the space and the punctuation are
            // not kept.
            game.Run("type ui-profile-create-window/name-input Al ice!?");
            Assert.Contains("[input \"Alice\"]", game.Look("ui-profile-create-window"));
            // An empty name is refused with a message window, and no profile is created.
            game.Run("type ui-profile-create-window/name-input ", "press ui-profile-create-window/create");
            Assert.Contains("\"Please enter a name.\"", game.Look("ui-message-window"));
            game.Run("press ui-message-window/ok");
            CreateProfile(game, "Alice");
            // After a profile is created, the mode select window opens.
            Assert.Contains("ui-mode-select-window", game.Look());

            var restarted = MainMenu(game.Saves);
            Assert.Contains("\"Welcome, Alice!\"", restarted.Look("profile-display"));
            Assert.DoesNotContain("ui-profile-create-window", restarted.Look());
            // The output of both runs is searched, so an exception logged in either one fails the
            // test.
            Assert.DoesNotContain("Exception", game.Output + restarted.Output);
        }

        [Fact]
        public void TheChosenGameModeIsSavedAndShownAgain()
        {
            var game = MainMenu();
            CreateProfile(game, "Bob");
            // The challenge choice is stored with the profile. After a restart the window shows it
            // as current, and the profile returns CHALLENGE.
            game.Run("press ui-mode-select-window/challenge", "wait 1");
            var restarted = MainMenu(game.Saves);
            restarted.Run("press main-menu/mode", "wait 1");
            Assert.Contains("current \"Now: Challenge\"", restarted.Look("ui-mode-select-window"));
            Assert.Equal(eGameMode.CHALLENGE, UserProfileManager.GetInstance().GetCurrentProfile().GetGameMode());
        }

        [Fact]
        public void ProfilesAreSelectedAndRemovedAfterAConfirmation()
        {
            var game = MainMenu();
            CreateProfile(game, "Ann");
            // Each new profile passes through the mode window before the profile display can be
            // pressed again. The newest profile, Ben, becomes current.
            game.Run("press ui-mode-select-window/relax", "press profile-display/change", "press ui-profile-select-window/create", "wait 1");
            CreateProfile(game, "Ben");
            game.Run("press ui-mode-select-window/relax", "press profile-display/change", "wait 1");
            Assert.Contains("\"Welcome, Ben!\"", game.Look("profile-display"));

            // In this list slot0 holds Ann and slot1 holds Ben, as the welcome texts after
            // selecting show.
            game.Run("click ui-profile-select-window/list/slot0", "press ui-profile-select-window/select", "wait 1");
            Assert.Contains("\"Welcome, Ann!\"", game.Look("profile-display"));

            game.Run("press profile-display/change", "click ui-profile-select-window/list/slot1", "press ui-profile-select-window/remove");
            Assert.Contains("\"Remove this profile?\"", game.Look("ui-prompt-window"));
            game.Run("press ui-prompt-window/window/ok", "wait 1");
            var list = game.Look("ui-profile-select-window/list");
            Assert.Contains("\"Ann\"", list);
            Assert.DoesNotContain("\"Ben\"", list);
            // After the removal the manager holds a single profile, and selecting again keeps Ann
            // current.
            Assert.Single(UserProfileManager.GetInstance().profiles);
            game.Run("press ui-profile-select-window/select", "wait 1");
            Assert.Contains("\"Welcome, Ann!\"", game.Look("profile-display"));
            Assert.DoesNotContain("Exception", game.Output);
        }

        [Fact]
        public void AnOptionChangeIsAppliedAndSaved()
        {
            var game = MainMenu();
            // Music volume goes down one step and fullscreen is switched off, then both are
            // applied. The mixer value must equal PreprocessVolume of 0.7, matching the value 7
            // the list shows after a restart.
            game.Run("press ui-profile-create-window/cancel", "press main-menu/options", "wait 1",
                "press ui-options-window/list/_MUSIC_VOLUME/prev", "press ui-options-window/list/_OPTION_FULLSCREEN/next",
                "press ui-options-window/apply", "press ui-options-window/close");
            Assert.Equal(OptionsManager.PreprocessVolume(0.7f), SoundManager.GetInstance().musicMixer.audioMixer.values["MusicVolume"]);
            Assert.False(Screen.fullScreen);
            // A resolution step down is applied and then undone, leaving a width of 1920. Turning
            // sound off sets the music mixer to -80, and turning it back on restores the chosen
            // volume.
            game.Run("press main-menu/options", "wait 1", "press ui-options-window/list/_OPTION_RESOLUTION/prev", "press ui-options-window/apply",
                "press ui-options-window/list/_OPTION_RESOLUTION/next", "press ui-options-window/list/_SOUND_ENABLED/next", "press ui-options-window/apply");
            Assert.Equal(1920, Screen.width);
            Assert.Equal(-80f, SoundManager.GetInstance().musicMixer.audioMixer.values["MusicVolume"]);
            game.Run("press ui-options-window/list/_SOUND_ENABLED/prev", "press ui-options-window/apply", "press ui-options-window/close");
            Assert.Equal(OptionsManager.PreprocessVolume(0.7f), SoundManager.GetInstance().musicMixer.audioMixer.values["MusicVolume"]);

            var restarted = MainMenu(game.Saves);
            // After a restart, the list shows the stored volume and fullscreen values.
            restarted.Run("press ui-profile-create-window/cancel", "press main-menu/options", "wait 1");
            Assert.Contains("value \"7\"", restarted.Look("ui-options-window/list/_MUSIC_VOLUME"));
            Assert.Contains("value \"Off\"", restarted.Look("ui-options-window/list/_OPTION_FULLSCREEN"));
        }

        [Fact]
        public void ExitAsksFirstAndQuitsOnYes()
        {
            var game = MainMenu();
            game.Run("press ui-profile-create-window/cancel", "press main-menu/exit");
            Assert.Contains("\"Do you really want to quit?\"", game.Look("ui-prompt-window"));
            game.Run("press ui-prompt-window/window/cancel");
            // Cancel leaves quitRequested false. Only OK on the prompt sets it.
            Assert.False(Application.quitRequested);
            game.Run("press main-menu/exit", "press ui-prompt-window/window/ok");
            Assert.True(Application.quitRequested);
        }

        [Fact]
        public void CreditsAndPlayLoadTheirScenes()
        {
            var game = MainMenu();
            CreateProfile(game, "Cid");
            game.Run("press ui-mode-select-window/relax", "press main-menu/credits", "wait 2");
            // Credits load the titles scene, whose name the root dump shows in brackets.
            Assert.Contains("[titles]", game.Look());

            var first = MainMenu(game.Saves);
            // The first play on these saves opens the comic scene. A later start on the same saves
            // opens the map, so the comic's visit is stored between runs.
            first.Run("press main-menu/play", "wait 3");
            Assert.Contains("[comics1]", first.Look());
            var second = MainMenu(game.Saves);
            second.Run("press main-menu/play", "wait 3");
            Assert.Contains("[map_ce]", second.Look());
        }

        [Fact]
        public void AWallpaperIsSetAfterAConfirmation()
        {
            var game = MainMenu();
            game.Run("press ui-profile-create-window/cancel", "press main-menu/wallpapers", "press ui-wallpapers-window/wallpaper2");
            Assert.Contains("\"Set this picture as your desktop wallpaper?\"", game.Look("ui-prompt-window"));
            // The output of the OK press is expected to name WallpapersWin32.Set in a stack line,
            // which shows that the press reached that call.
            var output = game.Run("press ui-prompt-window/window/ok");
            Assert.Contains("at GartaLin.Classes.WallpapersWin32.Set", output);
        }
    }
}
