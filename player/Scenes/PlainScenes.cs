using GartaLin.Components;
using GartaLin.Services;
using UnityEngine;

namespace Player
{
    /// <summary>The credits and the comics: a picture each, with the button that leads on.</summary>
    public static class PlainScenes
    {
        /// <summary>The scene's picture on its canvas, which is returned.</summary>
        static Transform Picture(string name)
        {
            Build.Camera();
            var canvas = Build.Ui(name, null, 1280, 800).transform;
            Build.Image(canvas, "picture", name);
            return canvas;
        }

        /// <summary>"titles": the credits, with a button back to the main menu.</summary>
        public static void Titles()
        {
            Build.Button(Picture("titles"), "back", "ui.map.mainmenu", () => PreloaderService.instance.LoadScene("mainmenu"));
        }

        /// <summary>"comicsN": the comic's picture and its script, which its button calls.</summary>
        public static System.Action Comics(int num)
        {
            return () =>
            {
                var canvas = Picture("comics" + num);
                var comics = Build.Object<ComicsController>("comics");
                comics.comicsNum = num;
                Build.Button(canvas, "next", "ui.pause.continue", comics.Next);
            };
        }

        /// <summary>A button back to the map, as the castle and the leaderboards have.</summary>
        public static void MapButton(Transform canvas)
        {
            Build.Button(canvas, "map", "ui.puzzle.back", () => PreloaderService.instance.LoadScene(UIGlobalMapWindow.GetMapScene()));
        }
    }
}
