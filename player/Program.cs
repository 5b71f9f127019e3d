using System;
using System.IO;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        /// <summary>
        /// Loads the scene named by the first argument that is not an option ("splash": the game as built,
        /// from its splash), or "init", then runs each typed command until the input ends or the game quits.
        /// </summary>
        public static int Main(string[] args)
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            if (Array.IndexOf(args, "--editor") >= 0) Editor();
            Scenes.Register();
            Engine.LoadSceneNow(Array.Find(args, a => !a.StartsWith("--")) ?? "init");
            var commands = new Commands(Console.Out);
            string line;
            while (!Application.quitRequested && (line = Console.ReadLine()) != null)
            {
                commands.Run(line);
            }
            return 0;
        }

        /// <summary>The editor's part: Application.isEditor, and the folders beside the game's folder where the debug records go.</summary>
        public static void Editor()
        {
            Application.isEditor = true;
            Directory.CreateDirectory(PathUtils.GetPath("../Rec"));
            Directory.CreateDirectory(PathUtils.GetPath("../Guides"));
        }
    }
}
