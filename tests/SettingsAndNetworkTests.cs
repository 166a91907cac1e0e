using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UniRx;
using UnityEngine;
using Xunit;
using static Tests.TestSaves;

namespace Tests
{
    /// <summary>
    /// Issue 9's jobs 1-4 (texts, sound setting, more games, ping) from the start command, then the rules they rest on:
    /// the language fallback, GameVars' block references and hash, the texture cache's URL rules, the ping's retries.
    /// </summary>
    public class SettingsAndNetworkTests
    {
        // ---- the jobs, through the host program ----

        [Fact]
        public void MenuTextsComeFromTheLanguageFileAndATextThatIsNoKeyShowsAsWritten()
        {
            string output = new HostRun().Start("screen");

            Assert.Contains("[screen] Canvas/MainMenu/MoreGamesButton/Label: More games", output);
            Assert.Contains("[screen] Canvas/MainMenu/SoundToggle/Label: Sound", output);
            Assert.Contains("[screen] Canvas/MainMenu/Title: Main menu", output);
        }

        [Fact]
        public void TheSoundToggleMutesAndTheNextStartReadsTheSettingBack()
        {
            HostRun run = new HostRun();
            string first = run.Start("tap SoundToggle", "quit");
            string second = run.Start("tap SoundToggle");

            Assert.Contains("> tap SoundToggle\n[sound] volume 0\n[sound] SoundOff", first);
            Assert.Contains("[sound] volume 0", second.Substring(0, second.IndexOf("> tap")));
            Assert.Contains("> tap SoundToggle\n[sound] volume 1\n[sound] SoundOn", second);
        }

        [Fact]
        public void TheIceTrucksMusicButtonMutesItsMusicAndTheNextRunReadsItBack()
        {
            HostRun run = new HostRun().WithPrefs(new Dictionary<string, string> { [GameGlobals.playerDataPrefsKey] = SaveWithCoins(5000) });
            string first = run.Start("tap GarageButton", "tap NextCarButton", "tap NextCarButton", "tap NextCarButton", "tap NextCarButton",
                "tap UnlockButton", "tap PlayButton", "wait 4", "tap SoundIceButton", "quit");
            string second = run.Start("tap GarageButton", "tap PlayButton", "wait 4", "tap SoundIceButton");

            Assert.Contains("[ui] HUD/SoundIceButton/Icon: MusicOn\n", first.Substring(0, first.IndexOf("> tap SoundIceButton")));
            Assert.Contains("> tap SoundIceButton\n[ui] HUD/SoundIceButton/Icon: MusicOff", first);
            Assert.Contains("[ui] HUD/SoundIceButton/Icon: MusicOff\n", second.Substring(0, second.IndexOf("> tap SoundIceButton")));
            Assert.Contains("> tap SoundIceButton\n[ui] HUD/SoundIceButton/Icon: MusicOn", second);
        }

        [Fact]
        public void MoreGamesListsThePromosWithTheirImagesAndTheBadgeCountsTheUnseenOnes()
        {
            using (ImageServer server = new ImageServer())
            {
                HostRun run = SavedPromos(server);
                string first = run.Start("screen", "tap MoreGamesButton", "wait 0.1", "screen", "tap MoreGamesClose", "screen", "quit");
                string second = run.Start("tap MoreGamesButton", "wait 0.1", "screen", "tap MoreGamesClose", "screen");

                Assert.Contains("[screen] Canvas/MainMenu/MoreGamesButton/Badge/News: 2", Part(first, 1));
                Assert.DoesNotContain("Canvas/MoreGames/", first.Substring(0, first.IndexOf("> tap")));
                Assert.Contains("[screen] Canvas/MoreGames/Caption: Alpha Racer", Part(first, 2));
                Assert.Contains("[screen] Canvas/MoreGames/Display/Picture: 300x200", Part(first, 2));
                Assert.Contains("[ui] Canvas/MainMenu/MoreGamesButton/Badge/News: 1", first);
                Assert.DoesNotContain("Canvas/MoreGames/", Part(first, 3));
                // The next opening starts at the first promo not seen yet; once all are seen the badge goes.
                Assert.Contains("[screen] Canvas/MoreGames/Caption: Beta Boats", Part(second, 1));
                Assert.Contains("[screen] Canvas/MoreGames/Display/Picture: 500x400", Part(second, 1));
                Assert.DoesNotContain("Badge/News", second.Substring(second.LastIndexOf("> screen")));
            }
        }

