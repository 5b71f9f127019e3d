/*
 * Builds level 1: a road of points p0 to p4 running east, a branch p5 and p6 above p1, and the
 * main house with one worker. It also places one object of each kind a worker uses and registers
 * the food_big pile prefab under Resources. Points are chained by passing the previous point, and
 * Blocks ties an entity to a point: the log to p3, the ladder to p5.
 */
using GartaLin;
using GartaLin.Classes;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// "level1": the main house with one worker, a road east with a fallen log on it, a ladder up to a mine,
    /// and a map object of each kind that workers use: a regrowing bush, stones, gold behind the log,
    /// a sword, a crate under its lid, a coin, a mine, a dog's pile-maker and a fire.
    /// </summary>
    public static class Level1Scene
    {
        public static void Build()
        {
            var level = new LevelBuilder(1);
            var p0 = level.Point("p0", 0, 0);
            // Each point after p0 names the one before it, so the road runs from p0 to p4 along y
            // = 0 in steps of 3.
            var p1 = level.Point("p1", 3, 0, p0);
            var p2 = level.Point("p2", 6, 0, p1);
            var p3 = level.Point("p3", 9, 0, p2);
            var p4 = level.Point("p4", 12, 0, p3);
            // p5 and p6 branch up from p1 at y = 3; this is the upper level the ladder leads to.
            var p5 = level.Point("p5", 3, 3, p1);
            var p6 = level.Point("p6", 6, 3, p5);

            level.House<MainBuilding>("main-building", "house", -2, 0, 1, LevelBuilder.Worker("worker", WorkerEntity.eWorkerType.WORKER), 2, 0);

            var bush = level.Entity<ResourceRestoreable>("bush", "bush", 3, -1.5f, 0, 0.8f);
            LevelBuilder.States(bush, "map/bush-empty", "map/bush-growing", "map/bush");
            bush.fxHit = "fx-hit";
            bush.hintType = GartaLin.Services.eHintType.MEDIUM;

            var stones = level.Entity<ResourceMapEntity>("stones", "stones", 6, -1.5f, 0, 0.8f);
            LevelBuilder.Sprite(stones, "map/stones");
            stones.fxProgress = "fx-work";
            stones.hintType = GartaLin.Services.eHintType.SMALL;

            var log = level.Entity<ResourceStepEntity>("log", "log", 8, 1, -0.8f, -1.3f);
            LevelBuilder.States(log, "map/log-big", "map/log-small");
            // The log at x = 8 is tied to p3 (x = 9), so the gold at x = 12 lies beyond it.
            LevelBuilder.Blocks(log, p3);

            var gold = level.Entity<ResourceMapEntity>("gold", "gold", 12, -1.5f, 0, 0.8f);
            LevelBuilder.Sprite(gold, "map/gold");
            gold.fxFinished = "fx-done";
            gold.starCount = 0;
            Presentation.Shine(12, -1);

            var coin = level.Entity<ResourceMapEntityFlying>("coin", "coin", 1.5f, -1, 0, 0.8f);
            LevelBuilder.Sprite(coin, "map/coin");

            var sword = level.Entity<SwordResource>("sword", "sword", 6, 1.5f, 0, -1.2f);
            LevelBuilder.States(sword, "map/sword-stone", "map/sword-pulled", "map/sword-gone");

            var crate = level.Entity<ResourceMapEntity>("crate", "crate", 4.5f, -1.5f, 0, 1.3f);
            LevelBuilder.Sprite(crate, "map/crate");
            var lid = level.Entity<TopResource>("crate-lid", "lid", 4.5f, -0.8f, 0, 0.6f);
            LevelBuilder.Sprite(lid, "map/crate-lid");
            // The lid sits at the crate's x, above it, and points to the crate through lockEntity.
            lid.lockEntity = crate;

            var ladder = level.Entity<LadderEntity>("ladder", "ladder", 3, 1.5f, 0, -1.2f);
            LevelBuilder.States(ladder, "map/ladder-broken", "map/ladder");
            // The ladder's lower end is p1 and its upper end is p5, and both points list the
            // ladder in announce.
            ladder.downGameObject = p1.gameObject;
            ladder.upGameObject = p5.gameObject;
            p1.announce = new[] { ladder.gameObject };
            p5.announce = new[] { ladder.gameObject };
            LevelBuilder.Blocks(ladder, p5);

            var mine = level.Entity<MineBuilding>("mine", "mine", 6, 4.5f, 0, -1.2f);
            LevelBuilder.States(mine, "map/mine-empty", "map/mine");

            var dog = level.Entity<MineProducingBuilding>("dog-pile", "dogpile", 1, 4, 0, -0.8f);
            LevelBuilder.Sprite(dog, "map/dog");
            dog.producePoint = new Vector3(1, 0, 0);

            var fire = level.Entity<StorageFireEntity>("fire", "fire", 0.5f, 1.8f, 0, -1.5f);
            // The fire stays active after its task is finished.
            fire.deactivateOnFinished = false;
            LevelBuilder.Sprite(fire, "map/fire");
            var flame = Player.Build.Object<FXEntity>("flame", fire.transform);
            flame.gameObject.AddComponent<ParticleSystem>();
            // The flame is a child FXEntity with a ParticleSystem, so Look shows "[particles]" on
            // it while it plays.
            fire.fxArray = new[] { flame };

            // Registers the pile prefab under "SimpleResources/food_big", so a lookup by that path
            // finds it.
            Resources.Add("SimpleResources/food_big", Pile("food_big"));
        }

        /// <summary>A pile of a resource that a worker picks up (a prefab of Resources/SimpleResources).</summary>
        public static GameObject Pile(string id)
        {
            // The entity's id matches the object name, so "food_big" gets id "food_big" and the
            // sprite "map/food_big".
            var pile = Player.Build.Object<ResourceMapEntity>(id);
            pile.id = id;
            // The BoxCollider2D gives the pile a collider that PointOf aims at, and Look prints
            // the pile's position.
            pile.gameObject.AddComponent<BoxCollider2D>();
            LevelBuilder.Sprite(pile, "map/" + id);
            // The built object becomes a prefab through Engine.Prefab, and that result is what is
            // returned.
            return Engine.Prefab(pile.gameObject);
        }
    }
}
