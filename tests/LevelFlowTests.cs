/*
 * Follows a level from the map through the briefing, the start panel, the running clock and a win
 * or a loss. It reads back the panels that Look dumps and the stars that a win saves to the
 * current profile. Most tests start level 0 with Seen and measure time against the limits in the
 * class summary. That is why the medal checks fall at 58, 62 and 92 seconds and the loss check at
 * 121. The briefing test alone starts from the map, on level 1.
 */
using GartaLin.Classes;
using Xunit;

namespace Tests
{
    /// <summary>A level's flow (level 0: two minutes, gold under one, silver under a minute and a half; four food to win).</summary>
    public class LevelFlowTests
    {
        /// <summary>
        /// Passed to Session.Level by every level-0 test in this class.
        /// </summary>
        const string Seen = "comics1_open";

        [Fact]
        public void TheBriefingThenTheStartPanelBeginTheLevel()
        {
            var game = Session.Map(1);
            // The play button takes four seconds to bring up the briefing, which lists the level's
            // goal at zero progress.
            game.Run("press map/play", "wait 4");
            var briefing = game.Look("ui-briefing");
            Assert.Contains("Text \"The first day\"", briefing);
            Assert.Contains("Text \"Collect gold: 0/2\"", briefing);
            game.Run("press ui-briefing/close", "wait 3");
            Assert.Contains("Text \"Click to start\"", game.Look("ui-start-panel"));
            // Until the start click the clock bar has no fill, so the start panel does not use up
            // level time.
            Assert.DoesNotContain("time-fill fill", game.Look("level-time-panel"));
            var started = game.Run("click ui-start-panel", "wait 3");
            // The start click logs the level start to analytics, shows the arrow to the main
            // building and starts the clock.
            Assert.Contains("Analytics: LevelStarted level=1 gamemode=NONE", started);
            Assert.Contains("arrow-main-building", game.Look("Kernel/Originals"));
            Assert.Contains("time-fill fill 0.99", game.Look("level-time-panel"));
        }

        [Fact]
        public void TheMedalsGoAsTheClockRunsDown()
        {
            var game = Session.Level(0, Seen);
            // Just under one minute the gold medal still shows. At 62 seconds silver has replaced
            // it, and by 92 seconds, past a minute and a half, silver is gone too.
            game.Run("wait 58");
            Assert.Contains("medal [image ui/medal-gold]", game.Look("level-time-panel"));
            game.Run("wait 4");
            var panel = game.Look("level-time-panel");
            Assert.DoesNotContain("medal-gold", panel);
            Assert.Contains("medal [image ui/medal-silver]", panel);
            game.Run("wait 30");
            Assert.DoesNotContain("medal-silver", game.Look("level-time-panel"));
        }

        [Fact]
        public void TheGameModeSetsTheClock()
        {
            // Relax mode has no clock panel, and 125 seconds, past level 0's two minutes, bring no
            // loss.
            var relax = Session.Level(0, eGameMode.RELAX, Seen);
            Assert.Contains("no object", relax.Look("level-time-panel"));
            relax.Run("wait 125");
            Assert.Contains("no object", relax.Look("ui-lose-panel"));

            var challenge = Session.Level(0, eGameMode.CHALLENGE, Seen);
            // Challenge mode has a clock, but its limit lies between 125 and 140 seconds: no loss
            // at the first check, "Time is up" at the second.
            challenge.Run("wait 125");
            Assert.Contains("no object", challenge.Look("ui-lose-panel"));
            challenge.Run("wait 15");
            Assert.Contains("\"Time is up\"", challenge.Look("ui-lose-panel"));
        }

        [Fact]
        public void AGoalPointsAtItsTargetAndIsTickedWhenDone()
        {
            var game = Session.Level(2);
            Assert.Contains("attention [sprite ui/attention]", game.Look("Kernel/Originals"));
            // Hovering the goal for 1.5 seconds points an arrow at the hut. The goal ticks only
            // after the second hut order, and the win track plays at that point.
            game.Run("hover goals-panel/goal", "wait 1.5");
            Assert.Contains("arrow-hut", game.Look("Kernel/Originals"));
            game.Run("click hut", "wait 4");
            Assert.DoesNotContain("isComplete", game.Look("goals-panel"));
            game.Run("click hut", "wait 4");
            Assert.Contains("goal [anim isComplete]", game.Look("goals-panel"));
            Assert.Contains("[sound track_win]", game.Look("sound-manager"));
        }

