using GartaLin;
using uFrame.Kernel;
using Xunit;

namespace Tests
{
    /// <summary>Level 2 (and the hero's cart in level 3): buildings and the task objects around them.</summary>
    public class BuildingTests
    {
        [Fact]
        public void BuildingsAreBuiltUpgradedCancelledAndRefused()
        {
            var game = Session.Level(2);
            game.Run("click hut", "wait 1");
            // One second into the build the bar is about a third full. The three seconds that
            // follow are enough for the hut to reach level 1.
            Assert.Contains("fill [image ui/upgrade-bar fill 0.3", game.Look("Kernel/UICanvas/upgrade-bar"));
            game.Run("wait 3");
            Assert.Contains("hut-1", game.Look("hut"));
            Assert.Equal("4", game.Count("materials"));
            // A second click half a second into an upgrade cancels it. The materials come back to
            // 4 and the hut stays at level 1.
            game.Run("click hut", "wait 0.5", "click hut");
            Assert.Equal("4", game.Count("materials"));
            Assert.Contains("hut-1", game.Look("hut"));
            // The second storage level is refused for lack of resources, so the storage stays at
            // level 1.
            game.Run("click storage", "wait 4", "click storage");
            Assert.Contains("header \"Not enough resources\"", game.Look("ui-hint"));
            Assert.Contains("storage-1", game.Look("storage"));
        }

        [Fact]
        public void AHouseGivesAWorkerPerLevel()
        {
            var game = Session.Level(2);
            game.Run("click hut", "wait 4");
            // Each finished hut level enables one more worker slot: slot0 after the first level,
            // slot1 after the second.
            Assert.Contains("slot0\n    enabled", game.Look("hut"));
            game.Run("click hut", "wait 4");
            Assert.Contains("slot1\n    enabled", game.Look("hut"));
            // Three workers in all, two of them from the hut's two levels.
            Assert.Equal(3, uFrameKernel.Container.Resolve<WorkerManager>().GetAllWorkers().Count);
        }

        [Fact]
        public void TheHerosCartDrivesToTheExitAtTheWin()
        {
            var game = Session.Level(3);
            Assert.Contains("cart at (4, 1)", game.Look("cart"));
            // The win sets the cart moving. Twelve seconds is enough for it to get from (4, 1) to
            // (8, 0).
            game.Run("win", "wait 12");
            Assert.Contains("cart at (8, 0)", game.Look("cart"));
        }

        [Fact]
        public void AStorageRaisesTheLimit()
        {
            var game = Session.Level(2);
            // maxresources fills the stock to its limit. That is 10 here and 15 after one storage
            // level, so a storage level adds 5.
            game.Run("maxresources");
            Assert.Equal("10", game.Count("food"));
            game.Run("click storage", "wait 4", "maxresources");
            Assert.Equal("15", game.Count("food"));
        }

        [Fact]
        public void TheAlchemistMakesGoldForItsPrice()
        {
            var game = Session.Level(2);
            game.Run("click alchemist", "wait 4");
            Assert.Contains("order [button] [image]", game.Look("Kernel/UICanvas/ui-alchemy"));
            // The order takes its food price at once, leaving 1. The gold comes as a pickup that
            // must be clicked and fetched before the count reaches 4.
            game.Run("press Kernel/UICanvas/ui-alchemy/order", "wait 5");
            Assert.Equal("1", game.Count("food"));
            game.Run("click gold(Clone)", "wait 14");
            Assert.Equal("4", game.Count("gold"));
            // After one order the alchemist's button stays disabled.
            Assert.Contains("order [button, disabled]", game.Look("Kernel/UICanvas/ui-alchemy"));
        }

        [Fact]
        public void TheRadioTowerOrdersADropByParachute()
        {
            var game = Session.Level(2);
            game.Run("click radio", "wait 4");
            Assert.Contains("wood [button]", game.Look("Kernel/UICanvas/ui-radio"));
            game.Run("press Kernel/UICanvas/ui-radio/wood", "wait 2");
            // The ordered wood falls as a parachute at the foundation. The dropped crate must be
            // clicked and fetched before the materials reach 6.
            Assert.Contains("parachute [sprite map/parachute]", game.Look("radio-foundation"));
            game.Run("click materials_middle(Clone)", "wait 10");
            Assert.Equal("6", game.Count("materials"));
        }

        [Fact]
        public void TradersVillagersBoarsPandasAndTheGoldfish()
        {
            var game = Session.Level(2);
            // The trader asks for food first. One trade leaves 1 food and 3 gold.
            Assert.Contains("requare_0 [sprite Icons/SimpleResources/food]", game.Look("trader"));
            game.Run("click trader", "wait 11");
            Assert.Equal("1", game.Count("food"));
            Assert.Equal("3", game.Count("gold"));
            game.Run("hover boar", "hover trader");
            // The requirement is drawn in red when the stock is short of it.
            Assert.Contains("count \"3\" (red)", game.Look("ui-hint/require"));
            game.Run("click villager", "wait 11", "click villager", "wait 1");
            Assert.Equal("9", game.Count("materials"));
            // Once both villager jobs are done, no task marker is left behind.
            Assert.DoesNotContain("task-marker", game.Look("Kernel/Originals"));
            game.Run("click boar", "wait 8", "click panda", "wait 14");
            Assert.Equal("4", game.Count("food"));
            Assert.Contains("panda1 [sprite characters/panda]", game.Look("panda-home"));
            game.Run("wait 4", "hover goldfish");
            Assert.Contains("header \"Goldfish\"", game.Look("ui-hint"));
            game.Run("click goldfish", "wait 2");
            Assert.Contains("fill-bar [image ui/spell-fill", game.Look("Kernel/UICanvas/ui-spell-panel"));
        }
    }
}