        [Fact]
        public void ThePingToTheEchoServerShowsTheRoundTripTime()
        {
            HostRun run = new HostRun();
            string port = FreeUdpPort().ToString();
            run.Environment["ECHO_SERVER_PORT"] = port;
            run.Environment["PING_PORT"] = port;

            string output = run.Start("wait 3");

            Assert.Contains("[host] echo server on port " + port, output);
            Assert.Matches(@"\[ui\] ConnectionManager: RTT: \d+", output);
        }

        // ---- the rules ----

        [Fact]
        public void ALanguageTakesItsOwnTextsThenTheEnglishOnesThenShowsTheKey()
        {
            HostRun german = new HostRun();
            german.Environment["UNITY_LANGUAGE"] = "German";
            HostRun japanese = new HostRun();
            japanese.Environment["UNITY_LANGUAGE"] = "Japanese";

            string de = german.Start("screen");
            string ja = japanese.Start("screen");

            Assert.Contains("[screen] Canvas/MainMenu/Title: Hauptmenü", de);
            Assert.Contains("[screen] Canvas/MainMenu/MoreGamesButton/Label: Weitere Spiele", de);
            Assert.Contains("[screen] Canvas/MainMenu/SoundToggle/Label: Sound", de);
            // Japanese has no files: English throughout, and the title (no English key) as written.
            Assert.Contains("[screen] Canvas/MainMenu/MoreGamesButton/Label: More games", ja);
            Assert.Contains("[screen] Canvas/MainMenu/Title: Main menu", ja);
        }

        // ---- helpers ----

        /// <summary>A run whose player ("player1") has the two promos saved as remote values, with images on the server.</summary>
        static HostRun SavedPromos(ImageServer server)
        {
            HostRun run = new HostRun().WithPrefs(new Dictionary<string, string> { ["deviceId"] = "player1" });
            server.Files["/alpha.png"] = Png(300, 200);
            server.Files["/beta.png"] = Png(500, 400);
            string promos = "{\"MoreGames\": ["
                + Promo("alpha", "Alpha Racer", server.Url + "alpha.png")
                + ", " + Promo("beta", "Beta Boats", server.Url + "beta.png") + "]}";
            Directory.CreateDirectory(Path.Combine(run.Folder, "files"));
            // The file is the player's blocks one after the other.
            File.WriteAllBytes(Path.Combine(run.Folder, "files", "player1.vars"), Block("{\"News\": \"none\"}").Concat(Block(promos)).ToArray());
            return run;
        }

        static string Promo(string id, string name, string imageUrl)
        {
            return "{\"id\": \"" + id + "\", \"name\": \"" + name + "\", \"imageUrl\": \"" + imageUrl
                + "\", \"imageAssetUrl\": \"promos/" + id + ".png\", \"targetUrl\": \"market://" + id + "\"}";
        }

        /// <summary>The text of a GameVars block as stored: wrapped in one character each side.</summary>
        internal static byte[] BlockText(string json)
        {
            return Encoding.UTF8.GetBytes("~" + json + "~");
        }

        /// <summary>A GameVars block: an LZF block ("ZV", 1, compressed length, original length, LZF stream) of the text.</summary>
        internal static byte[] Block(string json)
        {
            byte[] text = BlockText(json);
            byte[] lzf = CLZF2.Compress(text);
            byte[] header = { (byte)'Z', (byte)'V', 1, (byte)(lzf.Length >> 8), (byte)lzf.Length, (byte)(text.Length >> 8), (byte)text.Length };
            return header.Concat(lzf).ToArray();
        }

        /// <summary>The start of a PNG file: enough for its size.</summary>
        internal static byte[] Png(int width, int height)
        {
            byte[] png = new byte[33];
            new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(png, 0);
            BitConverter.GetBytes(IPAddress.HostToNetworkOrder(width)).CopyTo(png, 16);
            BitConverter.GetBytes(IPAddress.HostToNetworkOrder(height)).CopyTo(png, 20);
            return png;
        }

