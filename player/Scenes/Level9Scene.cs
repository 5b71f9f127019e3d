using GartaLin;
using GartaLin.Classes;

namespace Player
{
    /// <summary>"level9": the main house and its worker by a berry bush, and a puzzle piece hidden up the road.</summary>
    public static class Level9Scene
    {
        public static void Build()
        {
            var level = new LevelBuilder(9);
            var p0 = level.Point("p0", 0, 0);
            level.Point("p1", 3, 0, p0);
            level.House<MainBuilding>("main-building", "house", -2, 0, 1, LevelBuilder.Worker("worker", WorkerEntity.eWorkerType.WORKER), 2, 0);
            var bush = level.Entity<ResourceRestoreable>("bush", "bush", 3, -1.5f, 0, 0.8f);
            LevelBuilder.States(bush, "map/bush-empty", "map/bush-growing", "map/bush");
            var piece = level.Entity<PuzzlePartEntity>("puzzle-part", "puzzle", 5, 2.5f);
            LevelBuilder.Sprite(piece, "map/puzzle-part");
        }
    }
}
