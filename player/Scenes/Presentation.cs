using GartaLin;
using GartaLin.Classes;
using GartaLin.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// "splash": the first scene of the game as built (the program's argument `splash`), with the promotion
    /// feed that is kept across scenes; and what the menu, the map, the castle and a level show around their
    /// work: the edition's logo, the feed's games and the decorations.
    /// </summary>
    public static class Presentation
    {
        public static void Splash()
        {
            Player.Build.Camera();
            var canvas = Player.Build.Ui("splash-canvas", null, 1280, 800);
            Player.Build.Image(canvas.transform, "splash");
            canvas.AddComponent<SplashPlayer>();
            Player.Build.Object<PromoService>("promo");
        }

        /// <summary>The main menu's logo, the play button's glow and the "more games" panel with its buttons.</summary>
        public static void Menu(Transform canvas)
        {
            var background = canvas.Find("background").gameObject;
            background.AddComponent<AspectRatioFitter>();
            background.AddComponent<UIAspectRatioRange>();
            var logo = Player.Build.Image(canvas, "logo", "ui/logo").gameObject;
            logo.transform.localPosition = new Vector3(0, 300, 0);
            logo.AddComponent<Animator>();
            logo.AddComponent<UIHoverAnimation>();
            logo.AddComponent<UIGameLogo>();
            Player.Build.Image(canvas.Find("main-menu/play"), "glow", "ui/play-glow").gameObject.AddComponent<UIFadeBlink>();

            var panel = Player.Build.Ui("more-games", canvas).transform;
            panel.localPosition = new Vector3(500, 200, 0);
            var buttons = new UIGameLinkButton[3];
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i] = Player.Build.Button(panel, "game" + (i + 1), null, null).gameObject.AddComponent<UIGameLinkButton>();
                buttons[i].transform.localPosition = new Vector3(0, -i * 120, 0);
                buttons[i].gameObject.SetActive(false);
            }
            panel.gameObject.AddComponent<UIMoreGamesPanel>().buttons = buttons;
        }

        /// <summary>The castle's trees and animal (kept off the way to the levels: they draw random numbers).</summary>
        public static void Castle(Transform canvas)
        {
            for (int i = 1; i <= 2; i++)
            {
                var tree = Player.Build.Image(canvas, "tree" + i, "ui/tree").gameObject.AddComponent<UITree>();
                tree.transform.localPosition = new Vector3(300 + i * 150, -200, 0);
                tree.rndColorAmount = 0.2f;
            }
            var animal = Player.Build.Image(canvas, "animal", "ui/animal").gameObject;
            animal.transform.localPosition = new Vector3(350, -300, 0);
            animal.AddComponent<Animator>();
            animal.AddComponent<UIAnimal>();
        }

        /// <summary>The map's logo: the edition's art, named in the inspector.</summary>
        public static void Map(Transform map)
        {
            var logo = Player.Build.Image(map, "logo", "map/logo").gameObject.AddComponent<UIFileSprite>();
            logo.transform.localPosition = new Vector3(0, 350, 0);
            logo.path = "data/logo.png";
            logo.ce_path = "data/logo_ce.png";
        }

        /// <summary>A shine that blinks over a level's map at this place once the level's kernel is loaded.</summary>
        public static void Shine(float x, float y)
        {
            var shine = Player.Build.Object<SpriteRenderer>("shine");
            shine.transform.position = new Vector3(x, y, 0);
            shine.sprite = Player.Build.Sprite("map/shine");
            shine.gameObject.AddComponent<AlphaSin>();
        }
    }
}
