using GartaLin;
using GartaLin.Classes;

namespace Player
{
    /// <summary>"level&lt;N&gt;" of a level the player builds no map for: the main house and its worker by a berry bush.</summary>
    public static class LevelScenes
    {
        public static System.Action Level(int number)
        {
            return () =>
            {
                var level = new LevelBuilder(number);
                var p0 = level.Point("p0", 0, 0);
                level.Point("p1", 3, 0, p0);
                level.House<MainBuilding>("main-building", "house", -2, 0, 1, LevelBuilder.Worker("worker", WorkerEntity.eWorkerType.WORKER), 2, 0);
                var bush = level.Entity<ResourceRestoreable>("bush", "bush", 3, -1.5f, 0, 0.8f);
                LevelBuilder.States(bush, "map/bush-empty", "map/bush-growing", "map/bush");
            };
        }
    }
}