        [Fact]
        public void AWinShowsItsStarsAndScoreAndOpensTheNextLevel()
        {
            var game = Session.Level(0, Seen);
            // The 62-second wait first gives up the gold medal. The two bush orders then end the
            // level with two stars and a time over one minute.
            game.Run("wait 62", "click bush", "wait 16", "click bush", "wait 15");
            var panel = game.Look("ui-win-panel");
            Assert.Contains("star2", panel);
            Assert.DoesNotContain("star3", panel);
            Assert.Contains("current-time \"Your time: 01:", panel);
            game.Run("wait 5");
            // The score is read five seconds after the win panel appears, and its quoted text is
            // then looked for on the map.
            var points = game.Look("ui-win-panel/all-points");
            game.Run("press ui-win-panel/map", "wait 4");
            // Two stars are saved for level 0 in the current profile, and level 1 appears as a
            // button on the map.
            Assert.Equal(2, UserProfileManager.GetInstance().GetCurrentProfile().GetStars(0));
            Assert.Contains("score \"Score: " + points.Split('"')[1] + "\"", game.Look("map/score"));
            Assert.Contains("level1 [button] [image]", game.Look("map/scroll"));
        }

        [Fact]
        public void AThreeStarWinUnlocksTheGoldenAchievement()
        {
            var game = Session.Level(0, Seen);
            // Without the long wait the win comes in under a minute, so it earns three stars. The
            // achievement window opens first, and the win panel stays absent until that window is
            // closed.
            game.Run("click bush", "wait 16", "click bush", "wait 15");
            Assert.Contains("title \"Golden level\"", game.Look("ui-achievements"));
            Assert.Contains("no object", game.Look("ui-win-panel"));
            game.Run("press ui-achievements/close", "wait 2");
            Assert.Contains("star3", game.Look("ui-win-panel"));
            game.Run("press ui-win-panel/map", "wait 4");
            Assert.Contains("achievement_level_gold [image map/achievement_level_gold]\n", game.Look("map/achievements"));
        }

        [Fact]
        public void TimeUpLosesTheLevelAndStopsIt()
        {
            var game = Session.Level(0, Seen);
            // At 121 seconds time is up. A later click sends no worker, and the worker stays at
            // home.
            game.Run("wait 121");
            Assert.Contains("\"Time is up\"", game.Look("ui-lose-panel"));
            game.Run("click bush", "wait 1");
            Assert.Contains("enabled [sprite ui/worker-home]", game.Look("main-building"));
            game.Run("press ui-lose-panel/map", "wait 4");
            Assert.Contains("[map_ce]", game.Look("map/score"));
        }

        [Fact]
        public void ThePauseMenuStopsTheGameAndRestartsAfterAsking()
        {
            var game = Session.Level(0, Seen);
            // Escape opens the pause panel. Five seconds later the clock still reads 0.99, and the
            // worker's animator speed is zero.
            game.Run("key Escape", "wait 5");
            Assert.Contains("continue [button] [image]\n    Text \"Continue\"", game.Look("ui-pause-panel"));
            Assert.Contains("time-fill fill 0.99", game.Look("level-time-panel"));
            Assert.Equal(0f, UnityEngine.Object.FindObjectOfType<WorkerEntity>().animator.speed);
            game.Run("press ui-pause-panel/continue", "wait 3");
            Assert.Contains("no object", game.Look("ui-pause-panel"));
            Assert.Equal(1f, UnityEngine.Object.FindObjectOfType<WorkerEntity>().animator.speed);
            // Three seconds after continuing, the worker animates again and the clock has moved on
            // to 0.97.
            Assert.Contains("time-fill fill 0.97", game.Look("level-time-panel"));
            game.Run("hover main-building");
            Assert.Contains("label \"Needs\"", game.Look("ui-hint/require"));
            // Restart asks first. After OK, the level-0 briefing shows again, and the whole run
            // must have logged no engine error.
            game.Run("press ui-menu-button", "press ui-pause-panel/restart");
            Assert.Contains("\"Start the level again?\"", game.Look("ui-prompt-window"));
            game.Run("press ui-prompt-window/window/ok", "wait 4");
            Assert.Contains("Text \"A new home\"", game.Look("ui-briefing"));
            Assert.Empty(UnityEngine.Engine.Errors);
        }
    }
}
