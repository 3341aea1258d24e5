// Stand-in for the game's server that xUnityNetworkClient posts to (the real server is not
// rebuilt here). It listens on 127.0.0.1, decrypts the posted "stream" with the IV and key it was
// started with, and answers each '¡'-separated packet with that packet itself, in order, joined
// with '¡' and one '¡' at the end, encrypted the same way.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using AlsaVik;

namespace GameServer
{
    public static class GameServer
    {
        /// <summary>Usage: GameServer PORT IV KEY (a 16-character IV and a 32-character key).</summary>
        public static void Main(string[] args)
        {
            if (args.Length != 3) { Console.Error.WriteLine("usage: GameServer PORT IV KEY"); Environment.Exit(2); }
            Start(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("GameServer on http://127.0.0.1:" + args[0] + "/");
            Task.Delay(-1).Wait();
        }

        public static HttpListener Start(int Port, string IV, string Key)
        {
            HttpListener Listener = new HttpListener();
            Listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            Listener.Start();
            Task.Run(async () =>
            {
                while (Listener.IsListening)
                {
                    HttpListenerContext Context;
                    try { Context = await Listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    Answer(Context, IV, Key);
                }
            });
            return Listener;
        }

        static void Answer(HttpListenerContext Context, string IV, string Key)
        {
            using (HttpListenerResponse Response = Context.Response)
            {
                string Body = new StreamReader(Context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string Stream = HttpUtility.ParseQueryString(Body)["stream"];
                string Packets = Stream == null ? null : xCryptogram.DecryptString(Stream, IV, Key);
                if (Packets == null) { Response.StatusCode = 400; return; }
                string Reply = string.Concat(Packets.Split(xUnityNetworkClient.A).Select(Packet => Packet + xUnityNetworkClient.A));
                byte[] Data = Encoding.UTF8.GetBytes(xCryptogram.EncryptString(Reply, IV, Key));
                Response.OutputStream.Write(Data, 0, Data.Length);
            }
        }
    }
}
