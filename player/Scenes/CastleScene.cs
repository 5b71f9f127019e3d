/*
 * Builds the castle scene: two cameras, the castle with its particle effect, one map part and one
 * shop item for each entry in Parts, then the shared hint, prompt, presentation and map button
 * from other scene classes.
 */
using GartaLin.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>"castle": the castle's parts on the map, a shop item for each, the prompt and the hint.</summary>
    public static class CastleScene
    {
        /// <summary>
        /// Each part's name gives its object names and its sprite paths, lower-cased for the
        /// sprites; the price goes to its shop item.
        /// </summary>
        public static readonly (string name, int price)[] Parts = { ("Tower", 3), ("Gate", 6), ("Wall", 12), ("Palace", 30) };

        public static void Build()
        {
            Player.Build.Camera();
            Player.Build.Object<Camera>("UI Camera");
            Player.Build.Object<uFrame.Kernel.Scene>("castle-scene");
            var castle = Player.Build.Object<CastleController>("castle");
            castle.fx = Player.Build.Object<ParticleSystem>("fx-castle", castle.transform);
            var canvas = Player.Build.Ui("castle-ui", null, 1280, 800).transform;
            for (int i = 0; i < Parts.Length; i++)
            {
                // Parts sit 3 apart along x: Tower at 0, Gate at 3, Wall at 6, Palace at 9.
                var part = Player.Build.Object("part-" + Parts[i].name, castle.transform, i * 3, 0);
                part.AddComponent<SpriteRenderer>().sprite = Player.Build.Sprite("castle/" + Parts[i].name.ToLower());
                Player.Build.Object<SpriteRenderer>("_ruins", part.transform).sprite = Player.Build.Sprite("castle/" + Parts[i].name.ToLower() + "-ruins");

                // The shop item is named after the part and targets only that part. It has a buy
                // button with no listener and an empty price text.
                var item = Player.Build.Ui(Parts[i].name, canvas).AddComponent<UICastleItemController>();
                item.targetObjects = new[] { part };
                item.price = Parts[i].price;
                item.button = Player.Build.Button(item.transform, "buy", "ui.castle.buy", null);
                item.text = Player.Build.Text(item.transform, "price");
            }
            MapScene.MapHint(canvas);
            MainMenuScene.PromptWindow(canvas);
            Presentation.Castle(canvas);
            PlainScenes.MapButton(canvas);
        }
    }
}