        internal static int FreeUdpPort()
        {
            using (UdpClient probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        }
    }

    /// <summary>A web server on this machine for the tests: serves Files by path, counts the requests.</summary>
    sealed class ImageServer : IDisposable
    {
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public readonly string Url;
        public int Requests;
        readonly HttpListener mListener = new HttpListener();

        public ImageServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            mListener.Prefixes.Add(Url);
            mListener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = mListener.GetContext();
                    Interlocked.Increment(ref Requests);
                    byte[] body;
                    lock (Files)
                        Files.TryGetValue(context.Request.Url.AbsolutePath, out body);
                    context.Response.StatusCode = body == null ? 404 : 200;
                    if (body != null)
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        public void Dispose()
        {
            mListener.Stop();
        }
    }
}

namespace Tests
{
    /// <summary>The rules in-process: GameVars' blocks, the texture cache's sources, the ping's retries, the ice truck's
    /// music button before a car.</summary>
    [Collection("Engine")]
    public class SettingsAndNetworkRulesTests
    {
        static string Md5Hex(byte[] data)
        {
            return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
        }

        [Fact]
        public void GameVarsKeepsReferencedBlocksDropsBadOnesAndHashesEachBlocksText()
        {
            string a = "{\"k\": \"A\", \"a\": 1}", b = "{\"k\": \"B\", \"b\": [true, null]}", c = "{\"k\": \"C\"}";
            string ha = Md5Hex(SettingsAndNetworkTests.BlockText(a)), hb = Md5Hex(SettingsAndNetworkTests.BlockText(b));
            string hc = Md5Hex(SettingsAndNetworkTests.BlockText(c));
            // Only the first Init counts (another test's player data may have made it already); Update writes its file.
            string user = "rules-" + Guid.NewGuid().ToString("N");
            GameVars.Init(user);
            try
            {
                // A block whose text is no table (an array here) is dropped; on a shared key the earlier block wins.
                Assert.True(GameVars.Update(string.Join(",", B64(a), B64("[1, 2]"), B64(b))));
                Assert.Equal(ha + "," + hb, GameVars.Hash);
                Assert.Equal("A", GameVars.GetString("k"));
                Assert.Equal(1.0, GameVars.GetObject("a"));
                Assert.Null(GameVars.GetString("b", null));

                // "@i" keeps the block at index i; an empty part the block at its own position; an index out of range is dropped.
                Assert.True(GameVars.Update(string.Join(",", "@1", "", B64(c), "@7")));
                Assert.Equal(hb + "," + hb + "," + hc, GameVars.Hash);
                Assert.Equal("B", GameVars.GetString("k"));
                Assert.Null(GameVars.GetObject("a"));

                Assert.True(GameVars.Update(""));
                Assert.Equal("", GameVars.Hash);
            }
            finally
            {
                File.Delete(Path.Combine(BundleVersionBindings.FilesDir, user + ".vars"));
            }
        }

        static string B64(string json)
        {
            return Convert.ToBase64String(SettingsAndNetworkTests.Block(json));
        }

        /// <summary>Runs frames until the texture came or a second of frames passed.</summary>
        static Texture2D Load(TextureCache cache, string key)
        {
            Texture2D texture = null;
            cache.GetTexture(key).Subscribe(t => texture = t);
            for (int i = 0; i < 60 && texture == null; i++)
                EngineHost.Frame();
            return texture;
        }

