// The phone's part: `dotnet run --project stubs/PhoneHost` starts the app and reads one command a line from standard input.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace PhoneHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };

            var host = new Host();
            host.Start();
            reader.Start();
            while (!host.Closed)
            {
                if (lines.TryTake(out var line, 20))
                {
                    if (!host.Run(line)) break;
                }
                else if (lines.IsCompleted) break;
                else host.Pump(0);
            }
            return 0;
        }
    }
}
