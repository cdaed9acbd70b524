// The stand-in game server's command line (see Server.cs):
//   GameServer --port 6101 [--portal-port 8080]
// serves on 127.0.0.1 until it reads "quit" on standard input (or is ended; with no input, until then). Every other
// line read there is an operator's (Operator.cs), and what it did is printed.
using System;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 6101;
			int portalPort = 0;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--port")
					port = int.Parse(args[i + 1]);
				else if (args[i] == "--portal-port")
					portalPort = int.Parse(args[i + 1]);
				else
				{
					Console.Error.WriteLine("usage: GameServer --port 6101 [--portal-port 8080]");
					return 2;
				}
			}
			Server server = new Server();
			server.Start(port, portalPort);
			Console.WriteLine("game server on 127.0.0.1:" + server.Port + (portalPort != 0 ? ", portal on http://127.0.0.1:" + server.PortalPort + "/" : ""));
			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
				if (line.Trim() != "")
					Console.WriteLine(Operator.Run(server, line));
			}
			if (line == null)
				System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
			server.Stop();
			return 0;
		}
	}
}
