/*
 * Drives a running level through the same command strings a player types into the debug console,
 * and checks three things: the console's error answers, the bot being switched on and off, and
 * what editor mode writes to disk. EditorLevel opens a level, switches the editor setting on, then
 * restarts the level through the pause menu and its prompt, so the level under test is loaded with
 * the setting on. xUnit makes a new instance for each test and calls Dispose after it, which puts
 * back the static state a test leaves behind.
 */
using System;
using System.IO;
using System.Linq;
using GartaLin.Services;
using GartaLin.Utils;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The debug console's commands typed in a level, the bot that plays by itself, and the editor's debug records.</summary>
    public class ConsoleTests : IDisposable
    {
        /// <summary>Level n started again with the editor's setting on, as the program's --editor sets it.</summary>
        static Session EditorLevel(int level)
        {
            var game = Session.Level(level);
            // The level is restarted after the switch. Without the restart, the level loaded
            // before the setting was on would be the one under test. The waits between presses
            // give the briefing and the start panel time to appear.
            Program.Editor();
            game.Run("press ui-menu-button", "press ui-pause-panel/restart", "press ui-prompt-window/window/ok", "wait 4",
                "press ui-briefing/close", "wait 1", "click ui-start-panel", "wait 1");
            return game;
        }

        /// <summary>The cheat's flag is static (it outlives the level); the records' folders beside the test binaries go.</summary>
        public void Dispose()
        {
            DebugService.ignorepath = false;
            foreach (var folder in new[] { PathUtils.GetPath("../Rec"), PathUtils.GetPath("../Guides") })
            {
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TypedCommandsRunInALevelAndWrongOnesAreAnswered()
        {
            var game = Session.Level(1);
            // Each Run returns the console's output, so the answers to a wrong command name, an
            // unparsable argument and a wrong member call are checked as text.
            Assert.Contains("[console] error: Unknown command: fly", game.Run("fly"));
            Assert.Contains("[console] error: Error to parse [multiplier]: fast", game.Run("setspeed fast"));
            Assert.Contains("[console] error: Invalid cast from 'System.String' to 'System.Action'", game.Run("ss.ShowTutorial now"));
            // Turning the bot on for a second and off again must leave the worker at home, as the
            // next assertion checks.
            game.Run("ai true", "wait 1", "ai false");
            Assert.Contains("enabled [sprite ui/worker-home]", game.Look("main-building"));
            // After the cheat, the gold can be ordered although level 1 has no road to it yet. No
            // "no way" hint appears, and the worker leaves home within half a second.
            game.Run("cheat", "click gold", "wait 0.5");
            Assert.Equal("4", game.Count("gold"));
            Assert.DoesNotContain("There is no way there", game.Look("ui-hint"));
            Assert.Contains("disabled [sprite ui/worker-away]", game.Look("main-building"));
        }

        [Fact]
        public void TheBotPlaysTheLevelInTheEditor()
        {
            var game = EditorLevel(1);
            game.Run("ai true", "wait 0.2");
            Assert.Contains("disabled [sprite ui/worker-away]", game.Look("main-building"));
            // Twelve seconds of bot play are expected to complete the gold goal of level 1 on
            // their own.
            game.Run("wait 12");
            Assert.Contains("\"Collect gold: 2/2\"", game.Look("goals-panel"));
            game.Run("press ui-achievements/close", "wait 1");
            // The achievements window is closed first, so the check sees the game clock back at
            // normal speed.
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void AThreeStarWinSavesTheClicksAndTheGuideWizardShowsThem()
        {
            var game = EditorLevel(1);
            // A three-star win in editor mode writes the clicks to the Rec folder. Exactly one
            // recorded position, at (6, -1.5), is expected in the file.
            game.Run("click stones", "click bush", "rclick bush", "win", "wait 7", "press ui-achievements/close", "wait 1");
            Assert.Contains("header \"Level complete!\"", game.Look("ui-win-panel"));
            var clicks = (Vector3Serializable[])BinarySerializer.Deserialize(PathUtils.GetPath("../Rec/1.txt"));
            Assert.Equal(new Vector2(6, -1.5f), (Vector2)clicks.Single().ToVector3());

            game.Run("press ui-win-panel/restart", "wait 4", "press ui-briefing/close", "wait 1", "click ui-start-panel", "wait 1");
            // The guide wizard is opened and stepped with the arrow key. While it runs, the goals
            // panel is absent from the canvas.
            game.Run("guide", "key RightArrow");
            Assert.Contains("task-marker [sprite ui/task-marker]", game.Look("Kernel/Originals"));
            Assert.DoesNotContain("goals-panel", game.Look("Kernel/UICanvas"));
            // A drag from the bush to (5, 1) draws a guide rectangle. The next Return saves it as
            // an image under Guides.
            game.Run("key Return", "click bush hold", "hover 5 1", "release");
            Assert.Contains("guide-rect(Clone) [image ui/guide-rect]", game.Look("guide-editor"));
            game.Run("key Return", "wait 0.1");
            Assert.True(File.Exists(PathUtils.GetPath("../Guides/1_0.png")));
            Assert.DoesNotContain("stones", game.Look("root"));
        }
    }
}
