/*
 * Tests the level map reached from the main menu. Each test builds a session through WithProfile,
 * drives it with typed commands and checks what look prints. Stars, Points and Opened build the
 * key/value pairs that WithProfile writes into the current profile. Some checks read the same
 * profile or call static helpers such as UIGlobalMapWindow.GetNextSceneAfterLevel directly. Two
 * tests open the save folder in a new Session to see what is still there after a restart.
 */
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Services;
using Xunit;

namespace Tests
{
    public class MapTests
    {
        /// <summary>The main menu with a profile that has played before, its storage seeded by the test.</summary>
        static Session WithProfile(params (string key, object value)[] storage)
        {
            var game = new Session();
            // The session starts at "init", and 3 seconds of game time bring it to the main menu
            // before the profile is made.
            game.Run("wait 3");
            var manager = UserProfileManager.GetInstance();
            // The profile is created and selected before its storage is written, so MODE_PREFIX
            // and later GetCurrentProfile calls refer to this profile.
            manager.CreateProfile("Zed");
            var profile = manager.GetProfile("Zed");
            manager.SelectProfile(profile);
            // With "played" set, the menu's play button goes to the map. This key is written
            // without MODE_PREFIX.
            profile.storage["played"] = true;
            // Every seeded key goes through MODE_PREFIX, so the values are stored under the
            // profile's current game mode.
            foreach (var (key, value) in storage) profile.storage[profile.MODE_PREFIX(key)] = value;
            // Saved after all writes, so a later Session opened on the same folder starts with
            // this state.
            manager.Save();
            return game;
        }

        /// <summary>
        /// The level's best-stars record key paired with a star count; WithProfile adds the mode
        /// prefix.
        /// </summary>
        static (string, object) Stars(int level, int stars) { return (ScoreService.GetKeyBestStarsRecord(level), stars); }

        static (string, object) Points(int level, int points) { return (ScoreService.GetKeyBestPointsRecord(level), points); }

        /// <summary>
        /// The map button's key for the level set to true, which makes that level open on the map.
        /// </summary>
        static (string, object) Opened(int level) { return (Assets.Game.Components.UILevelMapAdvancedButton.GetLevelKey(level), true); }

        [Fact]
        public void OpenedLevelsArePlayedAndLockedOnesCannotBeChosen()
        {
            // Level 0 has 120 best points and level 1 is opened. Level 2 has neither, so its
            // button is disabled.
            var game = WithProfile(Points(0, 120), Opened(1));
            game.Run("press main-menu/play", "wait 3");
            var map = game.Look("map");
            Assert.Contains("score \"Score: 120\"", map);
            Assert.Contains("level1 [button] [image]", map);
            Assert.Contains("level2 [button, disabled] [image]", map);

            // Pressing the disabled level2 does not move the selection, which stays on level0.
            game.Run("press map/scroll/level2");
            Assert.Contains("level0 [button] [image]\n      selected", game.Look("map"));
            // Choosing the open level1 and pressing play loads the level1 scene.
            game.Run("press map/scroll/level1", "press map/play", "wait 3");
            Assert.Contains("[level1]", game.Look());
        }

        [Fact]
        public void TheRollButtonsScrollAndMainMenuGoesBack()
        {
            var game = WithProfile();
            // One press of roll-right moves the map's scroll to 0.67.
            game.Run("press main-menu/play", "wait 3", "press map/roll-right");
            Assert.Contains("scroll [scroll 0.67]", game.Look("map/scroll"));
            game.Run("press map/mainmenu", "wait 3");
            Assert.Contains("[mainmenu]", game.Look());
        }

        [Fact]
        public void AfterALevelTheMapMovesOnAndComicsComeOnce()
        {
            // Level 0 is stored as the latest map button. Together with SetMoveMapForward below,
            // the map selects the next open level, level1, instead of level 0.
            var game = WithProfile(Points(0, 50), Opened(1), ("latest_map_button", 0));
            var profile = UserProfileManager.GetInstance().GetCurrentProfile();
            profile.SetMoveMapForward(true);
            // An unlocked achievement is drawn in full on the map, and a locked one at alpha 0.50.
            profile.UnlockAchievement("achievement_puzzle");
            game.Run("press main-menu/play", "wait 3");
            var map = game.Look("map");
            Assert.Contains("level1 [button] [image]\n      selected", map);
            Assert.Contains("achievement_puzzle [image map/achievement_puzzle]", map);
            Assert.Contains("achievement_spell_0 [image map/achievement_spell_0 alpha 0.50]", map);

            // After level 9 the next scene is comics2 until "comics2_open" is stored. From then on
            // it is map_ce, as it is after level 10.
            Assert.Equal("comics2", UIGlobalMapWindow.GetNextSceneAfterLevel(9));
            // Written directly into storage, without MODE_PREFIX.
            profile.storage["comics2_open"] = true;
            Assert.Equal("map_ce", UIGlobalMapWindow.GetNextSceneAfterLevel(9));
            Assert.Equal("map_ce", UIGlobalMapWindow.GetNextSceneAfterLevel(10));
        }

