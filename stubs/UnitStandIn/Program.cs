// Stand-in for a unit of the intercom exchange, not the device: the console program that runs
// one Unit until it is stopped. Each line typed on standard input adds an event to its operation
// log: "<code> [line1] [line2] [line3]", e.g. "1003 1:1 1:2".
//   UnitStandIn.exe --address 127.0.0.2 --system "Plant A" --password 1234 --version "N-8000 V1.00.00"
//                   --peers 1=127.0.0.1,3=127.0.0.3 [--update-ms 3000]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnitStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Dictionary<string, string> options = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                options[args[i]] = args[i + 1];
            }
            Dictionary<int, string> peers = new Dictionary<int, string>();
            if (options.ContainsKey("--peers"))
            {
                foreach (string[] peer in options["--peers"].Split(',').Select(peer => peer.Split('=')))
                {
                    peers[int.Parse(peer[0])] = peer[1];
                }
            }
            Unit unit = new Unit(options["--address"], options["--system"], options["--password"], options["--version"], peers);
            if (options.ContainsKey("--update-ms"))
            {
                unit.UpdateMilliseconds = int.Parse(options["--update-ms"]);
            }
            unit.Start();
            Console.WriteLine("Unit stand-in at " + unit.Address + ", ports " + Unit.RemoteControlPort + " and " + Unit.WebPort);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] fields = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                int code;
                if (fields.Length > 0 && int.TryParse(fields[0], out code))
                {
                    unit.AddEvent(code, fields.Length > 1 ? fields[1] : "NONE", fields.Length > 2 ? fields[2] : "NONE", fields.Length > 3 ? fields[3] : "NONE", 0);
                }
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
