using GartaLin;
using GartaLin.Classes;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// "level9": the main house and its worker by a berry bush, a puzzle piece hidden up the road, and a boat
    /// across the river to the fish, which have their interact button.
    /// </summary>
    public static class Level9Scene
    {
        public static void Build()
        {
            var level = new LevelBuilder(9);
            var p0 = level.Point("p0", 0, 0);
            var p1 = level.Point("p1", 3, 0, p0);
            var p2 = level.Point("p2", 7, 0, p1);
            level.House<MainBuilding>("main-building", "house", -2, 0, 1, LevelBuilder.Worker("worker", WorkerEntity.eWorkerType.WORKER), 2, 0);
            var bush = level.Entity<ResourceRestoreable>("bush", "bush", 3, -1.5f, 0, 0.8f);
            LevelBuilder.States(bush, "map/bush-empty", "map/bush-growing", "map/bush");
            var piece = level.Entity<PuzzlePartEntity>("puzzle-part", "puzzle", 5, 2.5f);
            LevelBuilder.Sprite(piece, "map/puzzle-part");

            var boat = level.Entity<TransportEntity>("boat", "boat", 3.5f, 0.3f);
            LevelBuilder.Sprite(boat, "map/boat");
            boat.enterPoints = new[] { Vector3.zero, new Vector3(3, 0, 0) };
            p1.announce = new[] { boat.gameObject };
            p2.announce = new[] { boat.gameObject };

            var fish = level.Entity<CatcherEntity>("fish", "fish", 9, -1.5f, 0, 0.8f);
            LevelBuilder.Sprite(fish, "map/fish");
            fish.deactivateOnFinished = false;
        }
    }
}
