using Xunit;

namespace Tests
{
    public class BootTests
    {
        [Fact]
        public void FirstRunBootsToTheMainMenuWithTheProfileCreationWindow()
        {
            // With no saves there is no profile yet, so the creation window must open and the
            // preloader must already be gone.
            var game = new Session();
            game.Run("wait 3");
            var screen = game.Look();
            Assert.Contains("[mainmenu]", screen);
            Assert.Contains("play [button]", screen);
            Assert.Contains("ui-profile-create-window", screen);
            Assert.Contains("\"Enter your name\"", screen);
            Assert.DoesNotContain("preloader-panel", screen);
            Assert.DoesNotContain("Exception", game.Output);
        }
    }
}
