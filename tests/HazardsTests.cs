/*
 * Plays levels 4, 5 and 6 for set stretches of game time and checks, through the scene dumps that
 * Look returns, how each hazard acts on its own and how a click stops or starts it. The assertions
 * read sprite names, animation names and positions from the dump. They therefore depend on the
 * exact waits in the Run strings: a shorter wait can check before an event has begun. Some tests
 * start a second level partway through, so a different branch can be checked from the same
 * starting point.
 */
using Xunit;

namespace Tests
{
    /// <summary>Levels 4-6: the thief, the raven, the bomb, fire and ice, the storm, the wolf, the animals and the villagers.</summary>
    public class HazardsTests
    {
        [Fact]
        public void TheThiefStealsFromTheRoadAndAClickScaresHimHome()
        {
            var game = Session.Level(4);
            // After twelve seconds the thief has taken the sack from the road and stands at (12,
            // 3) with the bag animation.
            game.Run("wait 12");
            Assert.DoesNotContain("sack", game.Look("root"));
            Assert.Contains("thief [sprite characters/thief] [anim have_bag 1] at (12, 3)", game.Look("thief"));
            // Thirteen seconds later he has left that spot. A click then sends him back to it
            // without the bag, and planks appear in the scene.
            game.Run("wait 13");
            Assert.DoesNotContain("at (12, 3)", game.Look("thief"));
            game.Run("click thief", "wait 3");
            Assert.Contains("thief [sprite characters/thief] at (12, 3)", game.Look("thief"));
            Assert.Contains("planks [sprite map/planks]", game.Look("root"));
        }

        [Fact]
        public void TheRavenStealsTheBerriesUnlessItIsHitOftenEnough()
        {
            var game = Session.Level(4);
            // At 10.5 seconds the raven has landed by the berries. Hovering the berries while it
            // sits there shows no hint.
            game.Run("wait 10.5");
            Assert.Contains("raven at (4, -1.5)\n  raven-land", game.Look("raven"));
            game.Run("hover berries");
            Assert.DoesNotContain("Berry bush", game.Look("ui-hint"));
            // Left alone for seven more seconds, the raven empties the bush and flies off.
            game.Run("wait 7");
            Assert.Contains("berries-empty [sprite map/berries-empty]", game.Look("berries"));
            Assert.Contains("raven-fly", game.Look("raven"));

            // A fresh level checks the other branch. One hit only shows the hit sprite and the
            // feathers. A second hit 1.5 seconds later drives the raven away and leaves the
            // berries.
            game = Session.Level(4);
            game.Run("wait 12", "click raven");
            Assert.Contains("raven-hit [sprite characters/raven-hit]", game.Look("raven"));
            Assert.Contains("fx-feathers [particles]", game.Look("Kernel/Originals"));
            game.Run("wait 1.5", "click raven", "wait 2");
            Assert.Contains("raven-fly", game.Look("raven"));
            Assert.Contains("berries [sprite map/berries]", game.Look("berries"));
        }

        [Fact]
        public void OpeningTheChestStartsTheBombAndAWorkerDefusesIt()
        {
            var game = Session.Level(4);
            // Opening the chest arms the bomb, and a bar on the canvas shows its countdown.
            game.Run("click chest", "wait 5");
            Assert.Contains("simple-bar", game.Look("Kernel/UICanvas"));
            // A worker ordered to the bomb in time removes it from the scene.
            game.Run("click bomb", "wait 9");
            Assert.DoesNotContain("bomb", game.Look("root"));
        }

        [Fact]
        public void ABombLeftAloneExplodesIntoACrater()
        {
            var game = Session.Level(4);
            // The order is cancelled by a right click a second later, so no worker reaches the
            // bomb. Fifteen seconds on, the bomb object carries the crater sprite.
            game.Run("click chest", "wait 5", "click bomb", "wait 1", "rclick bomb", "wait 15");
            Assert.Contains("crater [sprite map/crater]", game.Look("bomb"));
        }

        [Fact]
        public void TheBonfireMeltsTheIceAndTheLockedThingsOpenInTurn()
        {
            var game = Session.Level(5);
            // While the ice holds, clicks on the frozen gold and the sled set no task marker.
            game.Run("click frozen-gold", "click sled", "wait 1");
            Assert.DoesNotContain("task-marker", game.Look("Kernel/Originals"));
            // Lighting the bonfire melts the ice. After that the snowdrift, the sled and the
            // frozen gold can be worked, in that order.
            game.Run("click bonfire", "wait 5");
            var root = game.Look("root");
            Assert.Contains("bonfire-lit", root);
            Assert.DoesNotContain("ice [sprite", root);
            game.Run("click snowdrift", "wait 5", "click sled", "click frozen-gold", "wait 12");
            root = game.Look("root");
            // Both the gold and the sled are gone from the scene, and their yields are counted as
            // two gold and two materials.
            Assert.DoesNotContain("gold", root);
            Assert.DoesNotContain("sled", root);
            Assert.Equal("2", game.Count("gold"));
            Assert.Equal("2", game.Count("materials"));
            // The gate shows cracked five seconds after the order and frozen again nine seconds
            // later.
            game.Run("click gate", "wait 5");
            Assert.Contains("gate-cracked", game.Look("gate"));
            game.Run("wait 9");
            Assert.Contains("gate-frozen", game.Look("gate"));
        }

