using Assets.Game.Classes;
using GartaLin;
using GartaLin.Classes;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// "level13": what spells and equipment act on. The main house and its worker, a dog that digs up
    /// food, a built alchemist with the foundation its gold lands on, a ticking bomb, and stones down
    /// a side road past a wasps' nest that scares workers.
    /// </summary>
    public static class Level13Scene
    {
        public static void Build()
        {
            var level = new LevelBuilder(13);
            var p0 = level.Point("p0", 0, 0);
            var p1 = level.Point("p1", 4, 0, p0);
            level.Point("p2", 8, 0, p1);
            level.Point("p3", 4, -4, p1);

            var worker = LevelBuilder.Worker("worker", WorkerEntity.eWorkerType.WORKER);
            var scared = Player.Build.Object<SpriteRenderer>("scared", worker.transform);
            scared.sprite = Player.Build.Sprite("ui/scared");
            scared.enabled = false;
            worker.GetComponent<WorkerEntity>().scaryIndicator = scared;
            level.House<MainBuilding>("main-building", "house", -2, 0, 1, worker, 2, 0);

            var dog = level.Entity<MineProducingBuilding>("dog-pile", "dogpile", 1, 1.5f, 0, -1.5f);
            LevelBuilder.Sprite(dog, "map/dog");
            dog.producePoint = new Vector3(1, 0, 0);

            var alchemist = level.Alchemist(8, 1.5f, -1.5f, 9.5f);
            alchemist.level = 1;

            var bomb = level.Entity<BombEntity>("bomb", "barrel-bomb", 8, -1.5f, 0, 1.5f);
            LevelBuilder.States(bomb, "map/bomb", "map/bomb-exploded");

            var wasps = Player.Build.Object("wasps", level.root, 4, -2);
            wasps.AddComponent<SpriteRenderer>().sprite = Player.Build.Sprite("map/wasps");
            wasps.AddComponent<ScaryCollider>().radius = 1.5f;
            var stones = level.Entity<ResourceMapEntity>("stones", "stones", 5, -4, -1, 0);
            LevelBuilder.Sprite(stones, "map/stones");

            foreach (var pile in new[] { "food_big", "food_very_big", "gold" })
            {
                Resources.Add("SimpleResources/" + pile, Level1Scene.Pile(pile));
            }
        }
    }
}
