using uFrame.Kernel;

namespace GartaLin
{
    public class GameSceneSettings
    {
        public int levelNumber;
    }

    /// <summary>
    /// Корень сцены уровня; номер уровня в настройках.
    /// </summary>
    public class GameScene : Scene
    {
        public GameSceneSettings Settings;
    }
}
