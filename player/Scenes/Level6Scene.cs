using GartaLin;
using GartaLin.Classes;
using GartaLin.Classes.Animals;
using GartaLin.Components;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// "level6", the village: three workers on the main road, and the villagers who go their own ways on
    /// their own paths: a digger who clears a boulder by himself, a helper who waits by a rock for the bell, a girl who
    /// fetches a basket behind that rock, a hen that runs to the coop once her cage is open, a ghost that patrols until
    /// the lantern is taken, a villager who builds a bridge when the well is worked, and a traveller who comes home once
    /// the dead wood is off the road (the level's goal). Around them
    /// a cow, a goat, a stork, a bubbling bog and a signpost that catches the eye.
    /// </summary>
    public static class Level6Scene
    {
        static LevelBuilder level;

        public static void Build()
        {
            level = new LevelBuilder(6);
            var p0 = level.Point("p0", 0, 0);
            var p1 = level.Point("p1", 3, 0, p0);
            var p2 = level.Point("p2", 6, 0, p1);
            var p3 = level.Point("p3", 9, 0, p2);
            var p4 = level.Point("p4", 12, 0, p3);
            var p5 = level.Point("p5", 15, 0, p4);
            level.Point("p6", 18, 0, p5);

            level.House<MainBuilding>("main-building", "house", -2, 0, 3, LevelBuilder.Worker("worker", WorkerEntity.eWorkerType.WORKER), 2, 0);

            var bell = Thing("village-bell", 3, -1.5f, 0, 0.8f);
            var cage = Thing("cage", 6, -1.5f, 0, 0.8f);
            var lantern = Thing("lantern", 9, -1.5f, 0, 0.8f);
            var well = Thing("well", 12, -1.5f, 0, 0.8f);
            LevelBuilder.Blocks(Thing("deadwood", 15, 1, -2, -1), p5);

            // the digger clears the boulder on his path by himself
            var b0 = level.Point("b0", 0, 6);
            var b1 = level.Point("b1", 3, 6, b0);
            level.Point("b2", 6, 6, b1);
            LevelBuilder.Blocks(Thing("boulder", 3, 6.8f, 0, -0.8f), b1);
            Character<CharacterPathCleaner>("digger", 0, 6).targets = new[] { Mark("quarry", 6, 6.5f) };

            // the helper waits by the rock until the bell is rung; the girl waits for the way to the basket
            var c0 = level.Point("c0", 0, -6);
            var c1 = level.Point("c1", 3, -6, c0);
            var c2 = level.Point("c2", 6, -6, c1);
            level.Point("c3", 9, -6, c2);
            LevelBuilder.Blocks(Thing("rock", 3, -6.8f, 0, 0.8f), c1);
            var helper = Character<CharacterPathCleanerByMessage>("helper", 7, -6);
            helper.targets = new[] { Mark("field", 0, -5.2f) };
            helper.skipTriggers = new[] { bell.gameObject };
            var girl = Character<CharacterPathTakeAndFollower>("girl", 9, -6);
            girl.interactionTarget = Thing("basket", 1, -6.8f, 0, 0.8f).gameObject;
            girl.targets = new[] { Mark("cottage", 9, -6.8f) };

            // the hen runs along the fence to the coop once her cage is open
            var d0 = level.Point("d0", 9, 4);
            var d1 = level.Point("d1", 12, 4, d0);
            level.Point("d2", 15, 4, d1);
            var hen = Character<CharacterPathRunaway>("hen", 9, 4);
            hen.targets = new[] { Mark("fence", 12, 4.5f), Mark("coop", 15, 4.5f) };
            hen.trigger = cage.gameObject;

            // the ghost patrols the graveyard until the lantern is taken
            var g0 = level.Point("g0", 12, 9);
            var g1 = level.Point("g1", 15, 9, g0);
            level.Point("g2", 18, 9, g1);
            var ghost = Character<CharacterPatrolRunaway>("ghost", 15, 9);
            ghost.patrolTargets = new[] { Mark("grave1", 12, 9.5f), Mark("grave2", 18, 9.5f) };
            ghost.exitTarget = Mark("crypt", 15, 9.5f);
            ghost.trigger = lantern.gameObject;
            ghost.patrolTimeout = 3;

            // the villager builds the bridge when the well is worked
            var bridge = Mark("bridge", 3, 2);
            bridge.SetActive(false);
            var villager = Character<CharacterSpawner>("villager", 13, 2);
            villager.triggerTarget = well;
            villager.activationTarget = bridge;
            villager.exitTarget = Mark("village", 13, 3);
            villager.useGatheringAnimation = true;

            // the traveller comes home when the dead wood is off the road
            var traveller = Character<CharacterPathFollower>("traveller", 18, 0);
            traveller.targets = new[] { Mark("inn", 6, 2) };
            traveller.questEventOnFinish = "traveller_home";

            // creatures and sights
            Character<BaseAnimal>("cow", -5, 6);
            var goat = Character<MoveableAnimal>("goat", -5, 9);
            goat.width = 4;
            goat.height = 2;
            Character<BaseBird>("stork", -5, 12);
            var bubble = Player.Build.Object<LavaBubbleAnimation>("bubble", level.root);
            bubble.transform.position = new Vector3(-6, 3, 0);
            LevelBuilder.Sprite(bubble, "map/bog-bubble");
            bubble.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            bubble.gameObject.AddComponent<Animator>();
            bubble.idleTimeoutMin = 8;
            bubble.idleTimeoutMax = 10;
            var signpost = Mark("signpost", -6, -2);
            signpost.AddComponent<Highlighter>();
            signpost.AddComponent<AccidentallyHighlight>();
        }

        /// <summary>A map object that workers work on.</summary>
        static ResourceMapEntity Thing(string name, float x, float y, float entryX, float entryY)
        {
            var thing = level.Entity<ResourceMapEntity>(name, name, x, y, entryX, entryY);
            LevelBuilder.Sprite(thing, "map/" + name);
            return thing;
        }

        /// <summary>A character with its sprite and animator; it walks from where it stands (no entry point of its own).</summary>
        static T Character<T>(string name, float x, float y) where T : CharacterEntity
        {
            var character = level.Entity<T>(name, name, x, y, 0, 0);
            LevelBuilder.Sprite(character, "characters/" + name);
            character.gameObject.AddComponent<Animator>();
            character.gameObject.AddComponent<Mover>().speed = 2;
            return character;
        }

        /// <summary>A place on the map with its picture: a target, a seat, a sight.</summary>
        static GameObject Mark(string name, float x, float y, Transform parent = null)
        {
            var mark = Player.Build.Object(name, parent ?? level.root, x, y);
            LevelBuilder.Sprite(mark.transform, "map/" + name);
            return mark;
        }
    }
}
