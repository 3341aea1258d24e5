/*
 * Tests the network client, the download helpers and the asset loaders against local HTTP
 * listeners and file URLs, stepping the engine until the awaited callback or state arrives. Files
 * creates PNG headers, temporary folders, free ports and a slow HTTP server.
 * NetworkClientTests.Start resets the scene and sets the static server URL, IV and key before
 * Initialize, so it must run before any request; error codes pass into the shared Errors list.
 * Static settings changed by a test are restored in finally blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using AlsaVik;
using UnityEngine;
using Xunit;

namespace AlsaVik.Tests
{
    static class Files
    {
        /// <summary>The start of a PNG: its signature and an IHDR chunk with the size.</summary>
        public static byte[] Png(int Width, int Height)
        {
            // 33 bytes: the fixed 16-byte start, then width and height as big-endian 32-bit values
            // at offsets 16 and 20. For width 3, bytes 16 to 19 are 00 00 00 03. The rest stays
            // zero.
            byte[] Data = new byte[33];
            new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52 }.CopyTo(Data, 0);
            BitConverter.GetBytes(IPAddress.HostToNetworkOrder(Width)).CopyTo(Data, 16);
            BitConverter.GetBytes(IPAddress.HostToNetworkOrder(Height)).CopyTo(Data, 20);
            return Data;
        }

        public static string Folder()
        {
            // A unique folder under the temp path; the trailing slash lets callers append file
            // names directly.
            string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
            return Path + "/";
        }

        /// <summary>Answers every request with Body after a delay, so a download spans frames.</summary>
        public static HttpListener Serve(int Port, byte[] Body)
        {
            HttpListener Server = new HttpListener();
            Server.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            Server.Start();
            // Loops in the background while the listener runs; the 100 ms wait makes each reply
            // arrive after some frames have passed.
            Task.Run(async () =>
            {
                while (Server.IsListening)
                {
                    HttpListenerContext Context = await Server.GetContextAsync();
                    await Task.Delay(100);
                    Context.Response.OutputStream.Write(Body);
                    Context.Response.Close();
                }
            });
            return Server;
        }

        public static int FreePort()
        {
            // Port 0 makes the system pick a free port, which is read back and then released so a
            // server can bind it.
            TcpListener Listener = new TcpListener(IPAddress.Loopback, 0);
            Listener.Start();
            int Port = ((IPEndPoint)Listener.LocalEndpoint).Port;
            Listener.Stop();
            return Port;
        }
    }

    public class GameClient : xUnityNetworkClient
    {
        /// <summary>
        /// Makes the static Request callable from the tests.
        /// </summary>
        public static bool Send(Hashtable Params, ActionCallback Callback) { return Request(Params, Callback); }
    }

    public class NetworkClientTests
    {
        const string IV = "fedcba9876543210", Key = "abcdefghijklmnopqrstuvwxyz012345";
        /// <summary>
        /// Collects each error code the client reports.
        /// </summary>
        readonly List<int> Errors = new List<int>();

        void Start(string Url)
        {
            Scene.Fresh();
            xUnityNetwork.ServerURL = Url;
            xUnityNetwork.AppIV = IV;
            xUnityNetwork.AppKey = Key;
            xUnityNetworkClient.Initialize(new GameObject("Network").AddComponent<Probe>(), Errors.Add);
        }

        [Fact]
        public void RequestsAreBatchedEncryptedAndAnsweredInOrder()
        {
            int Port = Files.FreePort();
            HttpListener Server = GameServer.GameServer.Start(Port, IV, Key);
            try
            {
                Start("http://127.0.0.1:" + Port + "/");
                Assert.True(xUnityNetworkClient.IsInitialize);
                GameClient Client = new GameClient();
                List<string> Replies = new List<string>();
                // Serialised requests list a, d and j in that order, each as key=value followed by
                // "¿", and the z entry is left out; i = 0 gives "a=act0¿d=0¿j=한¿".
                string[] Packets = Enumerable.Range(0, 7).Select(i => "a=act" + i + "¿d=" + i + "¿j=한¿").ToArray();
                for (int i = 0; i < 7; i++)
                    Assert.True(GameClient.Send(new Hashtable { { "a", "act" + i }, { "d", i }, { "j", "한" }, { "z", "dropped" } }, Replies.Add));
                // A request without an "a" entry is refused.
                Assert.False(GameClient.Send(new Hashtable { { "d", 1 } }, Replies.Add));
                Assert.True(Client.IsRequesting());

                Assert.True(Engine.RunUntil(() => Replies.Count == 7 && !Client.IsRequesting()));
                Assert.Equal(Packets, Replies);
                Assert.Equal(new[] { (int)xUnityNetwork.eErrorCode.WWW_PacketProcessing, (int)xUnityNetwork.eErrorCode.WWW_PacketProcessing }, Errors);
                // The seven requests go out as a batch of five and a batch of two. Sent bytes
                // count each batch joined by "¡", and received bytes count every reply followed by
                // "¡", in UTF-8, where 한 takes three bytes.
                string First = string.Join("¡", Packets.Take(5)), Second = string.Join("¡", Packets.Skip(5));
                Assert.Equal(Encoding.UTF8.GetByteCount(First + Second), xUnityNetworkClient.SentBytes);
                Assert.Equal(Encoding.UTF8.GetByteCount(string.Concat(Packets.Select(p => p + "¡"))), xUnityNetworkClient.RecvBytes);

                // A callback that throws: the retry sends only the packets not yet answered.
                string Next = null;
                // Replies arrive as strings, and this callback throws one.
                GameClient.Send(new Hashtable { { "a", "boom" } }, p => throw new Exception(p));
                GameClient.Send(new Hashtable { { "a", "next" } }, p => Next = p);
                Assert.True(Engine.RunUntil(() => Next != null && !Client.IsRequesting()));
                Assert.Equal("a=next¿", Next);

                // With the limit at 1, two requests are still accepted and the third is refused;
                // the finally block puts the static limit back to 100.
                xUnityNetwork.MaxRequestingPacketCount = 1;
                Assert.True(GameClient.Send(new Hashtable { { "a", 1 } }, null));
                Assert.True(GameClient.Send(new Hashtable { { "a", 2 } }, null));
                Assert.False(GameClient.Send(new Hashtable { { "a", 3 } }, null));
            }
            finally
            {
                xUnityNetwork.MaxRequestingPacketCount = 100;
                Server.Stop();
            }
        }

        [Fact]
        public void AnUndecryptableReplyLogsOutAndAnUnreachableServerFails()
        {
            string Folder = Files.Folder();
            // Encrypted under another key, so decrypting with Key gives null, as the next assert
            // checks.
            string Garbage = xCryptogram.EncryptString("not for this key", IV, "00000000000000000000000000000000");
            Assert.Null(xCryptogram.DecryptString(Garbage, IV, Key));
            File.WriteAllText(Folder + "reply", Garbage);
            Start("file://" + Folder);
            // The reply is read from this file inside the configured folder; finally restores the
            // static path.
            xUnityNetwork.ServerURI = "reply";
            try
            {
                GameClient.Send(new Hashtable { { "a", "x" } }, null);
                Assert.True(Engine.RunUntil(() => Errors.Contains((int)xUnityNetwork.eErrorCode.Logout)));

                // Empty replies until the retry limit: the batch is dropped and the next one is sent.
                Start("file://" + Folder);
                File.WriteAllText(Folder + "reply", "");
                string Stale = null, Fresh = null;
                GameClient.Send(new Hashtable { { "a", "x" } }, p => Stale = p);
                // An empty reply is retried until the retry limit, then the batch is dropped and
                // its callback is never called.
                Assert.True(Engine.RunUntil(() => Errors.Contains((int)xUnityNetwork.eErrorCode.WWW_ReceiveRetryOverError)));
                // The reply "ok¡" is split at "¡", so the callback gets "ok".
                File.WriteAllText(Folder + "reply", xCryptogram.EncryptString("ok¡", IV, Key));
                GameClient.Send(new Hashtable { { "a", "y" } }, p => Fresh = p);
                Assert.True(Engine.RunUntil(() => Fresh != null));
                Assert.Equal("ok", Fresh);
                Assert.Null(Stale);

                Errors.Clear();
                // Nothing listens on a fresh free port, so the request fails; afterwards the
                // client still reports a request in progress.
                Start("http://127.0.0.1:" + Files.FreePort() + "/");
                GameClient.Send(new Hashtable { { "a", "x" } }, null);
                Assert.True(Engine.RunUntil(() => Errors.Contains((int)xUnityNetwork.eErrorCode.WWW_ErrorReqFaild)));
                Assert.True(new GameClient().IsRequesting());
            }
            finally { xUnityNetwork.ServerURI = "server/GameServer.php"; }
        }

        [Fact]
        public void DownloadsVersionAndDigest()
        {
            string Folder = Files.Folder();
            File.WriteAllText(Folder + "notice.txt", "점검 notice");
            File.WriteAllBytes(Folder + "face.png", Files.Png(3, 5));
            // Downloads take full URLs, so the server address is never used here.
            Start("http://127.0.0.1:1/");
            GameClient Client = new GameClient();
            string Text = null;
            Texture2D Image = null;
            xUnityNetworkClient.DownloadText("file://" + Folder + "notice.txt", t => Text = t);
            Client.DownloadImage("file://" + Folder + "face.png", t => Image = t);
            Assert.True(Engine.RunUntil(() => Text != null && Image != null));
            Assert.Equal("점검 notice", Text);
            // The PNG header alone is enough for the image's width and height to come through.
            Assert.Equal(new[] { 3, 5 }, new[] { Image.width, Image.height });

            // Packs four bytes with the first one highest: (1,2,3,4) gives 0x01020304 = 16909060,
            // and (255,0,0,0) gives 0xFF000000.
            Assert.Equal(16909060u, xUnityNetworkClient.GetVersion(1, 2, 3, 4));
            Assert.Equal(0xFF000000u, xUnityNetworkClient.GetVersion(255, 0, 0, 0));
            // The MD5 digest of "abc" in lowercase hex.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Client.MD5Sum("abc"));
        }
    }

    public class AssetLoaderTests
    {
        static T Loader<T>(string Path, bool External, bool MemoryCache) where T : xAssetLoader
        {
            GameObject Go = new GameObject(Path);
            Go.SetActive(false);
            // Set up while inactive so the path and flags are in place before the loader wakes and
            // starts loading.
            T Loader = Go.AddComponent<T>();
            Loader.AssetPath = Path;
            Loader.UseExternal = External;
            Loader.UseMemoryCache = MemoryCache;
            Go.SetActive(true);
            return Loader;
        }

        [Fact]
        public void LocalAssetsAreSharedThroughTheMemoryCache()
        {
            Scene.Fresh();
            new GameObject("Cache").AddComponent<xAssetCache>();
            // Non-external paths are read from the Resources folder under the working directory,
            // without the file extension.
            Directory.CreateDirectory("Resources/icons");
            File.WriteAllBytes("Resources/icons/star.png", Files.Png(8, 4));
            xAssetLoader One = Loader<xAssetLoader>("icons/star", false, true), Two = Loader<xAssetLoader>("icons/star", false, true);
            xAssetLoader Missing = Loader<xAssetLoader>("icons/none", false, true);
            Engine.RunFrames(2);
            Assert.True(One.IsLoad && Two.IsLoad);
            Assert.False(Missing.IsLoad);
            // Both loaders of one path share a single cache entry with two references; destroying
            // both drops the count to 0 while the entry stays.
            Assert.Same(One.CacheInfo, Two.CacheInfo);
            Assert.Equal(2, One.CacheInfo.RefCount);
            Assert.Equal(8, ((Texture2D)One.CacheInfo.Asset).width);
            UnityEngine.Object.Destroy(One.gameObject);
            UnityEngine.Object.Destroy(Two.gameObject);
            Engine.Frame();
            Assert.Equal(0, xAssetCache.Instance.Get("icons/star").RefCount);
        }

        [Fact]
        public void BundlesLoadByUrlAndFailuresStayUnloaded()
        {
            Scene.Fresh();
            string Folder = Files.Folder();
            File.WriteAllBytes(Folder + "hero.png", Files.Png(2, 2));
            xAssetLoader.AssetURL = "file://" + Folder;
            xAssetLoader Cached = Loader<xAssetLoader>("hero.png", true, false), Plain = Loader<xAssetLoader>("hero.png", true, false);
            // Plain skips the file cache and names the asset to take from the bundle; the private
            // Asset field is read through reflection to check that name.
            Cached.UseUnityAsset = Plain.UseUnityAsset = true;
            Plain.UseFileCache = false;
            Plain.AssetName = "hero";
            xAssetLoader Failed = Loader<xAssetLoader>("gone.png", true, false);
            Failed.UseUnityAsset = true;
            Engine.RunUntil(() => Cached.IsLoad && Plain.IsLoad);
            Assert.True(Cached.IsLoad && Plain.IsLoad);
            Assert.Equal("hero", ((UnityEngine.Object)typeof(xAssetLoader).GetField("Asset", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Plain)).name);
            Assert.False(Failed.IsLoad);
            // A missing file leaves the loader unloaded with progress below 1.
            Assert.True(Failed.Progress < 1);
        }

        [Fact]
        public void TextureLoaderSizesTheTextureForThePlatform()
        {
            Scene.Fresh();
            string Folder = Files.Folder();
            File.WriteAllBytes(Folder + "wall.png", Files.Png(16, 8));
            File.WriteAllText(Folder + "wall.txt", "not an image");
            xAssetLoader.AssetURL = "file://" + Folder;
            foreach (RuntimePlatform Platform in new[] { RuntimePlatform.LinuxEditor, RuntimePlatform.Android, RuntimePlatform.IPhonePlayer })
            {
                Application.platform = Platform;
                List<Texture2D> Seen = new List<Texture2D>();
                xTextureLoader Loader = Loader<xTextureLoader>("wall.png", true, false);
                Loader.Callback = l => Seen.Add(l.Texture);
                Assert.True(Engine.RunUntil(() => Seen.Count > 0));
                Assert.Equal(new[] { 16, 8 }, new[] { Seen[0].width, Seen[0].height });
                // The texture keeps the file's size, and its format follows the platform: DXT1 on
                // Android, PVRTC_RGB4 on iPhone, RGBA32 otherwise.
                Assert.Equal(Platform == RuntimePlatform.Android ? TextureFormat.DXT1 : Platform == RuntimePlatform.IPhonePlayer ? TextureFormat.PVRTC_RGB4 : TextureFormat.RGBA32, Seen[0].format);
            }
            List<xTextureLoader> Called = new List<xTextureLoader>();
            // A file that is not an image still runs the callback, with a null Texture, and IsLoad
            // stays false.
            xTextureLoader Text = Loader<xTextureLoader>("wall.txt", true, false);
            Text.Callback = Called.Add;
            Assert.True(Engine.RunUntil(() => Called.Count > 0));
            Assert.Null(Called[0].Texture);
            Assert.False(Text.IsLoad);
            Application.platform = RuntimePlatform.LinuxEditor;

            int Port = Files.FreePort();
            HttpListener Server = Files.Serve(Port, Files.Png(4, 4));
            try
            {
                new GameObject("Cache").AddComponent<xAssetCache>();
                xAssetLoader.AssetURL = "http://127.0.0.1:" + Port + "/";
                List<xTextureLoader> Once = new List<xTextureLoader>();
                xTextureLoader Remote = Loader<xTextureLoader>("remote.png", true, true);
                Remote.Callback = Once.Add;
                // The callback runs exactly once even after a further 0.5 s; the memory cache
                // holds one reference until the loader's object is destroyed.
                Assert.True(Engine.RunUntil(() => Once.Count > 0));
                Engine.RunFor(0.5f);
                Assert.Single(Once);
                Assert.Equal(1, Remote.CacheInfo.RefCount);
                UnityEngine.Object.Destroy(Remote.gameObject);
                Engine.Frame();
                Assert.Equal(0, Remote.CacheInfo.RefCount);
            }
            finally { Server.Stop(); }
        }
    }
}
