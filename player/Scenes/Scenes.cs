/*
 * Maps every scene name the game can load to the function that builds it, calling
 * Engine.RegisterScene once per name inside Register. Fixed names come first. Then come one
 * generic builder per map level from LevelScenes, hand-made builders for some level numbers, the
 * puzzle scenes, the titles, seven comics scenes and the splash.
 */
using UnityEngine;

namespace Player
{
    /// <summary>Every scene the game loads, by name, with the builder of what it holds.</summary>
    public static class Scenes
    {
        public static void Register()
        {
            Engine.RegisterScene("init", InitScene.Build);
            Engine.RegisterScene("kernel", KernelScene.Build);
            Engine.RegisterScene("levelkernel", LevelKernelScene.Build);
            Engine.RegisterScene("mainmenu", MainMenuScene.Build);
            Engine.RegisterScene("map_ce", MapScene.Build);
            Engine.RegisterScene("castle", CastleScene.Build);
            Engine.RegisterScene("leaderboards", LeaderboardsScene.Build);
            // Registers level0 through level(MapScene.Levels - 1). The explicit level1, level2 and
            // other calls below come after this loop, so any number it already covered is
            // registered a second time, and Engine.RegisterScene decides which builder stays.
            for (int i = 0; i < MapScene.Levels; i++) Engine.RegisterScene("level" + i, LevelScenes.Level(i));
            Engine.RegisterScene("level1", Level1Scene.Build);
            Engine.RegisterScene("level2", Level2Scene.Build);
            Engine.RegisterScene("level3", Level3Scene.Build);
            Engine.RegisterScene("level9", Level9Scene.Build);
            Engine.RegisterScene("level12", Level12Scene.Build);
            Engine.RegisterScene("level13", Level13Scene.Build);
            for (int i = 0; i < PuzzleScene.Count; i++) Engine.RegisterScene(PuzzleScene.Name(i), PuzzleScene.Build(i));
            Engine.RegisterScene("level7", Level7Scene.Build);
            Engine.RegisterScene("level22", Level22Scene.Build);
            Engine.RegisterScene("level25", Level25Scene.Build);
            Engine.RegisterScene("level8", Level8Scene.Build);
            Engine.RegisterScene("level4", Level4Scene.Build);
            Engine.RegisterScene("level5", Level5Scene.Build);
            Engine.RegisterScene("level6", Level6Scene.Build);
            Engine.RegisterScene("titles", PlainScenes.Titles);
            for (int i = 1; i <= 7; i++) Engine.RegisterScene("comics" + i, PlainScenes.Comics(i));
            Engine.RegisterScene("splash", Presentation.Splash);
        }
    }
}
