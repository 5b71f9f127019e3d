using GartaLin;

namespace Player
{
    /// <summary>"level&lt;N&gt;": a level's scene root with its number.</summary>
    public static class LevelScenes
    {
        public static System.Action Level(int number)
        {
            return () =>
            {
                Build.Camera();
                Build.Object<GameScene>("level-scene").Settings = new GameSceneSettings { levelNumber = number };
            };
        }
    }
}
