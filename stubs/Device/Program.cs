// Stand-in for the phone and the host: the start. It starts the stand-in servers on 127.0.0.1,
// launches the app's MainLauncher activity the way Android would, then reads device actions from
// standard input, one a line, and prints what the app shows and does.
//
//   dotnet run --project stubs/Device [-- --data DIR] [--port N] [--network off]
//
// DIR is the app's data folder, kept between runs (default ~/.testmobileapp-device).
using System;
using System.IO;
using StandInServers;

namespace StandInDevice
{
    static class Program
    {
        static int Main(string[] args)
        {
            string dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".testmobileapp-device");
            int port = 0;
            bool networkOn = true;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--data": dataDir = Path.GetFullPath(args[i + 1]); break;
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--network": networkOn = args[i + 1] != "off"; break;
                    default:
                        Console.Error.WriteLine("usage: StandIn.Device [--data DIR] [--port N] [--network off]");
                        return 2;
                }
            }
            using (var servers = ServerHost.Start(port))
            {
                Console.WriteLine("device: servers on " + servers.ProxyAddress + ", app data in " + dataDir);
                var phone = new Phone(dataDir, servers.ProxyAddress, Console.WriteLine) { NetworkOn = networkOn };
                phone.Launch();
                string line;
                while (phone.Running && (line = Console.ReadLine()) != null)
                {
                    if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#"))
                    {
                        Console.WriteLine("> " + line.Trim());
                        phone.Do(line);
                    }
                }
            }
            return 0;
        }
    }
}
