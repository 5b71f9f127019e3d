/*
 * Checks the work loop of levels 1 and 9. A click on a map object spends its cost from the
 * resources and queues a task for the worker, who goes there, works and returns with the yield.
 * State is read both from the scene dump and from services resolved from the uFrame kernel
 * container, so the panel's counts can be set beside the managers behind them. Refused orders,
 * queue order, cancelling with a refund and the resource limit are each checked on a freshly
 * started level.
 */
using GartaLin;
using uFrame.Kernel;
using Xunit;

namespace Tests
{
    /// <summary>Levels 1 and 9: ordering work on map objects, and what the workers do with it.</summary>
    public class LevelWorkTests
    {
        [Fact]
        public void TheLevelStartsWithItsConfigRoadsAndWorker()
        {
            var game = Session.Level(1);
            // The panel shows one food while the resource manager holds 0.25, so the panel count
            // and the stored amount are different numbers.
            Assert.Equal("1", game.Count("food"));
            Assert.Equal(0.25f, uFrameKernel.Container.Resolve<ResourceManager>().GetResourceAmount(Resource.eType.FOOD));
            Assert.True(uFrameKernel.Container.Resolve<PathService>().IsReady());
            Assert.Single(uFrameKernel.Container.Resolve<WorkerManager>().GetAllWorkers());
            Assert.Contains("enabled [sprite ui/worker-home]", game.Look("main-building"));
        }

        [Fact]
        public void AWorkerGathersWhatWasOrdered()
        {
            var game = Session.Level(1);
            game.Run("click bush", "wait 0.5");
            // Half a second after the order, the worker has left home and a task marker is set.
            Assert.Contains("disabled [sprite ui/worker-away]", game.Look("main-building"));
            Assert.Contains("task-marker", game.Look("Kernel/Originals"));
            game.Run("wait 7");
            // Seven more seconds cover the trip and the work. Food rises from one to three, and
            // the bush loses its full sprite.
            Assert.Equal("3", game.Count("food"));
            Assert.DoesNotContain("bush [sprite map/bush]", game.Look("bush"));
            Assert.Contains("enabled [sprite ui/worker-home]", game.Look("main-building"));
        }

        [Fact]
        public void ATaskWaitsItsTurnAndIsCancelledWithARefund()
        {
            var game = Session.Level(1);
            // The stones order waits behind the bush with queue index 1, and the two orders
            // together use up the one food.
            game.Run("click bush", "click stones");
            Assert.Contains("index \"1\"", game.Look("Kernel/Originals"));
            Assert.Equal("0", game.Count("food"));
            // Clicking a queued object again cancels it and refunds its food. A right click undoes
            // a fresh order the same way and leaves no queue index.
            game.Run("wait 0.5", "click stones");
            Assert.Equal("1", game.Count("food"));
            game.Run("click stones", "rclick stones");
            Assert.Equal("1", game.Count("food"));
            Assert.DoesNotContain("index", game.Look("Kernel/Originals"));
        }

        [Fact]
        public void OrdersWithoutResourcesOrWayAreRefused()
        {
            var game = Session.Level(1);
            // The log costs more than the single food in stock, shown as a red count. The gold has
            // no road yet. Five seconds later, neither refused order has spent or earned anything.
            game.Run("click log");
            var hint = game.Look("ui-hint");
            Assert.Contains("header \"Not enough resources\"", hint);
            Assert.Contains("count \"1\" (red)", hint);
            game.Run("click gold");
            Assert.Contains("header \"There is no way there\"", game.Look("ui-hint"));
            game.Run("wait 5");
            Assert.Equal("1", game.Count("food"));
            Assert.Equal("0", game.Count("gold"));
        }

        [Fact]
        public void ClearingTheLogOpensTheRoadToTheGold()
        {
            var game = Session.Level(1);
            // The stones' yield pays for the log. The first log order only shrinks the log, and a
            // second one clears it, which lets the worker reach the gold.
            game.Run("click stones", "wait 11", "click log", "click gold", "wait 6");
            Assert.Contains("log-small", game.Look("log"));
            game.Run("click log", "wait 15");
            Assert.Equal("2", game.Count("gold"));
            Assert.DoesNotContain("log", game.Look("root"));
        }

