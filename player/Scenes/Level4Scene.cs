/*
 * Builds level 4 on a LevelBuilder: a straight road of five points 3 units apart, the main house
 * with its worker, and the thief, raven and chest-bomb setups, each wired to its targets by direct
 * references. The raven is assembled from five child animators made by Part, and three of them
 * carry an animation event.
 */
using GartaLin;
using GartaLin.Classes;
using GartaLin.Classes.AnimalActions;
using GartaLin.Classes.Animals;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// "level4", the thieves' road: a thief who steals a sack or the planks from the road and runs home with the bag,
    /// a raven after the berries, and a chest that sets off a bomb when it is opened.
    /// </summary>
    public static class Level4Scene
    {
        public static void Build()
        {
            var level = new LevelBuilder(4);
            var p0 = level.Point("p0", 0, 0);
            var p1 = level.Point("p1", 3, 0, p0);
            var p2 = level.Point("p2", 6, 0, p1);
            var p3 = level.Point("p3", 9, 0, p2);
            level.Point("p4", 12, 0, p3);

            level.House<MainBuilding>("main-building", "house", -2, 0, 1, LevelBuilder.Worker("worker", WorkerEntity.eWorkerType.WORKER), 2, 0);

            var sack = level.Entity<ResourceMapEntity>("sack", "sack", 9, -1.5f, 0, 0.8f);
            LevelBuilder.Sprite(sack, "map/sack");
            var planks = level.Entity<ResourceMapEntity>("planks", "planks", 12, -1.5f, 0, 0.8f);
            LevelBuilder.Sprite(planks, "map/planks");

            var thief = level.Entity<Thief>("thief", "thief", 12, 3);
            LevelBuilder.Sprite(thief, "characters/thief");
            thief.gameObject.AddComponent<Animator>();
            // The thief's targets are the sack at x 9 and the planks at x 12; its check timeout
            // lies between 10 and 12.
            thief.targets = new[] { sack, planks };
            thief.minCheckTimeout = 10;
            thief.maxCheckTimeout = 12;

            var berries = level.Entity<ResourceRestoreable>("berries", "berries", 3, -1.5f, 0, 0.8f);
            LevelBuilder.States(berries, "map/berries-empty", "map/berries-growing", "map/berries");
            // Only the berries are marked stealable, and they are given the "raven-spot" object
            // beside them at (4, -1.5).
            berries.isStealable = true;
            berries.ravenPosition = Player.Build.Object("raven-spot", level.root, 4, -1.5f);

            var raven = level.Entity<RavenBird>("raven", "raven", 0, 6);
            // The land, hit and takeoff parts get the events "fly_to_main", "hit" and
            // "main_to_fly"; the fly and steal parts get none.
            raven.flyAnimator = Part(raven, "raven-fly");
            raven.flyToMainAnimator = Part(raven, "raven-land", "fly_to_main");
            raven.stealAnimator = Part(raven, "raven-steal");
            raven.hitAnimator = Part(raven, "raven-hit", "hit");
            raven.mainToAnimator = Part(raven, "raven-takeoff", "main_to_fly");
            raven.min_idle_time = 12;
            raven.max_idle_time = 15;
            raven.min_wait_time = 8;
            raven.max_wait_time = 10;
            raven.steal_timeout = 5;
            raven.hit_count = 2;

            var chest = level.Entity<ResourceMapEntity>("chest", "old-chest", 6, 2.5f, 0, -1);
            LevelBuilder.Sprite(chest, "map/chest");
            var bomb = level.Entity<BombEntity>("bomb", "bomb", 3, 2.5f, 0, -1);
            LevelBuilder.States(bomb, "map/bomb", "map/crater");
            // The bomb's Animator is stored in its animator field, and the bomb starts with
            // isRunning false; its trigger is the chest's GameObject.
            bomb.animator = bomb.gameObject.AddComponent<Animator>();
            bomb.isRunning = false;
            bomb.trigger = chest.gameObject;
            bomb.fxRestore = "fx-flash-big";
        }

        /// <summary>
        /// One of the raven's looks: a sprite with its animator, whose clip ends with the event (if any) that its
        /// handler passes to the raven.
        /// </summary>
        static Animator Part(RavenBird raven, string name, string animEvent = null)
        {
            var part = Player.Build.Object<SpriteRenderer>(name, raven.transform);
            // The sprite path is "characters/" plus the part's name, for example
            // "characters/raven-hit".
            part.sprite = Player.Build.Sprite("characters/" + name);
            part.gameObject.AddComponent<RavenAnimationHandler>().parrent = raven.gameObject;
            // Every part starts inactive, and it is deactivated before its Animator is added.
            part.gameObject.SetActive(false);
            var animator = part.gameObject.AddComponent<Animator>();
            if (animEvent != null)
            {
                // The clip takes the part's name and fires SendAnimEvent with the given string at
                // time 1; for "raven-hit" that string is "hit".
                var clip = new AnimationClip { name = name };
                clip.AddEvent(new AnimationEvent { time = 1f, functionName = "SendAnimEvent", stringParameter = animEvent });
                animator.clips[""] = clip;
            }
            return animator;
        }
    }
}
