/*
 * Builds level 2 on a LevelBuilder: a road of six points, the buildings, characters and pond
 * placed by the road, and finally the food, materials and gold piles, registered by path. Objects
 * that need extra parts get them by hand after level.Entity: state sprites, animators, child
 * sprites, particle trails and the trader's flag.
 */
using System.Linq;
using Assets.Game.Classes;
using GartaLin;
using GartaLin.Classes;
using GartaLin.Components;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// "level2": buildings. The main house, a hut and a storage to build and upgrade, an alchemist with
    /// the foundation its goods land on, a radio tower with its parachute foundation, a trader, a villager,
    /// a boar, a panda with its enclosure and a goldfish pond.
    /// </summary>
    public static class Level2Scene
    {
        public static void Build()
        {
            var level = new LevelBuilder(2);
            // The road runs from p0 to p3 along y = 0, 4 units apart, with each point linked to
            // the one before; p4 branches down from p1 and p5 branches up from p2.
            var p0 = level.Point("p0", 0, 0);
            var p1 = level.Point("p1", 4, 0, p0);
            var p2 = level.Point("p2", 8, 0, p1);
            var p3 = level.Point("p3", 12, 0, p2);
            level.Point("p4", 4, -4, p1);
            level.Point("p5", 8, 4, p2);

            // One worker object is passed to both the main house and the hut.
            var worker = LevelBuilder.Worker("worker", WorkerEntity.eWorkerType.WORKER);
            level.House<MainBuilding>("main-building", "house", -2, 0, 1, worker, 2, 0);
            level.House<LivingBuilding>("hut", "hut", 4, 1.5f, 0, worker, 0, -1.3f);

            var storage = level.Entity<StorageBuilding>("storage", "storage", 8, 1.5f, 0, -1.3f);
            // The storage gets three state sprites, in the order storage-0, storage-1, storage-2.
            LevelBuilder.States(storage, "buildings/storage-0", "buildings/storage-1", "buildings/storage-2");

            level.Alchemist(12, 1.5f, -1.3f, 13.5f);

            var radio = level.Entity<RadioTower>("radio", "radio", 4, -5.5f, 0, 1.3f);
            LevelBuilder.States(radio, "buildings/radio-0", "buildings/radio-1", "buildings/radio-2");
            var drop = level.Entity<RadioTowerFoundation>("radio-foundation", "foundation", 2, -5, 0, 1);
            drop.tag = "Foundation";
            // The foundation keeps the "Foundation" tag but loses its BoxCollider2D, if it has
            // one.
            Object.Destroy(drop.GetComponent<BoxCollider2D>());
            // The parachute is a child of the foundation with its own sprite and Animator.
            drop.parachute = Player.Build.Object("parachute", drop.transform);
            drop.parachute.AddComponent<SpriteRenderer>().sprite = Player.Build.Sprite("map/parachute");
            drop.parachute.AddComponent<Animator>();

            var trader = level.Entity<TraderEntity>("trader", "trader", 8, 5.5f, 0, -1.3f);
            LevelBuilder.Sprite(trader, "characters/trader");
            trader.gameObject.AddComponent<Animator>();
            trader.interactAnimationName = "trade";
            trader.flagComponent = Flag(trader.transform);

            var villager = level.Entity<NPCCharacterEntity>("villager", "villager", 12, -1.5f, 0, 1.3f);
            LevelBuilder.Sprite(villager, "characters/villager");

            var boar = level.Entity<BaseEnemy>("boar", "boar", 6, -4, -1, 0);
            LevelBuilder.Sprite(boar, "characters/boar");
            boar.gameObject.AddComponent<Animator>();

            var home = level.Entity<PandaHome>("panda-home", "pandahome", 0, -3, 1, 0);
            LevelBuilder.Sprite(home, "map/panda-home");
            Player.Build.Object<SpriteRenderer>("panda1", home.transform).sprite = Player.Build.Sprite("characters/panda");
            var panda = level.Entity<PandaEntity>("panda", "panda", 9.5f, 2.5f, -1.5f, 1.5f);
            LevelBuilder.Sprite(panda, "characters/panda");
            panda.gameObject.AddComponent<Animator>();

            var fish = level.Entity<GoldFishEntity>("goldfish", "goldfish", 1, 2, 0, -2);
            // The goldfish is given two child objects, "fish" as its open state and "pond" as its
            // closed state, plus a particle trail.
            fish.openState = Player.Build.Object<SpriteRenderer>("fish", fish.transform).gameObject;
            fish.openState.GetComponent<SpriteRenderer>().sprite = Player.Build.Sprite("map/goldfish");
            fish.closeState = Player.Build.Object<SpriteRenderer>("pond", fish.transform).gameObject;
            fish.closeState.GetComponent<SpriteRenderer>().sprite = Player.Build.Sprite("map/pond");
            fish.trail = Player.Build.Object<FXEntity>("fish-trail", fish.transform);
            fish.trail.gameObject.AddComponent<ParticleSystem>();

            // Registers six piles: "SimpleResources/food", "SimpleResources/food_middle" and the
            // same two for materials and gold, each built by Level1Scene.Pile from the same name.
            foreach (var type in new[] { "food", "materials", "gold" })
            {
                foreach (var size in new[] { "", "_middle" })
                {
                    Resources.Add("SimpleResources/" + type + size, Level1Scene.Pile(type + size));
                }
            }
        }

        /// <summary>The trader's flags: one resource for one, and two for one.</summary>
        static TraderFlagComponent Flag(Transform trader)
        {
            // The flag hangs under the trader and holds a small flag and a big flag, each with
            // child SpriteRenderers named as slots.
            var flag = Player.Build.Object<TraderFlagComponent>("flag", trader);
            // The resource sprites are kept in the order food, materials, gold, each loaded from
            // "Icons/SimpleResources/<name>".
            flag.resourceSprites = new[] { "food", "materials", "gold" }.Select(n => Player.Build.Sprite("Icons/SimpleResources/" + n)).ToArray();
            flag.smallFlag = Player.Build.Object("small-flag", flag.transform);
            flag.bigFlag = Player.Build.Object("big-flag", flag.transform);
            // The small flag gets one requare slot and one produce slot; the big flag gets two
            // requare slots and one produce slot.
            foreach (var name in new[] { "requare_0", "produce_0" }) Player.Build.Object<SpriteRenderer>(name, flag.smallFlag.transform);
            foreach (var name in new[] { "requare_0", "requare_1", "produce_0" }) Player.Build.Object<SpriteRenderer>(name, flag.bigFlag.transform);
            return flag;
        }
    }
}
