/*
 * Tests the splash, the logos, the promotion feed, sound, translated texts and moving decorations.
 * The feed tests start from the splash through FromSplash, with a FeedServer on the loopback
 * address that answers the feed's host through the WWW_HOSTS variable. Because the download runs
 * in real time while the game advances in steps, Await polls until the result shows. Profile gives
 * the menu a profile that has played, so the play button goes to the map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The splash, the logos, the promotion feed, sound and music, translated texts and decorations.</summary>
    public class PresentationTests
    {
        /// <summary>
        /// A promo document with one game entry; the tests serve it at /promo2.xml.
        /// </summary>
        const string Feed = "<promo><edition>1.0.8</edition><games><game name=\"Alicia 2\" link=\"http://promo.example/alicia2\""
            + " jpegUrl=\"http://promo.example/alicia2.jpg\" pngUrl=\"http://promo.example/alicia2.png\"/></games></promo>";

        [Fact]
        public void TheSplashPlaysItsImagesThenTheMenuAndMapShowTheEditionsLogo()
        {
            // A server with no files answers every request with 404, so the splash and logos are
            // tested without a feed.
            using (new FeedServer())
            {
                var game = FromSplash();
                // One second in, the splash image shows. Ten seconds later the menu's logo is up.
                game.Run("wait 1");
                Assert.Contains("splash [image 1280x800]", game.Look());
                game.Run("wait 10");
                Assert.Contains("logo [image 600x300]", game.Look("ui-canvas"));
                // The profile is made after the menu has loaded, so that play leads to the map.
                Profile();
                game.Run("press main-menu/play", "wait 3");
                Assert.Contains("logo [image 600x300]", game.Look("map/logo"));
            }
        }

        [Fact]
        public void TheFeedsGamesShowTheirPicturesOpenTheirLinksAndAreCached()
        {
            // A 120x90 PNG served as the game's picture; the button later reports that size.
            var picture = new Texture2D(120, 90).EncodeToPNG();
            string saves;
            using (new FeedServer(("/promo2.xml", Encoding.UTF8.GetBytes(Feed)), ("/alicia2.png", picture)))
            {
                var game = FromSplash();
                // The saves folder is kept so that the second run reuses the same folder, where
                // the picture was cached.
                saves = game.Saves;
                Await(game, () => game.Look("more-games").Contains("game1"));
                Assert.Contains("game1 [button] [image 120x90]", game.Look("more-games"));
                game.Run("press more-games/game1");
                Assert.Contains("Application.OpenURL http://promo.example/alicia2", game.Output);
            }
            // This server serves only the feed and not the picture, so the 120x90 image must come
            // from the cache.
            using (new FeedServer(("/promo2.xml", Encoding.UTF8.GetBytes(Feed))))
            {
                var cached = FromSplash(saves);
                Await(cached, () => cached.Look("more-games").Contains("game1"));
                Assert.Contains("game1 [button] [image 120x90]", cached.Look("more-games"));
            }
            // A second game entry whose pictures are not served. It gets no button, so only game1
            // appears.
            var lost = "<game name=\"Lost\" link=\"http://promo.example/lost\" jpegUrl=\"http://promo.example/lost.jpg\" pngUrl=\"http://promo.example/lost.png\"/>";
            using (new FeedServer(("/promo2.xml", Encoding.UTF8.GetBytes(Feed.Replace("<games>", "<games>" + lost))), ("/alicia2.png", picture)))
            {
                var game = FromSplash();
                Await(game, () => game.Look("more-games").Contains("game1"));
                var buttons = game.Look("more-games");
                Assert.Contains("game1 [button] [image 120x90]", buttons);
                Assert.DoesNotContain("game2", buttons);
            }
        }

        [Fact]
        public void AFeedThatCannotBeFetchedLeavesTheMenuWorking()
        {
            using (new FeedServer())
            {
                var game = FromSplash();
                // Waits until the 404 has been printed, then one more second before checking that
                // no exception was printed.
                Await(game, () => game.Output.Contains("404"));
                game.Run("wait 1");
                Assert.DoesNotContain("Exception", game.Output);
                Assert.DoesNotContain("game1", game.Look("more-games"));
                // After 12 seconds a profile-create window is open on the new saves. Cancelling it
                // must leave the options button working.
                game.Run("wait 12", "press ui-profile-create-window/cancel", "press main-menu/options", "wait 1");
                Assert.Contains("ui-options-window", game.Look());
            }
        }

        [Fact]
        public void SoundsPlayByNameAreMutedWhilePausedAndTheWinPlaysItsMusic()
        {
            var game = Session.Level(1);
            // The SFX mixer's volume equals PreprocessVolume applied to 0.8.
            Assert.Equal(OptionsManager.PreprocessVolume(0.8f), SoundManager.GetInstance().sfxMixer.audioMixer.values["SFXVolume"]);
            // Escape pauses the game, and a sound started just before plays muted.
            game.Run("click bush", "wait 0.2", "key Escape", "wait 0.2");
            Assert.Contains("sound [sound assign muted]", game.Look("sound-manager"));
            // The second Escape resumes the game, and the next sound plays unmuted.
            game.Run("wait 2", "key Escape", "click stones", "wait 0.1");
            var sounds = game.Look("sound-manager");
            Assert.Contains("sound [sound assign]", sounds);
            Assert.DoesNotContain("muted", sounds);
            game.Run("win", "wait 1");
            Assert.Contains("sound [sound track_win]", game.Look("sound-manager"));
        }

        [Fact]
        public void UITextsComeFromTheTranslationsWithTheirValuesFilled()
        {
            var menu = new Session().Run("wait 3", "look");
            Assert.Contains("Text \"Play\"", menu);
            var level = Session.Level(1).Look();
            Assert.Contains("Text \"Collect gold: 0/2\"", level);
            // The pattern matches a quoted lowercase key with dotted parts, such as
            // "tutorial.bush", so no untranslated key may appear on either screen.
            foreach (var screen in new[] { menu, level }) Assert.DoesNotMatch("\"[a-z_]+(\\.[a-z_0-9]+)+\"", screen);
        }

        [Fact]
        public void TheMenuCastleAndLevelDecorationsMove()
        {
            var game = new Session();
            // Hovering over the logo for 1 second starts its show animation.
            game.Run("wait 3", "hover logo", "wait 1");
            var menu = game.Look("ui-canvas");
            Assert.Contains("background [image ui/mainmenu-background] [aspect 1.78]", menu);
            Assert.Contains("logo [image 600x300] [anim show]", menu);
            Assert.Contains("glow [image ui/play-glow alpha", menu);
            Profile();
            game.Run("press main-menu/play", "wait 3", "press map/castle", "wait 5");
            var castle = game.Look("castle-ui");
            Assert.Contains("animal [image ui/animal] [anim play]", castle);
            // The tree's skew value changes over time, so only its form is matched.
            Assert.Matches("tree1 \\[image ui/tree _Skew -?[0-9.]+\\]", castle);
            var level = Session.Level(1);
            Assert.Contains("shine [sprite map/shine alpha", level.Look("shine"));
            // After 29.3 seconds the daytime fill is full and flashing.
            level.Run("wait 29.3");
            Assert.Contains("fill [image ui/daytime-fill fill 1.00 _Flash", level.Look("ui-daytime"));
        }

        /// <summary>A profile that has played: the menu's play button goes to the map.</summary>
        static void Profile()
        {
            // Unlike MapTests, nothing is saved here, so only the running session's manager holds
            // this profile.
            var manager = UserProfileManager.GetInstance();
            manager.CreateProfile("Zed");
            manager.SelectProfile(manager.GetProfile("Zed"));
            manager.GetProfile("Zed").storage["played"] = true;
        }

        /// <summary>A fresh start from the splash, as `Player splash` starts (the session's start at "init" undone); a FeedServer serves its feed.</summary>
        static Session FromSplash(string saves = null)
        {
            // A null saves value gives a new temporary folder. The constructor starts at "init",
            // so the engine is reset and the splash is loaded in its place.
            var game = new Session(saves);
            Engine.Reset();
            Engine.LoadSceneNow("splash");
            return game;
        }

        /// <summary>Runs the game until the condition holds, for a few seconds at most (the feed comes over the network in real time).</summary>
        static void Await(Session game, Func<bool> done)
        {
            // At most 100 rounds of 0.2 seconds of game time plus a 20 ms real sleep. That is
            // about 20 game seconds and at least 2 real seconds. If the condition never holds, the
            // method returns without failing and the caller's assert reports it.
            for (int i = 0; i < 100 && !done(); i++)
            {
                game.Run("wait 0.2");
                Thread.Sleep(20);
            }
        }

        /// <summary>The feed's host on this machine: WWW_HOSTS points promo.example at it; each GET gets the file of its path, or 404.</summary>
        sealed class FeedServer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port, which is read back when WWW_HOSTS is set.
            /// </summary>
            readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

            public FeedServer(params (string path, byte[] data)[] files)
            {
                foreach (var (path, data) in files) this.files[path] = data;
                listener.Start();
                // Maps the feed's host to the loopback address and the listener's chosen port.
                Environment.SetEnvironmentVariable("WWW_HOSTS", "promo.example=127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
                // Serve runs as a background task and is not awaited; it ends when Dispose stops
                // the listener.
                Task.Run(Serve);
            }

            async Task Serve()
            {
                try
                {
                    while (true)
                    {
                        // Each connection carries one request, and the client is disposed after
                        // the reply, as the Connection: close header tells the reader.
                        using (var client = await listener.AcceptTcpClientAsync())
                        {
                            var stream = client.GetStream();
                            var reader = new StreamReader(stream);
                            // The request line has the form "GET /promo2.xml HTTP/1.1", so its
                            // second word is the path looked up in files.
                            var path = reader.ReadLine().Split(' ')[1];
                            // Reads and discards the header lines up to the blank line that ends
                            // them.
                            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                            var found = files.TryGetValue(path, out var body);
                            // A 404 reply has a Content-Length of 0 and no body.
                            stream.Write(Encoding.ASCII.GetBytes((found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found")
                                + "\r\nContent-Length: " + (found ? body.Length : 0) + "\r\nConnection: close\r\n\r\n"));
                            if (found) stream.Write(body);
                        }
                    }
                }
                catch (Exception) { }
            }

            public void Dispose()
            {
                // The variable is cleared so that later sessions do not resolve the host to this
                // stopped port.
                listener.Stop();
                Environment.SetEnvironmentVariable("WWW_HOSTS", null);
            }
        }
    }
}
