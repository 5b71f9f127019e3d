/*
 * Tests scripted parts of levels 7, 22 and 25. It covers cutscenes with their bars, the exits at
 * the win, a dialogue that leads into a cutscene, the tutorial overlay and the level guide. Each
 * test starts from Session.Level with the level already started. The tutorial test resolves
 * NewTutorialService from uFrameKernel's container and shows tutorials directly.
 */
using GartaLin.Classes;
using GartaLin.Services;
using uFrame.Kernel;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Levels 7, 22 and 25: cutscenes, dialogues, the tutorial overlay and the level guide.</summary>
    public class ScenesTests
    {
        [Fact]
        public void ACutsceneTakesTheHeroesDownTheMineAndTheWagonAwayAtTheWin()
        {
            var game = Session.Level(25);
            // The top cutscene bar sits at y 100 while hidden and moves to y 0 while a cutscene
            // plays.
            Assert.Contains("at (0, 100)", game.Look("cutscene-top"));
            game.Run("click bush", "wait 6");
            Assert.Contains("at (0, 0)", game.Look("cutscene-top"));
            Assert.Contains("aurika [sprite characters/aurika]", game.Look("root"));
            game.Run("click bush", "wait 6");
            // After the second bush the resources panel shows 2 food, and the heroes have become
            // wagon sprites.
            Assert.Equal("2", game.Count("food"));
            var root = game.Look("root");
            Assert.DoesNotContain("hero", root);
            Assert.Contains("alicia [sprite map/vagon-alicia]", root);
            Assert.Contains("aurika [sprite map/vagon-aurika]", root);
            Assert.Contains("at (0, 100)", game.Look("cutscene-top"));
            game.Run("wait 8");
            // Eight seconds later the wagon has moved past x 12.
            Assert.True(GameObject.Find("vagon").transform.position.x > 12);
            // Closing the achievements window reveals the win panel.
            game.Run("press ui-achievements/close", "wait 1");
            Assert.Contains("header \"Level complete!\"", game.Look("ui-win-panel"));
        }

        [Fact]
        public void TheDeerSledgeTakesTheHeroesAwayAtTheWin()
        {
            var game = Session.Level(22);
            // After the win and 10 seconds, the heroes and the deer have been replaced by the
            // sledge, which has moved past x 10.
            game.Run("win", "wait 10");
            var root = game.Look("root");
            Assert.DoesNotContain("hero", root);
            Assert.DoesNotContain("aurika", root);
            Assert.DoesNotContain("deer [sprite map/deer]", root);
            Assert.Contains("deer-sledge [sprite map/deer-sledge]", root);
            Assert.True(GameObject.Find("deer-sledge").transform.position.x > 10);
        }

        [Fact]
        public void ADialogueIsClickedThroughAndItsEndStartsThePortalCutscene()
        {
            var game = Session.Level(7);
            game.Run("click bush", "wait 6");
            Assert.Contains("Text \"Berries! Now I have the strength for the road.\"", game.Look("dialogues-panel"));
            game.Run("click main-building");
            Assert.Contains("Image [image Icons/Dialogues/hero]", game.Look("dialogues-panel"));
            // Each click on a bubble moves the dialogue on. Its last line closes the panel, which
            // starts the portal cutscene.
            game.Run("click dialogue0");
            var bubble = game.Look("dialogues-panel");
            Assert.Contains("dialogue1 [image]", bubble);
            Assert.Contains("Text \"Where are you going, master?\"", bubble);
            game.Run("click dialogue1", "click dialogue0", "wait 1");
            // Look prints the name on its first line, so the second line holds "no object
            // dialogues-panel".
            Assert.Equal("no object dialogues-panel", game.Look("dialogues-panel").Split('\n')[1].Trim());
            Assert.Contains("at (0, 0)", game.Look("cutscene-top"));
            game.Run("wait 4");
            Assert.DoesNotContain("hero", game.Look("root"));
            game.Run("wait 8", "press ui-achievements/close", "wait 1");
            Assert.Contains("header \"Level complete!\"", game.Look("ui-win-panel"));
        }

        [Fact]
        public void TheTutorialWaitsForTheClickOnItsTarget()
        {
            var game = Session.Level(7);
            var tutorial = uFrameKernel.Container.Resolve<NewTutorialService>();
            // An OBJECT tutorial on the bush, with the text key tutorial.bush; it waits for a
            // click on that bush.
            tutorial.ShowTutorial(new TutorialTargetResourceMapEntity(GameObject.Find("bush").GetComponent<ResourceMapEntity>(), "tutorial.bush"), NewTutorialService.eTutorialType.OBJECT);
            game.Run("wait 1");
            Assert.Contains("Text \"Click the bush to gather berries\"", game.Look("ui-tutorial"));
            var originals = game.Look("Kernel/Originals");
            Assert.Contains("tutorial-hole [sprite ui/hole]", originals);
            Assert.Contains("tutorial-black-screen [sprite ui/black alpha 0.60]", originals);
            // A click elsewhere, on the portal, leaves the tutorial open.
            game.Run("click portal", "wait 1");
            Assert.Contains("Click the bush", game.Look("ui-tutorial"));
            game.Run("click bush", "wait 1");
            Assert.Contains("no object ui-tutorial", game.Look("ui-tutorial"));
            Assert.DoesNotContain("tutorial-hole", game.Look("Kernel/Originals"));
            // Clicking the bush closes the tutorial and sends a worker, so the main building shows
            // its worker-away sprite.
            Assert.Contains("disabled [sprite ui/worker-away]", game.Look("main-building"));
            // An ANYKEY tutorial closes on a click anywhere.
            tutorial.ShowTutorial(new TutorialTargetPosition(Vector3.one, Vector3.zero, "tutorial.start"), NewTutorialService.eTutorialType.ANYKEY);
            Assert.Contains("Click anywhere to begin", game.Look("ui-tutorial"));
            game.Run("click portal");
            Assert.Contains("no object ui-tutorial", game.Look("ui-tutorial"));
        }

        [Fact]
        public void TheGuideShowsTheLevelsPagesByTabs()
        {
            var game = Session.Level(7);
            game.Run("press guide-help/help");
            var guide = game.Look("ui-guide");
            Assert.Contains("image [image guides/level7-roads]", guide);
            Assert.Contains("header \"The old portal\"", guide);
            Assert.Contains("description \"Workers walk along the roads. Click an object to send a worker there.\"", guide);
            // The current page's tab is disabled.
            Assert.Contains("page0 [button, disabled]", guide);
            Assert.DoesNotContain("page2", guide);
            // Pressing page3 switches the image and disables that tab.
            game.Run("press ui-guide/page3");
            guide = game.Look("ui-guide");
            Assert.Contains("image [image guides/level7-portal]", guide);
            Assert.Contains("page3 [button, disabled]", guide);
            game.Run("press ui-guide/close");
            Assert.Contains("no object ui-guide", game.Look("ui-guide"));
            // Level 22 has no guide button.
            game = Session.Level(22);
            Assert.Contains("no object guide-help", game.Look("guide-help"));
        }
    }
}