        [Fact]
        public void AComicGoesOnToTheMapAndIsNotShownAgain()
        {
            var game = WithProfile();
            // A new profile that plays level0 sees comics1 first; its next button goes on to
            // map_ce.
            game.Run("press main-menu/play", "wait 3", "press map/scroll/level0", "press map/play", "wait 3");
            Assert.Contains("[comics1]", game.Look());
            game.Run("press comics1/next", "wait 3");
            Assert.Contains("[map_ce]", game.Look());

            // A new Session on the same saves folder acts as a restart. The comic counts as seen,
            // so level0 now loads directly.
            var restarted = new Session(game.Saves);
            restarted.Run("wait 3", "press main-menu/play", "wait 3", "press map/scroll/level0", "press map/play", "wait 3");
            Assert.Contains("[level0]", restarted.Look());
        }

        [Fact]
        public void CastlePartsAreBoughtWithStarsAndStayBuilt()
        {
            // The profile has 3 + 3 + 1 = 7 stars. The shop lets the Gate be bought but not the
            // Wall.
            var game = WithProfile(Stars(0, 3), Stars(1, 3), Stars(2, 1));
            game.Run("press main-menu/play", "wait 3", "press map/castle", "wait 3");
            var shop = game.Look("castle-ui");
            Assert.Contains("Gate\n    buy [button]", shop);
            Assert.Contains("Wall\n    buy [button, disabled]", shop);

            // Buying opens a prompt window with the part's text, and ok confirms the purchase.
            game.Run("press castle-ui/Tower/buy");
            Assert.Contains("Text \"The tower\"", game.Look("ui-prompt-window"));
            game.Run("press ui-prompt-window/window/ok", "wait 2");
            // The bought part leaves the shop list. The stars spent leave too few for the Gate,
            // whose button is now disabled.
            Assert.DoesNotContain("Tower", game.Look("castle-ui"));
            Assert.Contains("Gate\n    buy [button, disabled]", game.Look("castle-ui"));
            Assert.Contains("part-Tower [sprite castle/tower]", game.Look("castle"));

            var restarted = new Session(game.Saves);
            restarted.Run("wait 3", "press main-menu/play", "wait 3", "press map/castle", "wait 3");
            Assert.Contains("part-Tower [sprite castle/tower]", restarted.Look("castle"));
            // After the restart the Tower is still built. The Gate exists in the castle but at
            // alpha 0.00, which means it is not built.
            Assert.Contains("part-Gate [sprite castle/gate alpha 0.00]", restarted.Look("castle"));
        }

        [Fact]
        public void TheLeaderboardListsTheSavedResults()
        {
            // This profile has 300 points and 95 seconds on level 0, which shows as 01:35.
            var game = WithProfile(Points(0, 300), (ScoreService.GetKeyBestTimeRecord(0), 95));
            var manager = UserProfileManager.GetInstance();
            manager.CreateProfile("Amy");
            var amy = manager.GetProfile("Amy");
            // The second profile is written through its own MODE_PREFIX without being selected.
            // Its 80 seconds shows as 01:20.
            amy.storage[amy.MODE_PREFIX(ScoreService.GetKeyBestPointsRecord(0))] = 410;
            amy.storage[amy.MODE_PREFIX(ScoreService.GetKeyBestTimeRecord(0))] = 80;
            manager.Save();
            game.Run("press main-menu/play", "wait 3", "press map/leaderboard", "wait 3", "press leaderboards-ui/show");
            var board = game.Look("ui-leaderboard-window");
            Assert.Contains("row1\n    profile \"Amy\"\n    time \"01:20\"\n    score \"410\"", board);
            Assert.Contains("row2\n    profile \"Zed\"\n    time \"01:35\"\n    score \"300\"", board);
            // A row with no result shows "-" as its profile.
            Assert.Contains("row3\n    profile \"-\"", board);
        }
    }
}
