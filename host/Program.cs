using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

/// <summary>
/// The host: plays the engine's part for the game's scripts. It builds the scene, runs frames at
/// Engine.FrameStep in step with the clock, and between frames runs the commands read from stdin
/// (HostCommands), one a line. `quit` or the end of stdin sends the app to the background and exits.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		HostCommands.RealTime = true;
		try
		{
			SceneSetup.Build();
		}
		catch (Exception e)
		{
			Console.WriteLine(HostCommands.ErrorLine(e));
		}
		Print(HostCommands.Frame());
		BlockingCollection<string> lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			for (string line; (line = Console.In.ReadLine()) != null;)
			{
				lines.Add(line);
			}
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();
		Stopwatch clock = Stopwatch.StartNew();
		long due = 0;
		while (!HostCommands.Quit)
		{
			string line;
			due += (long)(Engine.FrameStep * 1000);
			if (lines.TryTake(out line, (int)Math.Max(0, due - clock.ElapsedMilliseconds)) || lines.IsCompleted)
			{
				Print(HostCommands.Execute(line ?? "quit"));
				due = clock.ElapsedMilliseconds;
			}
			else
			{
				Print(HostCommands.Frame());
			}
		}
		// One more frame, so that what the pause started (the save's cloud upload) completes.
		Print(HostCommands.Frame());
		return 0;
	}

	static void Print(string text)
	{
		if (text.Length > 0)
		{
			Console.WriteLine(text);
		}
	}
}
