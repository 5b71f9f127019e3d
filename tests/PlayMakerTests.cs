/*
 * Runs two tests on level 8 that move the level's PlayMaker machines with the game's own clicks
 * and waits. Each test reads the results with look: sounds, particles, positions, removed objects,
 * and the camera's night and light effects.
 */
using Xunit;

namespace Tests
{
    /// <summary>Level 8: the level's PlayMaker machines, moved by the game's events, and the scripted-scene helpers.</summary>
    public class PlayMakerTests
    {
        [Fact]
        public void TheGamesEventsRunTheActionsOfTheMachines()
        {
            var game = Session.Level(8);
            // The bell plays bonus_ready after 2.5 seconds, and its flash appears half a second
            // later.
            game.Run("click bell", "wait 2.5");
            Assert.Contains("[sound bonus_ready]", game.Look("sound-manager"));
            game.Run("wait 0.5");
            Assert.Contains("fx-flash-big [particles]", game.Look("Kernel/Originals"));
            Assert.DoesNotContain("attention", game.Look("Kernel/Originals"));
            // After 12 seconds the villager stands at (9, 3), the shed roof is gone and an
            // attention marker has appeared.
            game.Run("click villager", "wait 12");
            Assert.Contains("at (9, 3)", game.Look("villager"));
            Assert.DoesNotContain("shed-roof", game.Look("root"));
            Assert.Contains("attention", game.Look("Kernel/Originals"));
            game.Run("click villager");
            Assert.Contains("header \"Villager\"", game.Look("ui-hint"));
            // Over 7 seconds the chest opens and its lid goes; 3 seconds later the whole chest is
            // removed.
            game.Run("click chest", "wait 7");
            var chest = game.Look("chest");
            Assert.Contains("chest [sprite map/chest]", chest);
            Assert.DoesNotContain("chest-lid", chest);
            game.Run("wait 3");
            Assert.DoesNotContain("chest", game.Look("root"));
        }

        [Fact]
        public void NightFallsTheLightsComeOutAndTheLightningBlinks()
        {
            var game = Session.Level(8);
            var screen = game.Look();
            Assert.Contains("Main Camera [night 0.80] [light blink]", screen);
            Assert.Contains("oak [sprite map/oak]", screen);
            Assert.DoesNotContain("fireflies", screen);
            game.Run("click bell", "wait 4.5");
            // At 4.5 seconds the fireflies are still fading in. By 1.5 seconds later they are
            // fully shown and the night has eased from 0.80 to 0.60.
            Assert.Contains("fireflies [sprite map/fireflies alpha", game.Look("night-lights"));
            game.Run("wait 1.5");
            screen = game.Look();
            Assert.Contains("Main Camera [night 0.60]", screen);
            Assert.Contains("fireflies [sprite map/fireflies]", screen);
        }
    }
}
