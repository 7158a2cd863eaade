// The game's server stand-in: starts the login server and the game server (TCP) and the HTTP
// endpoints on 127.0.0.1 and prints the ports in one line.
// Settings: --login-port N --game-port N --http-port N (0 or missing: a free port),
// --oss-endpoint X, --oss-bucket NAME, --args S (GetArgs.php's switches, default "1_0"). Data folder: env GAMESERVER_DATA (default a temp folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    static partial class WebApi
    {
        static partial void Route(HttpListenerContext ctx, ref bool handled);

        public static void Serve(HttpListenerContext ctx)
        {
            bool handled = false;
            try
            {
                Route(ctx, ref handled);
                if (!handled)
                {
                    ctx.Response.StatusCode = 404;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("http " + ctx.Request.Url + ": " + e.Message);
                try { ctx.Response.StatusCode = 500; } catch (Exception) { }
            }
            try { ctx.Response.Close(); } catch (Exception) { }
        }
    }

    public static class Program
    {
        public static string OssEndpoint;
        public static string OssBucket = "saves";
        public static string Args = "1_0";

        public static int Main(string[] args)
        {
            Dictionary<string, string> opt = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                opt[args[i].TrimStart('-')] = args[i + 1];
            }
            string data = Environment.GetEnvironmentVariable("GAMESERVER_DATA");
            if (string.IsNullOrEmpty(data))
            {
                data = Path.Combine(Path.GetTempPath(), "gameserver-" + Environment.ProcessId);
            }
            Store.Load(data);
            OssEndpoint = Get(opt, "oss-endpoint", Path.Combine(data, "oss"));
            OssBucket = Get(opt, "oss-bucket", OssBucket);
            Args = Get(opt, "args", Args);

            TcpListener login = Listen(int.Parse(Get(opt, "login-port", "0")));
            TcpListener game = Listen(int.Parse(Get(opt, "game-port", "0")));
            int httpPort = int.Parse(Get(opt, "http-port", "0"));
            if (httpPort == 0)
            {
                TcpListener probe = Listen(0);
                httpPort = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            HttpListener http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
            http.Start();

            Accept(login);
            Accept(game);
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext ctx = http.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => WebApi.Serve(ctx));
                }
            }) { IsBackground = true }.Start();

            Console.WriteLine("GameServer listening on 127.0.0.1 login=" + ((IPEndPoint)login.LocalEndpoint).Port
                + " game=" + ((IPEndPoint)game.LocalEndpoint).Port + " http=" + httpPort);
            Console.Out.Flush();
            // Runs until killed.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        static string Get(Dictionary<string, string> opt, string key, string def)
        {
            string v;
            return opt.TryGetValue(key, out v) ? v : def;
        }

        static TcpListener Listen(int port)
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, port);
            l.Start();
            return l;
        }

        static void Accept(TcpListener l)
        {
            new Thread(() =>
            {
                while (true)
                {
                    Socket s = l.AcceptSocket();
                    new Thread(new Session(s).Run) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }
    }
}
