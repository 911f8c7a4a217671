// Stand-in for the game's leaderboard server: a small HTTP server on 127.0.0.1 on a free port.
// GET /check answers the connection check; POST /player stores the player record sent as a form
// (id, name, score, level), keyed by id, and prints it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Leaderboard
{
    public class LeaderboardServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly ConcurrentDictionary<string, string> Players = new ConcurrentDictionary<string, string>();
        public string Url { get; }

        public LeaderboardServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                string path = context.Request.Url.AbsolutePath, answer = "ok";
                context.Response.StatusCode = 200;
                if (path == "/player" && context.Request.HttpMethod == "POST")
                {
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    var form = body.Split('&').Select(p => p.Split('=')).ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p.Length > 1 ? p[1].Replace('+', ' ') : ""));
                    string record = $"id={form.GetValueOrDefault("id")} name={form.GetValueOrDefault("name")} score={form.GetValueOrDefault("score")} level={form.GetValueOrDefault("level")}";
                    Players[form.GetValueOrDefault("id") ?? ""] = record;
                    Console.WriteLine("leaderboard: " + record);
                }
                else if (path != "/check")
                {
                    context.Response.StatusCode = 404;
                    answer = "not found";
                }
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
