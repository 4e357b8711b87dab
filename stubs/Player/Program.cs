// Stands in for the Unity player's start: runs the game from standard input commands (see PlayerHost).
using System;
using System.Text;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string url = null;
			for (int i = 0; i + 1 < args.Length; i++) if (args[i] == "--server") url = args[i + 1];
			Console.OutputEncoding = new UTF8Encoding(false);
			PlayerHost.StartServerIfNeeded(url);
			PlayerHost host = new PlayerHost();
			host.Boot();
			string line;
			while ((line = Console.In.ReadLine()) != null && line.Trim() != "quit")
			{
				string output = host.Execute(line);
				if (output.Length > 0) Console.Out.WriteLine(output);
				Console.Out.Flush();
			}
			PlayerHost.StopServer();
			return 0;
		}
	}
}
