// Stand-in of the device (not part of the product): `dotnet run --project stubs/PhoneHost`, one command a line on standard input.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace TELDERIA.Stubs.PhoneHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            Device device = new Device(Console.Out);
            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };
            device.Start();
            reader.Start();
            while (!device.Exited)
            {
                string line;
                if (lines.TryTake(out line, 0))
                {
                    Console.WriteLine("> " + line);
                    device.Execute(line);
                }
                else if (lines.IsCompleted) device.Execute("quit");
                else device.Idle(TimeSpan.FromMilliseconds(100));
            }
            // The phone ends the app's process after Closing, with the threads the app started.
            Environment.Exit(0);
            return 0;
        }
    }
}
