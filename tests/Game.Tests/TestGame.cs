using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's singletons are global state: no test runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game for a test as the host does: a fresh data folder, the game server stand-in on
/// a free port, the scene built by SceneSetup, and a few frames for the boot.
/// </summary>
public static class TestGame
{
	static GameServer server;

	public static string ResourcesRoot
	{
		get
		{
			for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
			{
				string candidate = Path.Combine(d.FullName, "src", "Resources");
				if (Directory.Exists(candidate))
				{
					return candidate;
				}
			}
			throw new DirectoryNotFoundException("src/Resources");
		}
	}

	/// <summary>
	/// The server stand-in, started once for the test run.
	/// </summary>
	public static GameServer Server
	{
		get
		{
			if (server == null)
			{
				server = new GameServer(GameServer.FreePort());
				server.Start();
			}
			return server;
		}
	}

	/// <summary>
	/// A new game in a new data folder (or in the given one, to start again where it was left).
	/// </summary>
	public static GameplayScene Start(string dataFolder = null, bool online = true)
	{
		Engine.Reset();
		ForgetGameState();
		Engine.ResourcesRoot = ResourcesRoot;
		Engine.PersistentDataPath = dataFolder ?? NewDataFolder();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", online ? Server.Url : "http://127.0.0.1:9");
		GameplayScene scene = SceneSetup.Build();
		Engine.Advance(1f);
		return scene;
	}

	/// <summary>
	/// Runs the action as on a device set to that culture (e.g. "th-TH").
	/// </summary>
	public static void InCulture(string name, Action action)
	{
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo(name);
		try
		{
			action();
		}
		finally
		{
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
	}

	/// <summary>
	/// Frames until the condition holds (the server answers in real time).
	/// </summary>
	public static void Until(Func<bool> condition)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!condition())
		{
			Assert.True(clock.ElapsedMilliseconds < 15000, "timed out");
			Engine.Tick();
			System.Threading.Thread.Sleep(1);
		}
	}

	public static string NewDataFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		return folder;
	}

	/// <summary>
	/// Drops the game's singletons and observers, as a new process would start without them.
	/// </summary>
	static void ForgetGameState()
	{
		foreach (Type type in typeof(GameManager).Assembly.GetTypes())
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (field.FieldType == type && !field.IsInitOnly && !field.IsLiteral)
				{
					field.SetValue(null, null);
				}
			}
		}
		FieldInfo observers = typeof(NotificationCenter).GetField("observers", BindingFlags.Static | BindingFlags.NonPublic);
		((System.Collections.IDictionary)observers.GetValue(null)).Clear();
	}
}
