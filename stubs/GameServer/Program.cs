// Stand-in for the game's server host (not available here): runs the server stand-in alone until Enter, end of input or Ctrl-C.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 0;
            string appVersion = null;
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--port") port = int.Parse(args[++i]);
                else if (args[i] == "--app-version") appVersion = args[++i];
            using (Server server = new Server { AppVersion = appVersion })
            {
                Console.WriteLine(server.Start(port));
                ManualResetEventSlim done = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; done.Set(); };
                new Thread(() => { Console.ReadLine(); done.Set(); }) { IsBackground = true }.Start();
                done.Wait();
            }
        }
    }
}
