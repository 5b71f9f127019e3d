using GartaLin;
using GartaLin.Classes;

namespace Player
{
    /// <summary>
    /// "level3": the hero lives in a cart (HeroMovingBuilding) beside the main house; at a win the hero
    /// climbs in and the cart drives along the road to the exit marker.
    /// </summary>
    public static class Level3Scene
    {
        public static void Build()
        {
            var level = new LevelBuilder(3);
            var p0 = level.Point("p0", 0, 0);
            var p1 = level.Point("p1", 4, 0, p0);
            level.Point("p2", 8, 0, p1);
            level.House<MainBuilding>("main-building", "house", -2, 0, 1, LevelBuilder.Worker("worker", WorkerEntity.eWorkerType.WORKER), 2, 0);
            var hero = LevelBuilder.Worker("hero", WorkerEntity.eWorkerType.MAINHERO);
            // The hero's home is hidden while the hero is in the cart.
            hero.GetComponent<WorkerEntity>().isNeedHideHome = true;
            var cart = level.House<HeroMovingBuilding>("cart", "cart", 4, 1, 1, hero, 0, -1);
            // With a Mover, `look` prints the cart's position while it drives.
            cart.gameObject.AddComponent<Mover>();
            // The exit sits at x 8, on the road's last point, p2.
            var exit = level.Entity<MapEntity>("exit", "exit", 8, 0, 0, 0);
            // The cart drives to the object with this guid.
            exit.guid = "exitmarker";
            LevelBuilder.Sprite(exit, "map/exit");
        }
    }
}
