using System;
using System.IO;
using System.Reflection;
using GameServer;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture> { }

// The server stand-in on a free port, and the game started on it as the player starts it.
public class GameFixture : IDisposable
{
	public readonly Server Server = new Server();
	public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	public GameFixture()
	{
		Environment.SetEnvironmentVariable("MS_SERVER_URL", Server.Start());
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
	}

	// A new process of the game: the game's static singletons dropped, the saved data replaced
	// (pref_userid set when userid is given), PRSplashScene loaded and the title shown.
	public PlayerHost Start(string userid)
	{
		EngineHost.Reset();
		foreach (Type type in typeof(PRApplication).Assembly.GetTypes())
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!field.IsInitOnly && !field.IsLiteral && !field.FieldType.IsValueType && !type.IsGenericTypeDefinition)
					field.SetValue(null, null);
		PRApplication.IsResultView = false;
		if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
		Directory.CreateDirectory(DataPath);
		if (userid != null)
			File.WriteAllText(Path.Combine(DataPath, "playerprefs.json"), new JObject { { "pref_userid", userid } }.ToString());
		lock (Server.Received) Server.Received.Clear();
		Server.StatusOverride = null;
		PlayerHost host = new PlayerHost();
		host.Boot();
		host.Execute("wait 1");
		return host;
	}

	public void Dispose()
	{
		EngineHost.Reset();
		Server.Stop();
		try { Directory.Delete(DataPath, true); } catch (IOException) { }
	}
}
