/*
 * Tests drive level 12 by sending script commands to a Session with Run and checking the scene
 * text that Look returns, covering spell tutorials and casting, spell points from a repaired
 * spring, collectable bonus stars, and the equipment picker. Points turns the spell bar's fill
 * fraction into points by scaling it by SpellService.pointsMax, and Stars counts star lines in the
 * Originals listing. Every test builds its own Session, and the last one also starts a second
 * Session from the first one's saves.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using GartaLin.Services;
using Xunit;

namespace Tests
{
    /// <summary>Level 12: spells, spell points from the map, bonus stars, and the equipment picker.</summary>
    public class SpellTests
    {
        /// <summary>The level's spells, already explained to the profile (no tutorial windows).</summary>
        static readonly string[] Seen = { "INSTANT_RESTORE", "BONUS_WORKER", "FREEZE_TIME" };

        /// <summary>The spell points that the bar shows (full bar = 150).</summary>
        static float Points(Session game)
        {
            // Captures the decimal after "fill " up to the closing bracket.
            var fill = Regex.Match(game.Look("ui-spell-panel/spell-bar"), @"fill ([\d.]+)\]");
            // Invariant culture keeps "0.5" parsing the same under any locale; a fill of 0.5 gives
            // half of pointsMax, and a bar with no fill value counts as full.
            return fill.Success ? float.Parse(fill.Groups[1].Value, CultureInfo.InvariantCulture) * SpellService.pointsMax : SpellService.pointsMax;
        }

        static int Stars(Session game)
        {
            // Each star sprite shows as one line, so the line count is the star count.
            return game.Look("Kernel/Originals").Split('\n').Count(l => l.Contains("star [sprite star/spell]"));
        }

        [Fact]
        public void SpellsAreExplainedFillUpAndAreCastWhenReady()
        {
            // No seen spells are passed here, so the profile still shows the tutorial windows.
            var game = Session.Level(12);
            var tutorial = game.Look("ui-spell-tutorial");
            Assert.Contains("header \"A new spell\"", tutorial);
            Assert.Contains("\"Every bush and tree grows back at once.\"", tutorial);
            // One close press per spell window, then the start panel begins the level.
            game.Run("press ui-spell-tutorial/close", "wait 0.5", "press ui-spell-tutorial/close", "wait 0.5",
                "press ui-spell-tutorial/close", "wait 0.5", "click ui-start-panel", "wait 1");

            // Both casts leave their slot fills at 0.00, and the time bar staying at 0.99 shows
            // the freeze is running.
            game.Run("key Alpha3", "press slots/slot0", "wait 0.5");
            Assert.Contains("active [image freeze_time_on fill 0.00]", game.Look("slots/slot2"));
            Assert.Contains("active [image instant_restore_on fill 0.00]", game.Look("slots/slot0"));
            Assert.Contains("fill [image ui/time-fill fill 0.99]", game.Look("level-time-panel"));

            // The bush is gone after the wait; casting instant restore brings it back and empties
            // the bar to under 2 points.
            game.Run("click bush", "wait 9");
            Assert.Contains("active [image instant_restore_on]", game.Look("slots/slot0"));
            Assert.DoesNotContain("bush [sprite map/bush]", game.Look("bush"));
            game.Run("press slots/slot0", "wait 0.2");
            Assert.Contains("bush [sprite map/bush]", game.Look("bush"));
            Assert.Matches(@"instant_restore_on fill 0\.[1-9]", game.Look("slots/slot0"));
            Assert.True(Points(game) < 2f);

            // The assertion relies on the time bar dropping only to 0.96 over five seconds after a
            // second freeze cast.
            game.Run("ss.full", "wait 0.1", "key Alpha3", "wait 5");
            Assert.Contains("fill [image ui/time-fill fill 0.96]", game.Look("level-time-panel"));
        }

        [Fact]
        public void ARepairedSpringSendsSpellPointsToTheBar()
        {
            // Passing Seen skips the tutorial windows.
            var game = Session.Level(12, Seen);
            game.Run("click spell-spring", "wait 6");
            Assert.Contains("spring [sprite map/spring]", game.Look("spell-spring"));
            Assert.True(Points(game) >= 50f);
        }

        [Fact]
        public void AFinishedTaskThrowsStarsThatAHoverCollects()
        {
            var game = Session.Level(12, Seen);
            // The cursor is moved off the stars so none are collected while they appear.
            game.Run("click stones", "hover -5 5", "wait 7");
            Assert.Equal(3, Stars(game));
            var before = Points(game);
            // Hovering one star removes it and adds at least 9 points; the rest vanish on their
            // own within ten seconds.
            game.Run("hover Originals/star", "wait 2");
            Assert.Equal(2, Stars(game));
            Assert.True(Points(game) >= before + 9f);
            game.Run("wait 10");
            Assert.Equal(0, Stars(game));
        }

        [Fact]
        public void OnlyAnUnlockedItemIsEquippedAndTheChoiceLasts()
        {
            var game = Session.Level(12, Seen.Concat(new[] { "clock_unlocked", "any_unlocked" }).ToArray());
            Assert.Contains("icon [image equipment/speed_up]", game.Look("ui-equipment"));
            game.Run("hover ui-equipment", "wait 2");
            Assert.Contains("Text \"The hero runs a little faster.\"", game.Look("ui-equipment"));
            // Pressing the locked item shows its locked text and leaves speed_up selected.
            game.Run("press ui-equipment-button", "wait 0.5", "press ui-equipment-selection/secret_1");
            var picker = game.Look("ui-equipment-selection");
            Assert.Contains("description \"Locked: not found yet\"", picker);
            Assert.Contains("selected", game.Look("ui-equipment-selection/speed_up"));
            game.Run("press ui-equipment-selection/clock/equip", "press ui-equipment-selection/close", "wait 0.5");
            Assert.Contains("icon [image equipment/clock]", game.Look("ui-equipment"));

            game.Run("ss.full", "wait 0.1", "key Alpha1", "wait 3");
            Assert.Matches(@"instant_restore_on fill 0\.[1-9]", game.Look("slots/slot0"));

            // A new Session built on the same saves must navigate the menus back to level 12 and
            // still show the clock equipped.
            var restarted = new Session(game.Saves);
            restarted.Run("wait 3", "press main-menu/play", "wait 3", "press map/scroll/level12", "press map/play", "wait 4");
            Assert.Contains("icon [image equipment/clock]", restarted.Look("ui-equipment"));
        }
    }
}
