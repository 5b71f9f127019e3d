using System;
using System.Collections;
using System.IO;
using GartaLin.Classes;
using Player;
using uFrame.Kernel;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A fresh start of the player, as the program makes it, with its saves in a new temporary folder:
    /// typed commands go through the player's own command runner, and the output is kept.
    /// </summary>
    public class Session
    {
        readonly StringWriter output = new StringWriter();
        readonly Commands commands;

        public Session(string saves = null)
        {
            // With no saves given, a new unique folder is made; passing an earlier session's Saves
            // makes a restart.
            Saves = saves ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Saves);
            // The game's saves go under XDG_DATA_HOME, so they land in this folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Saves);
            // Reset every time, so relative paths resolve from the test's output folder.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Console.SetOut(output);
            // Engine, kernel and manager state is process-wide and is reset here so nothing
            // carries over between sessions; tests run one at a time for the same reason.
            Engine.Reset();
            uFrameKernel.DestroyKernel();
            UserProfileManager.instance = null;
            UserProfileManager.storage = new Hashtable();
            OptionsManager.isLoaded = false;
            Scenes.Register();
            Engine.LoadSceneNow("init");
            commands = new Commands(output);
        }

        /// <summary>The folder of the saves: a later session given it starts as the program restarted.</summary>
        public string Saves { get; }

        public string Output { get { return output.ToString(); } }

        /// <summary>Runs the command lines and returns what they printed.</summary>
        public string Run(params string[] lines)
        {
            // Only this call's output is returned, counted from the length before it.
            int start = output.GetStringBuilder().Length;
            foreach (var line in lines) commands.Run(line);
            return output.ToString().Substring(start);
        }

        /// <summary>
        /// A session in a level: a profile that has the level open, chosen on the map and played from
        /// the main menu; the briefing is closed and the level started. Flags are set in the profile first.
        /// </summary>
        public static Session Level(int level, params string[] flags)
        {
            return Level(level, eGameMode.NONE, flags);
        }

        /// <summary>A session in a level, played in the game mode.</summary>
        public static Session Level(int level, eGameMode mode, params string[] flags)
        {
            var game = Map(level, mode, flags);
            // Closes the briefing and the start panel, so the level is running on return.
            game.Run("press map/play", "wait 4", "press ui-briefing/close", "wait 1", "click ui-start-panel", "wait 1");
            return game;
        }

        /// <summary>A session on the map with the level chosen: a profile in the game mode that has the level open.</summary>
        public static Session Map(int level, eGameMode mode = eGameMode.NONE, params string[] flags)
        {
            var game = new Session();
            game.Run("wait 3");
            var manager = UserProfileManager.GetInstance();
            manager.CreateProfile("Zed");
            var profile = manager.GetProfile("Zed");
            manager.SelectProfile(profile);
            profile.SetGameMode(mode);
            profile.storage["played"] = true;
            foreach (var flag in flags) profile.storage[flag] = true;
            // The level is opened under the mode prefix of the chosen game mode.
            profile.storage[profile.MODE_PREFIX(Assets.Game.Components.UILevelMapAdvancedButton.GetLevelKey(level))] = true;
            manager.Save();
            game.Run("press main-menu/play", "wait 3", "press map/scroll/level" + level);
            return game;
        }

        /// <summary>The count that the resources panel shows for a resource.</summary>
        public string Count(string resource)
        {
            var shown = Look("Kernel/UICanvas/resource-manager/" + resource + "/Text");
            // The text between the first two quotes of the printed Text line.
            return shown.Substring(shown.IndexOf('"') + 1).Split('"')[0];
        }

        /// <summary>What `look` prints of the named object (or the whole screen).</summary>
        public string Look(string name = null)
        {
            return Run(name == null ? "look" : "look " + name);
        }
    }
}
