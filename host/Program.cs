using System;
using System.Globalization;

namespace ThePinnacleOfLife.Host
{
    /// <summary>
    /// dotnet run --project host -- [--server URL] [--data DIR] [--seed N] [--gm], then commands on
    /// standard input: click PATH, type PATH TEXT, wait SECONDS, show.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            HostOptions options = new HostOptions();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--server": options.Server = args[++i]; break;
                    case "--data": options.DataDir = args[++i]; break;
                    case "--seed": options.Seed = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
                    case "--gm": options.Gm = true; break;
                    default:
                        Console.Error.WriteLine("usage: host [--server URL] [--data DIR] [--seed N] [--gm]");
                        return 2;
                }
            }
            GameHost host = new GameHost(options, Console.Out);
            string line;
            while ((line = Console.In.ReadLine()) != null)
                host.Execute(line);
            return 0;
        }
    }
}