        /// <summary>
        /// The cache finds files under the working folder's StreamingAssets and Cache (the defaults; settings are left
        /// alone, as other tests start the program at the same time): a folder and paths of the test's own keep apart.
        /// </summary>
        [Fact]
        public void TheTextureCacheLooksInStreamingAssetsThenTheCacheThenDownloadsOnlyHttp()
        {
            string own = "texcache-" + Guid.NewGuid().ToString("N");
            string streaming = Path.Combine(Application.streamingAssetsPath, own);
            TextureCache cache = new TextureCache(own);
            List<string> cached = new List<string>();
            try
            {
                using (ImageServer server = new ImageServer())
                {
                    string url = server.Url + own + "/";
                    Directory.CreateDirectory(Path.Combine(streaming, own));
                    File.WriteAllBytes(Path.Combine(streaming, own, "a.png"), SettingsAndNetworkTests.Png(1, 1));
                    cached.Add(cache.GetCachePath(new Uri(url + "b.png")));
                    File.WriteAllBytes(cached[0], SettingsAndNetworkTests.Png(2, 2));
                    foreach (string name in new[] { "a.png", "b.png", "c.png", "d.png" })
                        server.Files["/" + own + "/" + name] = SettingsAndNetworkTests.Png(3, 3);

                    Assert.Equal(1, Load(cache, url + "a.png").width);
                    Assert.Equal(1, Load(cache, own + "/a.png").width);
                    Assert.Equal(2, Load(cache, url + "b.png").width);
                    Assert.Equal(0, server.Requests);

                    // A download is kept in the cache under its host and path with "/" turned into "__".
                    cached.Add(Path.Combine(Application.temporaryCachePath, "127.0.0.1__" + own + "__c.png"));
                    Assert.Equal(3, Load(cache, url + "c.png").width);
                    Assert.True(File.Exists(cached[1]));
                    Assert.Equal(3, Load(cache, url + "c.png").width);
                    Assert.Equal(1, server.Requests);

                    // Other schemes are never downloaded.
                    Assert.Null(Load(cache, "ftp://127.0.0.1/" + own + "/d.png"));
                    Assert.Equal(1, server.Requests);

                    // The same path with another query is another image: downloaded, not the cached one.
                    cached.Add(cache.GetCachePath(new Uri(url + "b.png?v=2")));
                    Assert.Equal(3, Load(cache, url + "b.png?v=2").width);
                }
            }
            finally
            {
                Directory.Delete(streaming, true);
                foreach (string file in cached)
                    File.Delete(file);
            }
        }

        [Fact]
        public void WithNoServerThePingIsRepeatedEveryTwoAndAHalfSecondsUntilAReplyShowsTheTime()
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            GameObject manager = null;
            using (UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                Console.SetOut(output);
                try
                {
                    Time.timeScale = 1f;
                    // Other tests start the program meanwhile, which reads the process's environment: rather than set the
                    // ping's address there, point this manager at the server before its first Update pings.
                    manager = new GameObject("ConnectionManager", typeof(ConnectionManager));
                    typeof(ConnectionManager).GetField("mServerAddress", BindingFlags.Instance | BindingFlags.NonPublic)
                        .SetValue(manager.GetComponent<ConnectionManager>(), server.Client.LocalEndPoint);
                    EngineHost.Run(6f);
                    int pings = 0;
                    IPEndPoint client = null;
                    while (server.Available > 0)
                    {
                        server.Receive(ref client);
                        pings++;
                    }
                    Assert.Equal(3, pings);
                    Assert.DoesNotContain("RTT", output.ToString());

                    // The next ping is answered.
                    EngineHost.Run(1.6f);
                    IPEndPoint from = null;
                    byte[] ping = server.Receive(ref from);
                    server.Send(ping, ping.Length, from);
                    Thread.Sleep(100);
                    EngineHost.Frame();
                    Assert.Matches(@"\[ui\] ConnectionManager: RTT: \d+", output.ToString());
                }
                finally
                {
                    Console.SetOut(console);
                    if (manager != null)
                        UnityEngine.Object.Destroy(manager);
                    EngineHost.Frame();
                }
            }
        }

        [Fact]
        public void TheIceTrucksMusicButtonWaitsForAPlayerCarWithoutFailing()
        {
            SoundBtnPlayer button = new GameObject("SoundIceButton", typeof(SoundBtnPlayer)).GetComponent<SoundBtnPlayer>();
            try
            {
                Assert.Null(PlayerCar.active);
                typeof(SoundBtnPlayer).GetMethod("Update", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, null);
            }
            finally
            {
                UnityEngine.Object.Destroy(button.gameObject);
                EngineHost.Frame();
            }
        }
    }
}
