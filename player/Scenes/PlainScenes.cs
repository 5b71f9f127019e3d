using UnityEngine;

namespace Player
{
    /// <summary>Scenes that hold no script of the game: the credits and the comics, a picture each.</summary>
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
    }
}
