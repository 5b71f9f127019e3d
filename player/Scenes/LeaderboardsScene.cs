/*
 * Builds the leaderboards scene: a camera, a uFrame scene object, and a 1280 by 800 canvas that
 * holds the leaderboard window, a button that shows it and the map button.
 */
using GartaLin.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>"leaderboards": the table of the best results, shown by its button.</summary>
    public static class LeaderboardsScene
    {
        public static void Build()
        {
            Player.Build.Camera();
            Player.Build.Object<uFrame.Kernel.Scene>("leaderboards-scene");
            var canvas = Player.Build.Ui("leaderboards-ui", null, 1280, 800).transform;
            // The window is built before the button so that its Show method can be the button's
            // click listener.
            var window = LeaderboardWindow(canvas);
            Player.Build.Button(canvas, "show", "ui.leaderboard.show", window.Show);
            PlainScenes.MapButton(canvas);
        }

        /// <summary>The five-row table of names, times and scores.</summary>
        public static UISimpleLeaderboardWindow LeaderboardWindow(Transform canvas)
        {
            var window = Player.Build.Window<UISimpleLeaderboardWindow>("ui-leaderboard-window", canvas);
            window.profileColumn = new Text[5];
            window.timeColumn = new Text[5];
            window.scoreColumn = new Text[5];
            // Row i+1 fills index i of all three column arrays, so entry i of each column belongs
            // to the same row.
            for (int i = 0; i < 5; i++)
            {
                var row = Player.Build.Ui("row" + (i + 1), window.transform).transform;
                window.profileColumn[i] = Player.Build.Text(row, "profile");
                window.timeColumn[i] = Player.Build.Text(row, "time");
                window.scoreColumn[i] = Player.Build.Text(row, "score");
            }
            return window;
        }
    }
}