        [Fact]
        public void TheInteractButtonOrdersTheWorkAndShowsWhenItCannot()
        {
            var game = Session.Level(9);
            // The button is found under the canvas by its clone name. Pressing it orders the work,
            // switches the button to its disabled look and sets a task marker.
            const string button = "Kernel/UICanvas/interact-button(Clone)";
            Assert.Contains("interact-button(Clone) [button] [image ui/interact] at (9, -1.5)", game.Look(button));
            game.Run("press " + button);
            Assert.Contains("[button, disabled] [image ui/interact-disabled]", game.Look(button));
            Assert.Contains("task-marker", game.Look("Kernel/Originals"));
            Assert.Empty(UnityEngine.Engine.Errors);
        }

        [Fact]
        public void AWorkerRidesTheBoatAcrossTheRiverAndBack()
        {
            var game = Session.Level(9);
            game.Run("click fish", "wait 1.2");
            // 1.2 seconds after the order the worker is a child of the boat, so it moves with it.
            // 2.5 seconds later it stands at x 9 working, off the boat.
            Assert.Contains("\n  worker(Clone)", game.Look("boat"));
            game.Run("wait 2.5");
            Assert.Contains("worker(Clone) [sprite characters/worker] [anim action] at (9,", game.Look("root"));
            game.Run("wait 7");
            Assert.Equal("2", game.Count("food"));
        }

        [Fact]
        public void TheBushRegrowsAndTheRepairedLadderLeadsToTheMine()
        {
            var game = Session.Level(1);
            game.Run("click bush", "wait 3");
            // While the bush is picked, a progress bar shows on the canvas.
            Assert.Contains("simple-bar", game.Look("Kernel/UICanvas"));
            // By the time the ladder is repaired the bush has its full sprite again. The mine's
            // hint then shows a count of two in its stack.
            game.Run("wait 4", "click stones", "wait 10", "click ladder", "wait 7");
            Assert.Contains("ladder [sprite map/ladder]", game.Look("ladder"));
            Assert.Contains("bush [sprite map/bush]", game.Look("bush"));
            game.Run("hover mine");
            Assert.Contains("count \"2\"", game.Look("ui-hint/stack"));
            game.Run("click mine", "wait 12");
            Assert.Equal("2", game.Count("materials"));
            // The dog pile leaves a large food object in the scene.
            game.Run("click dog-pile", "wait 12");
            Assert.Contains("food_big(Clone)", game.Look("root"));
        }

        [Fact]
        public void LidCoinSwordAndFireDoWhatTheirCodeSays()
        {
            var game = Session.Level(1);
            // While closed, the crate takes no order. Only after the lid is taken off do the crate
            // and the coin yield their two gold and leave the scene.
            game.Run("click crate", "wait 1");
            Assert.DoesNotContain("task-marker", game.Look("Kernel/Originals"));
            game.Run("click sword", "wait 2.5");
            Assert.Contains("sword-pulled", game.Look("sword"));
            game.Run("wait 3", "click fire", "wait 8");
            Assert.DoesNotContain("fire", game.Look("root"));
            game.Run("click crate-lid", "wait 4", "click crate", "wait 5", "click coin", "wait 4");
            Assert.Equal("2", game.Count("gold"));
            var root = game.Look("root");
            Assert.DoesNotContain("crate", root);
            Assert.DoesNotContain("coin", root);
        }

        [Fact]
        public void HoverShowsTheHintAndOutline()
        {
            var game = Session.Level(1);
            // The arrow to the main building is present from the start, before any hover.
            Assert.Contains("arrow-main-building", game.Look("Kernel/Originals"));
            game.Run("hover bush");
            Assert.Contains("header \"Berry bush\"", game.Look("ui-hint"));
            Assert.Contains("outline-hint [sprite outline/medium-normal]", game.Look("Kernel/Originals"));
            game.Run("hover stones");
            Assert.Contains("header \"Stones\"", game.Look("ui-hint"));
        }

        [Fact]
        public void TheResourcesPanelStopsAtTheLimit()
        {
            var game = Session.Level(1);
            // One harvest takes food from one to three. The second would make five, but the panel
            // stops at four.
            game.Run("click bush", "wait 16", "click bush", "wait 7");
            Assert.Equal("4", game.Count("food"));
        }
    }
}
