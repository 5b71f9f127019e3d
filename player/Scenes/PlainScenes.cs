using GartaLin.Components;
using GartaLin.Services;
using UnityEngine;

namespace Player
{
    /// <summary>The credits and the comics: a picture each, with the button that leads on.</summary>
    public static class PlainScenes
    {
        public static System.Action Picture(string name)
        {
            return () =>
            {
                Build.Camera();
                Build.Image(Build.Ui(name, null, 1280, 800).transform, "picture", name);
            };
        }

        /// <summary>"titles": the credits, with a button back to the main menu.</summary>
        public static void Titles()
        {
            Picture("titles")();
            Build.Button(GameObject.Find("titles").transform, "back", "ui.map.mainmenu", () => PreloaderService.instance.LoadScene("mainmenu"));
        }

        /// <summary>"comicsN": the comic's picture and its script, which its button calls.</summary>
        public static System.Action Comics(int num)
        {
            return () =>
            {
                Picture("comics" + num)();
                var comics = Build.Object<ComicsController>("comics");
                comics.comicsNum = num;
                Build.Button(GameObject.Find("comics" + num).transform, "next", "ui.pause.continue", comics.Next);
            };
        }

        /// <summary>A button back to the map, as the castle and the leaderboards have.</summary>
        public static void MapButton(Transform canvas)
        {
            Build.Button(canvas, "map", "ui.puzzle.back", () => PreloaderService.instance.LoadScene(UIGlobalMapWindow.GetMapScene()));
        }
    }
}
