// Stand-in for the game's HTTP backend (the real servers are not available here).
using System;
using System.Runtime.InteropServices;
using System.Threading;

/// <summary>
/// Runs the backend on the port in GAME_SERVER_PORT (default 8080) until stdin closes,
/// SIGTERM or Ctrl-C.
/// </summary>
internal static class Program
{
	private static int Main()
	{
		int port = 8080;
		string setting = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
		if (!string.IsNullOrEmpty(setting))
		{
			port = int.Parse(setting);
		}

		GameServer server = new GameServer(port);
		server.Start();
		Console.WriteLine("game server on " + server.Url);

		ManualResetEventSlim stop = new ManualResetEventSlim();
		Console.CancelKeyPress += (sender, e) =>
		{
			e.Cancel = true;
			stop.Set();
		};
		using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, context =>
		{
			context.Cancel = true;
			stop.Set();
		}))
		{
			Thread stdin = new Thread(() =>
			{
				while (Console.In.ReadLine() != null)
				{
				}
				stop.Set();
			});
			stdin.IsBackground = true;
			stdin.Start();

			stop.Wait();
		}

		server.Stop();
		return 0;
	}
}
