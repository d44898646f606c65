// Stand-in for the Belrenor JSON server that the syvinor app talks to: the console entry point.
// Usage: dotnet run --project stubs/BelrenorServer [port]   (default 8731, 127.0.0.1 only)
namespace BelrenorServer
{
    public static class Program
    {
        public const int DefaultPort = 8731;

        public static int Main(string[] args)
        {
            int port = DefaultPort;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: BelrenorServer [port]");
                return 2;
            }
            var server = new Server { Log = Console.Out };
            port = server.Start(port);
            Console.WriteLine("BelrenorServer listening on 127.0.0.1:" + port);

            // Runs until Ctrl+C, SIGTERM or process exit; a closed stdin does not stop it.
            var stopped = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stopped.Set(); };
            using var term = System.Runtime.InteropServices.PosixSignalRegistration.Create(
                System.Runtime.InteropServices.PosixSignal.SIGTERM, c => { c.Cancel = true; stopped.Set(); });
            stopped.Wait();
            server.Stop();
            return 0;
        }
    }
}
