/*
 * Builds the world-map scene from code: a camera, a 1280 x 800 canvas holding UIGlobalMapWindow,
 * and a scroll area whose content gets one button per level followed by one per puzzle. The
 * window's fields are filled with the score text, arrows and roll buttons as they are made. Then
 * the castle button with its hint, the achievement icons, the hint panel and the logo are added.
 */
using Assets.Game.Components;
using GartaLin.Components;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>"map_ce": the world map with a button for each level, the score, the scroll and roll buttons.</summary>
    public static class MapScene
    {
        /// <summary>
        /// Number of level buttons; the puzzle buttons start after this many slots, so changing it
        /// moves them too.
        /// </summary>
        public const int Levels = 55;

        public static void Build()
        {
            Player.Build.Camera();
            var map = Player.Build.Ui("map", null, 1280, 800).AddComponent<UIGlobalMapWindow>();
            var t = map.transform;
            map.scrollRect = Player.Build.Ui("scroll", t).AddComponent<ScrollRect>();
            map.scrollRect.gameObject.AddComponent<UIScrollRectCenter>();
            var content = map.scrollRect.transform;
            for (int i = 0; i < Levels; i++)
            {
                var button = Player.Build.Button<UILevelMapAdvancedButton>(content, "level" + i, null, null);
                // Buttons sit 60 units apart along x in the order they are made: level 0 at 0,
                // level 54 at 3240.
                button.transform.localPosition = new Vector3(i * 60, 0, 0);
                button.isBonus = UIGlobalMapWindow.IsBonusLevel(i);
                // The child must be named "selected", because UILevelMapAdvancedButton.Selected
                // finds it by that name and toggles it; it starts hidden.
                Player.Build.Image(button.transform, "selected", "map/selected").gameObject.SetActive(false);
            }
            for (int i = 0; i < PuzzleScene.Count; i++)
            {
                // Named through PuzzleScene.Name, for example "puzzle_2".
                var button = Player.Build.Button<UILevelMapAdvancedButton>(content, PuzzleScene.Name(i), null, null);
                // Puzzle buttons carry on the row after the levels: puzzle 0 at (55 + 0) * 60 =
                // 3300, puzzle 4 at 3540.
                button.transform.localPosition = new Vector3((Levels + i) * 60, 0, 0);
                button.isPuzzle = true;
                Player.Build.Image(button.transform, "selected", "map/selected").gameObject.SetActive(false);
            }
            map.scoreText = Player.Build.Text(t, "score");
            map.arrowLeft = Player.Build.Image(t, "arrow-left", "map/arrow-left");
            map.arrowRight = Player.Build.Image(t, "arrow-right", "map/arrow-right");
            map.rollLeftButton = Player.Build.Button<UIRollButton>(t, "roll-left", null, null);
            map.rollRightButton = Player.Build.Button<UIRollButton>(t, "roll-right", null, null);
            Player.Build.Button(t, "play", "ui.map.play", map.Play);
            Player.Build.Button(t, "mainmenu", "ui.map.mainmenu", map.MainMenu);
            // The castle button gets a UIHintable whose hint group and text are built under it;
            // its text field holds a localization key.
            var castle = Player.Build.Button(t, "castle", "ui.map.castle", map.Castle).gameObject.AddComponent<UIHintable>();
            castle.hintGroup = Player.Build.Ui("hint", castle.transform).AddComponent<CanvasGroup>();
            castle.hintText = Player.Build.Text(castle.hintGroup.transform, "Text");
            castle.text = "ui.map.castle.hint";
            Player.Build.Button(t, "leaderboard", "ui.map.leaderboard", map.Leaderboard);
            var achievements = Player.Build.Ui("achievements", t).transform;
            // Each id names the image object, its sprite "map/<id>" and the achievement the
            // UIGlobalMapAchievement watches.
            foreach (var id in Achievements)
            {
                Player.Build.Image(achievements, id, "map/" + id).gameObject.AddComponent<UIGlobalMapAchievement>().achievementId = id;
            }
            MapHint(t);
            Presentation.Map(t);
        }

        /// <summary>
        /// As a static readonly field it is set before Build first reads it, even though it is
        /// declared after Build.
        /// </summary>
        public static readonly string[] Achievements = { "achievement_spell_0", "achievement_level_gold", "achievement_puzzle" };

        /// <summary>The hint panel of the map and the castle.</summary>
        public static void MapHint(Transform canvas)
        {
            var hint = Player.Build.Ui("ui-map-hint", canvas).AddComponent<UIMapHint>();
            hint.headerText = Player.Build.Text(hint.transform, "header");
            hint.descriptionText = Player.Build.Text(hint.transform, "description");
        }
    }
}
