using GartaLin;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Cutscenes;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// "level25": the main house with its worker, the hero by it and Aurika in it, a bush, the mine's entrance,
    /// the "exit" at the road's end and a wagon on rails. Once the bush is gathered, its FSM starts the entrance's
    /// cutscene (Cutscene02: the heroes go down the mine, the level's goal); at the win Cutscene25 runs the heroes
    /// to the exit, seats them in the wagon and starts it to the rails' end.
    /// </summary>
    public static class Level25Scene
    {
        public static void Build()
        {
            var level = new LevelBuilder(25);
            var p0 = level.Point("p0", 0, 0);
            var p1 = level.Point("p1", 3, 0, p0);
            var p2 = level.Point("p2", 6, 0, p1);
            level.Point("p3", 9, 0, p2);
            level.House<MainBuilding>("main-building", "house", -2, 0, 1, LevelBuilder.Worker("worker", WorkerEntity.eWorkerType.WORKER), 2, 0);
            Level7Scene.Hero(level, "hero", WorkerEntity.eWorkerType.MAINHERO, -1, -1);
            Level7Scene.Hero(level, "aurika", WorkerEntity.eWorkerType.AURIKA, -1, 1).isNeedHideHome = true;

            var bush = level.Entity<ResourceRestoreable>("bush", "bush", 3, -1.5f, 0, 0.8f);
            LevelBuilder.States(bush, "map/bush-empty", "map/bush-growing", "map/bush");

            var mine = level.Entity<Cutscene02>("mine-entrance", "mineentrance", 6, 1.5f, 0, -1.5f);
            LevelBuilder.Sprite(mine, "map/mine-entrance");
            mine.fxFinished = "fx-stars";
            var mineFsm = mine.gameObject.AddComponent<PlayMakerFSM>();
            mineFsm.AddState("open");
            mineFsm.AddState("entered");
            mineFsm.AddTransition("open", "ON_RESOURCE_TASK_FINISHED", "entered");

            var fsm = bush.gameObject.AddComponent<PlayMakerFSM>();
            fsm.AddState("wait");
            fsm.AddState("mine", new CallMethod { behaviour = { Value = mine }, methodName = { Value = "StartScene" } });
            fsm.AddTransition("wait", "ON_RESOURCE_TAKE", "mine");

            Player.Build.Object("exit", level.root, 9, 0.5f);
            var vagon = level.Entity<TestVagon>("vagon", "vagon", 10, 0);
            LevelBuilder.Sprite(vagon, "map/vagon");
            vagon.gameObject.AddComponent<Mover3D>();
            vagon.alicia = new[] { Seat(vagon, "alicia") };
            vagon.worker = new[] { Seat(vagon, "aurika") };
            vagon.target = Player.Build.Object("rails-end", level.root, 20, 0);
            Player.Build.Object<Cutscene25>("cutscene", level.root).vagon = vagon.gameObject;
        }

        static GameObject Seat(Component vagon, string who)
        {
            var seat = Player.Build.Object<SpriteRenderer>(who, vagon.transform);
            seat.sprite = Player.Build.Sprite("map/vagon-" + who);
            seat.gameObject.SetActive(false);
            return seat.gameObject;
        }
    }
}
