using System;

namespace Host
{
    /// <summary>The start: builds the assets and scenes Unity would load, then runs the frame loop on typed commands.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            SettingsAndNetworkParts.StartEchoServer();
            Boot.Start();
            Commands.Run(Console.In);
            return 0;
        }
    }
}