        [Fact]
        public void TheSnowStormBlowsForItsTimeOnItsLevel()
        {
            var game = Session.Level(5);
            // The storm is checked on both sides of its start, between twelve and sixteen seconds,
            // and again ten seconds later, when it has stopped.
            game.Run("wait 12");
            Assert.DoesNotContain("fx-blizzard-storm", game.Look("Kernel/Originals"));
            game.Run("wait 4");
            Assert.Contains("fx-blizzard-storm [particles]", game.Look("Kernel/Originals"));
            game.Run("wait 10");
            Assert.DoesNotContain("fx-blizzard-storm", game.Look("Kernel/Originals"));
        }

        [Fact]
        public void TheWolfScaresWorkersOffTheFishUntilItIsFed()
        {
            var game = Session.Level(5);
            // By nine seconds the wolf sits at (12, -0.7). A worker sent to the fish is then shown
            // scared, and the wolf plays its scary animation.
            game.Run("wait 9");
            Assert.Contains("at (12, -0.7)", game.Look("wolf"));
            game.Run("click fish", "wait 4");
            Assert.Contains("scared [sprite ui/scared]", game.Look("root"));
            Assert.Contains("[anim scary]", game.Look("wolf"));
            // Clicking the wolf feeds it, and it moves to (14, 2). The fish can then be gathered
            // and leaves the scene.
            game.Run("wait 4", "click wolf", "wait 7");
            Assert.Contains("at (14, 2)", game.Look("wolf"));
            game.Run("click fish", "wait 6");
            Assert.DoesNotContain("fish", game.Look("root"));
        }

        [Fact]
        public void TheAnimalsBirdsAndSightsGoTheirWays()
        {
            var game = Session.Level(6);
            // The cow starts at (-5, 6) and stays there after its click, only playing its idle
            // animation. The goat and the stork are not at the spots checked after eight seconds.
            Assert.Contains("cow [sprite characters/cow] at (-5, 6)", game.Look("cow"));
            game.Run("click cow", "wait 8");
            Assert.Contains("cow [sprite characters/cow] [anim idle] at (-5, 6)", game.Look("cow"));
            Assert.DoesNotContain("at (-5, 9)", game.Look("goat"));
            Assert.DoesNotContain("at (-5, 12)", game.Look("stork"));
            var bubble = "";
            // The bubble's dump is read once a second for fourteen seconds. This catches both its
            // shown state and its fully faded state, with alpha 0.00, in the collected text.
            for (int i = 0; i < 14; i++) bubble += game.Run("wait 1", "look bubble");
            Assert.Contains("bubble [sprite map/bog-bubble]\n", bubble);
            Assert.Contains("bubble [sprite map/bog-bubble alpha 0.00]", bubble);
            Assert.Contains("flashes", game.Look("signpost"));
        }

        [Fact]
        public void TheVillagersGoAboutTheirBusinessAndTheTravellerEndsTheLevel()
        {
            var game = Session.Level(6);
            // At the start the rock is out of reach, so clicking it only shows the no-way hint.
            game.Run("click rock");
            Assert.Contains("header \"There is no way there\"", game.Look("ui-hint"));
            // Five orders are given at once, and ten seconds later all their results are checked
            // in one dump.
            game.Run("click village-bell", "click cage", "click lantern", "click well", "click deadwood", "wait 10");
            var root = game.Look("root");
            Assert.DoesNotContain("boulder", root);
            Assert.Contains("digger [sprite characters/digger] at (6, 6.5)", root);
            Assert.Contains("helper [sprite characters/helper] at (0, -5.2)", root);
            Assert.DoesNotContain("basket", root);
            Assert.Contains("hen [sprite characters/hen] at (15, 4.5)", root);
            Assert.DoesNotContain("ghost", root);
            Assert.Contains("bridge [sprite map/bridge]", root);
            // Twenty more seconds bring the villagers and the traveller to their final places. The
            // achievements window then comes first, and the win panel shows once it is closed.
            game.Run("wait 20");
            root = game.Look("root");
            Assert.Contains("girl [sprite characters/girl] at (9, -6.8)", root);
            Assert.DoesNotContain("villager", root);
            Assert.Contains("traveller [sprite characters/traveller] at (6, 2)", root);
            game.Run("press ui-achievements/close", "wait 1");
            Assert.Contains("header \"Level complete!\"", game.Look("ui-win-panel"));
        }
    }
}
