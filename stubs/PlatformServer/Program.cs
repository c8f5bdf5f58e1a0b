// Platform API stand-in: the console entry. Serves on 127.0.0.1 at the port of its argument, else
// STANDIN_SERVER_PORT, else 8780, with the seed data of seed.json beside it, until stopped.
using System;
using System.Threading;

namespace PlatformServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("STANDIN_SERVER_PORT");
            int port;
            if (string.IsNullOrEmpty(portText))
                port = 8780;
            else if (!int.TryParse(portText, out port) || port < 0 || port > 65535)
            {
                Console.Error.WriteLine("Bad port: " + portText);
                return 2;
            }
            Server server = new Server(port);
            server.LogRequests = true;
            server.Start();
            Console.WriteLine("Platform API stand-in on " + server.Url + " (client id " + server.ClientId + ")");
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
