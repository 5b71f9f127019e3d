using GartaLin;
using GartaLin.Classes;
using GartaLin.Cutscenes;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// "level7": a dialogue, a cutscene and the level guide. The main house with its worker and the hero by it,
    /// a bush whose FSM, once the bush is gathered, shows the dialogue "level_7_bush" and, when that is closed,
    /// starts the portal's cutscene (Cutscene01: the hero walks into the portal, the level's goal); at the win
    /// CutsceneDelay waits before the results.
    /// </summary>
    public static class Level7Scene
    {
        public static void Build()
        {
            var level = new LevelBuilder(7);
            var p0 = level.Point("p0", 0, 0);
            var p1 = level.Point("p1", 3, 0, p0);
            level.Point("p2", 6, 0, p1);
            level.House<MainBuilding>("main-building", "house", -2, 0, 1, LevelBuilder.Worker("worker", WorkerEntity.eWorkerType.WORKER), 2, 0);
            Hero(level, "hero", WorkerEntity.eWorkerType.MAINHERO, -1, -1);

            var bush = level.Entity<ResourceRestoreable>("bush", "bush", 3, -1.5f, 0, 0.8f);
            LevelBuilder.States(bush, "map/bush-empty", "map/bush-growing", "map/bush");

            var portal = level.Entity<Cutscene01>("portal", "portal", 6, 1.5f, 0, -1.5f);
            LevelBuilder.Sprite(portal, "map/portal");
            portal.fxFinished = "fx-stars";

            var fsm = bush.gameObject.AddComponent<PlayMakerFSM>();
            fsm.AddState("wait");
            fsm.AddState("talk", new FSM_ShowDialogue { dialogue = { Value = "level_7_bush" } });
            fsm.AddState("portal", new CallMethod { behaviour = { Value = portal }, methodName = { Value = "StartScene" } });
            fsm.AddTransition("wait", "ON_RESOURCE_TAKE", "talk");
            fsm.AddTransition("talk", "DIALOGUE_CLOSED", "portal");

            Player.Build.Object<CutsceneDelay>("cutscene", level.root).delay = 2f;
        }

        /// <summary>A hero standing in the level (not in a house): he goes to the main house and waits by it.</summary>
        public static WorkerEntity Hero(LevelBuilder level, string name, WorkerEntity.eWorkerType type, float x, float y)
        {
            var hero = Player.Build.Object(name, level.root, x, y).AddComponent<WorkerEntity>();
            hero.id = name;
            hero.workerType = type;
            hero.isNeedHideHome = false;
            LevelBuilder.Sprite(hero, "characters/" + name);
            hero.animator = hero.gameObject.AddComponent<Animator>();
            hero.gameObject.AddComponent<Mover>();
            return hero;
        }
    }
}
