using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using GameServer;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using Object = UnityEngine.Object;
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
	// (pref_userid set when userid is given, or the prefs given), PRSplashScene loaded and the title shown.
	public PlayerHost Start(string userid, JObject prefs = null)
	{
		EngineHost.Reset();
		foreach (Type type in typeof(PRApplication).Assembly.GetTypes())
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!field.IsInitOnly && !field.IsLiteral && !field.FieldType.IsValueType && !type.IsGenericTypeDefinition)
					field.SetValue(null, null);
		PRApplication.IsResultView = false;
		if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
		Directory.CreateDirectory(DataPath);
		if (userid != null || prefs != null)
			File.WriteAllText(Path.Combine(DataPath, "playerprefs.json"), (prefs ?? new JObject { { "pref_userid", userid } }).ToString());
		lock (Server.Received) Server.Received.Clear();
		Server.StatusOverride = null;
		Server.AppVersion = null;
		Server.ResetUsers();
		PlayerHost host = new PlayerHost();
		host.Boot();
		host.Execute("wait 1");
		return host;
	}

	// Start as the user and tap the title's start: the home screen (PRMainView) for a returning user.
	public PlayerHost Home(string userid, JObject prefs = null)
	{
		PlayerHost host = Start(userid, prefs);
		TapStart(host);
		return host;
	}

	public static void TapStart(PlayerHost host)
	{
		Assert.Equal("", Tap(host, Object.FindObjectOfType<PRLogInLayout>(), "btnStartTouch"));
		host.Execute("wait 3");
	}

	public static string PathOf(GameObject go)
	{
		return go.transform.parent == null ? "/" + go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
	}

	// The player's `tap PATH METHOD [ARG]` on the component's object; "" when it went through.
	public static string Tap(PlayerHost host, Component target, string method, object arg = null)
	{
		return host.Execute("tap \"" + PathOf(target.gameObject) + "\" " + method + (arg == null ? "" : " " + arg));
	}

	// The digits a dNumber shows, read off its digit images' sprites.
	public static string Digits(dNumber number)
	{
		StringBuilder sb = new StringBuilder();
		foreach (Transform digit in number.transform)
		{
			string sprite = digit.GetComponent<UnityEngine.UI.Image>().sprite.name;
			sb.Append(sprite.Substring(sprite.LastIndexOf('_') + 1));
		}
		return sb.ToString();
	}

	// The endpoints the server received, in order, and the requests of one endpoint.
	public string[] Endpoints()
	{
		lock (Server.Received) return Server.Received.Select(r => r.Endpoint).ToArray();
	}

	public JObject[] Requests(string endpoint)
	{
		lock (Server.Received) return Server.Received.Where(r => r.Endpoint == endpoint).Select(r => r.Data).ToArray();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		Server.Stop();
		try { Directory.Delete(DataPath, true); } catch (IOException) { }
	}
}
