/*
 * Tests puzzle pieces: a piece hidden on level 9 is picked up and recorded in the profile, and
 * collected pieces are put together in the jigsaw scene reached from the map. Drag turns "piece x
 * y" moves into the player's click-hold, hover and release commands. Progress is checked through
 * the profile's IsPuzzleCollected, GetCounter and IsPuzzleCompleted.
 */
using System.Linq;
using GartaLin.Classes;
using Xunit;

namespace Tests
{
    /// <summary>Puzzle pieces hidden on the levels, and the jigsaw scene where the found pieces are put together.</summary>
    public class PuzzleTests
    {
        /// <summary>Drags each piece ("piece x y") with the button held to that point and lets it go.</summary>
        static string[] Drag(params string[] moves)
        {
            // For example, "0_1 2.2 6" becomes "click 0_1 hold", "hover 2.2 6" and "release".
            return moves.Select(m => m.Split(' ')).SelectMany(m => new[] { "click " + m[0] + " hold", "hover " + m[1] + " " + m[2], "release" }).ToArray();
        }

        [Fact]
        public void APieceFoundOnALevelIsKeptAndShownOnTheWinPanel()
        {
            var game = Session.Level(9);
            game.Run("click puzzle-part", "wait 1.2");
            // The piece fades out to alpha 0. The pattern also accepts -0.00.
            Assert.Matches(@"puzzle-part \[sprite map/puzzle-part alpha -?0\.00\]", game.Look("root"));
            var profile = UserProfileManager.GetInstance().GetCurrentProfile();
            // The piece found on level 9 is recorded as 0_9, and the found counter goes to 1.
            Assert.True(profile.IsPuzzleCollected("0_9"));
            Assert.Equal(1, profile.GetCounter("PUZZLE_FOUND"));
            game.Run("win", "wait 12", "press ui-achievements/close", "wait 0.5", "press ui-achievements/close", "wait 1");
            Assert.Contains("puzzle-piece [image ui/puzzle-piece]", game.Look("ui-win-panel"));
        }

        [Fact]
        public void FoundPiecesSnapTogetherIntoThePicture()
        {
            var game = new Session();
            game.Run("wait 3");
            var manager = UserProfileManager.GetInstance();
            manager.CreateProfile("Zed");
            manager.SelectProfile(manager.GetProfile("Zed"));
            var profile = manager.GetCurrentProfile();
            profile.storage["played"] = true;
            // Pieces 0_0 to 0_8 are collected, nine in all. 0_9 is missing and does not appear in
            // the scene.
            for (int j = 0; j < 9; j++) profile.SetPuzzleCollected("0_" + j);
            manager.Save();
            game.Run("press main-menu/play", "wait 3", "press map/scroll/puzzle_0", "press map/play", "wait 4");
            var scene = game.Look();
            Assert.Contains("header \"The old house\"", scene);
            Assert.Contains("picture [sprite puzzle/0 alpha 0.00]", scene);
            Assert.DoesNotContain("0_9", scene);

            // 0_1 dropped at (2.2, 6) stays where it was dropped.
            game.Run(Drag("0_0 4 6", "0_1 2.2 6"));
            Assert.Contains("0_1 [sprite puzzle/0_1] at (2.2, 6)", game.Look("pieces"));
            // Dropped at (6.3, 6.4), 0_1 snaps to (6, 6).
            game.Run(Drag("0_1 6.3 6.4"));
            Assert.Contains("0_1 [sprite puzzle/0_1] at (6, 6)", game.Look("pieces"));
            game.Run(Drag("0_2 8.5 6.5", "0_3 10 6", "0_4 12 6", "0_5 4 4", "0_6 6 4", "0_7 8 4", "0_8 10 4"));
            // All nine collected pieces are placed, but the puzzle is not complete without 0_9.
            Assert.False(profile.IsPuzzleCompleted(0));

            game.Run("press back", "wait 4");
            Assert.Contains("[map_ce]", game.Look());
            // The missing piece is added to the profile in memory. Reopening the scene keeps the
            // earlier placements, such as 0_8 at (10, 4).
            manager.GetCurrentProfile().SetPuzzleCollected("0_9");
            game.Run("press map/scroll/puzzle_0", "press map/play", "wait 4");
            Assert.Contains("0_8 [sprite puzzle/0_8] at (10, 4)", game.Look("pieces"));
            game.Run(Drag("0_9 12.3 4.2"));
            // After the last piece, 1.5 seconds later the picture shows in full, the pieces are
            // gone and the puzzle counts as completed.
            game.Run("wait 1.5");
            Assert.Contains("picture [sprite puzzle/0]\n", game.Look());
            Assert.DoesNotContain("pieces", game.Look());
            Assert.True(manager.GetCurrentProfile().IsPuzzleCompleted(0));
        }
    }
}
