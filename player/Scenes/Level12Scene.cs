using GartaLin;
using GartaLin.Classes;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// "level12": spells and bonus stars. The main house and its worker, a regrowing bush, stones whose
    /// finished task throws bonus stars, and a dry spring whose repair sends a star of spell points to the bar.
    /// </summary>
    public static class Level12Scene
    {
        public static void Build()
        {
            var level = new LevelBuilder(12);
            var p0 = level.Point("p0", 0, 0);
            var p1 = level.Point("p1", 3, 0, p0);
            level.Point("p2", 6, 0, p1);
            level.House<MainBuilding>("main-building", "house", -2, 0, 1, LevelBuilder.Worker("worker", WorkerEntity.eWorkerType.WORKER), 2, 0);

            var bush = level.Entity<ResourceRestoreable>("bush", "bush", 3, -1.5f, 0, 0.8f);
            LevelBuilder.States(bush, "map/bush-empty", "map/bush-growing", "map/bush");

            var stones = level.Entity<ResourceMapEntity>("stones", "stones", 6, -1.5f, 0, 0.8f);
            LevelBuilder.Sprite(stones, "map/stones");
            stones.starCount = 3;

            var spring = level.Entity<SpellRestoreEntity>("spell-spring", "spellspring", 3, 1.5f, 0, -1.5f);
            LevelBuilder.States(spring, "map/spring-dry", "map/spring");
            spring.spellStarPrefab = SpellStar();
        }

        /// <summary>The star of spell points that a repaired spring sends along a trail to the spell bar.</summary>
        static SpellStarEntity SpellStar()
        {
            var star = Player.Build.Object<SpellStarEntity>("spell-star");
            star.trail = Player.Build.Object<FXEntity>("trail", star.transform);
            star.trail.gameObject.AddComponent<ParticleSystem>();
            return Engine.Prefab(star.gameObject).GetComponent<SpellStarEntity>();
        }
    }
}
