using GartaLin;
using GartaLin.Classes;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// "level5", the frozen valley (a snow storm blows now and then): a bonfire whose lighting melts the ice on the gold,
    /// a sled under a snowdrift, an icy gate that freezes again unless it is broken in time, and a wolf
    /// that lies down by the fish and scares the workers off until it is fed.
    /// </summary>
    public static class Level5Scene
    {
        public static void Build()
        {
            var level = new LevelBuilder(5);
            var p0 = level.Point("p0", 0, 0);
            var p1 = level.Point("p1", 3, 0, p0);
            var p2 = level.Point("p2", 6, 0, p1);
            var p3 = level.Point("p3", 9, 0, p2);
            level.Point("p4", 12, 0, p3);

            level.House<MainBuilding>("main-building", "house", -2, 0, 1, Worker(), 2, 0);

            var bonfire = level.Entity<BigFireEntity>("bonfire", "bonfire", 3, 2.5f, 0, -1);
            LevelBuilder.States(bonfire, "map/bonfire-wood", "map/bonfire-lit");
            var gold = level.Entity<ResourceMapEntity>("frozen-gold", "frozengold", 6, 2.5f, 0, -1);
            LevelBuilder.Sprite(gold, "map/gold");
            var ice = level.Entity<IceItem>("ice", "ice", 6, 2.6f, 0, -1);
            LevelBuilder.Sprite(ice, "map/ice");
            ice.lockTarget = gold;

            var sled = level.Entity<ResourceMapEntity>("sled", "sled", 9, -1.5f, 0, 1.3f);
            LevelBuilder.Sprite(sled, "map/sled");
            var drift = level.Entity<TopResource>("snowdrift", "snowdrift", 9, -0.8f, 0, 0.6f);
            LevelBuilder.Sprite(drift, "map/snowdrift");
            drift.lockEntity = sled;

            var gate = level.Entity<TimerEntity>("gate", "gate", 6, -1.5f, 0, 0.8f);
            LevelBuilder.States(gate, "map/gate-frozen", "map/gate-cracked", "map/gate-open");
            gate.gameObject.AddComponent<Animator>();

            var fish = level.Entity<ResourceMapEntity>("fish", "fish", 12, -1.5f, 0, 0.8f);
            LevelBuilder.Sprite(fish, "map/fish");
            var wolf = level.Entity<CharacterObstacle>("wolf", "wolf", 14, 2, -2.5f, 0.7f);
            LevelBuilder.Sprite(wolf, "characters/wolf");
            wolf.gameObject.AddComponent<Animator>();
            wolf.gameObject.AddComponent<Mover>().speed = 3;
            wolf.target = fish.gameObject;
            wolf.isEnabled = false;
            wolf.waitTimeMin = 10;
            wolf.waitTimeMax = 12;
            wolf.gameObject.AddComponent<ScaryCollider>().radius = 1.2f;
        }

        /// <summary>The worker, with the mark over his head that shows when he is scared.</summary>
        static GameObject Worker()
        {
            var worker = Player.Build.Object<WorkerEntity>("worker");
            worker.id = "worker";
            worker.workerType = WorkerEntity.eWorkerType.WORKER;
            LevelBuilder.Sprite(worker, "characters/worker");
            worker.gameObject.AddComponent<Animator>();
            worker.gameObject.AddComponent<Mover>();
            worker.scaryIndicator = Player.Build.Object<SpriteRenderer>("scared", worker.transform);
            worker.scaryIndicator.sprite = Player.Build.Sprite("ui/scared");
            worker.scaryIndicator.enabled = false;
            return Engine.Prefab(worker.gameObject);
        }
    }
}
