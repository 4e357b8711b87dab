// Stands in for the Unity player: starts the game server stand-in, builds each scene's root scripts, runs frames and takes the user's commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VacuumShaders.CurvedWorld;

namespace Player
{
	public class PlayerHost
	{
		static GameServer.Server _server;
		static string _dataPath;
		bool _dragging;   // a pointer drag since the last press

		// Starts the server stand-in on a free loopback port unless a URL is given; the game reads MS_SERVER_URL.
		// A server started here is new and empty, so the saved data (user id, cached URLs) starts empty too, unless PERSISTENT_DATA_PATH is set.
		public static string StartServerIfNeeded(string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				_server = new GameServer.Server();
				url = _server.Start();
				if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")))
				{
					_dataPath = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
					Directory.CreateDirectory(_dataPath);
					Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", _dataPath);
				}
			}
			Environment.SetEnvironmentVariable("MS_SERVER_URL", url);
			return url;
		}

		public static void StopServer()
		{
			if (_server != null) _server.Stop();
			_server = null;
			if (_dataPath != null) try { Directory.Delete(_dataPath, true); } catch (IOException) { }
			_dataPath = null;
		}

		public void Boot()
		{
			EngineHost.Reset();
			EngineHost.GameAssemblies = new List<Assembly> { typeof(PRSplashScene).Assembly };
			EngineHost.SceneBuilder = BuildScene;
			EngineHost.PrefabBuilder = BuildPrefab;
			EngineHost.LoadScene("PRSplashScene");
		}

		// The scene table: the root scripts of each scene that the code looks up by type or name, or that nothing else creates.
		public static void BuildScene(string scene)
		{
			switch (scene)
			{
				case "PRSplashScene":
					// Start scene: PRSplashScene on the camera (PRLogInLayout asks Camera.main for it); it puts the login layout on the Canvas.
					GameObject.Find("Main Camera").AddComponent<PRSplashScene>();
					break;
				case "PRUIScene":
					// Main menus: the PRUIScene root (pause hooks), PRCanvas under the Canvas (builds PRMainBackLayout), touches to PRCanvas.InputAction.
					PRUIScene ui = new GameObject("PRUIScene").AddComponent<PRUIScene>();
					PRCanvas canvas = AddCanvas();
					ui.PRCanvas = canvas.gameObject;
					AddActionManager(canvas, "InputAction");
					break;
				case "PRTutorialScene":
					// Tutorial: the PRTutorialScene root with its scene parts, PRCanvas as in PRUIScene, touches to PRCanvas and to the Dialog's PRScriptLayout.TouchBegin.
					PRTutorialScene tutorial = EngineHost.CreatePlaceholder("PRTutorialScene").AddComponent<PRTutorialScene>();
					PRCanvas tutorialCanvas = AddCanvas();
					AddActionManager(tutorialCanvas, "InputAction", tutorial.Dialog.GetComponent<PRScriptLayout>(), "TouchBegin");
					// The dialog is the scene's "Script" object, with the black "Hide" cover that a resume after the in-song tutorial shows.
					tutorial.Dialog.name = "Script";
					tutorial.Dialog.transform.Find("Hide");
					// The nickname form: its OK button hands the input's text object to EnterNickname.
					InputField nick = tutorial.Nickname.transform.Find("InputField").gameObject.AddComponent<InputField>();
					nick.textComponent = nick.transform.Find("Text").gameObject.AddComponent<Text>();
					tutorial.Nickname.transform.Find("btnOk").gameObject.AddComponent<Button>().onClick.AddListener(() => tutorial.EnterNickname(nick.textComponent.gameObject));
					break;
				case "PRGameLoadingScene":
					// Song loading: MSGameLoadingScene loads the chart, music and art, then loads PRGameScene.
					EngineHost.CreatePlaceholder("MSGameLoadingScene").AddComponent<MSGameLoadingScene>();
					break;
				case "PRGameScene":
					// In-song: MSGameScript with its scene parts, Curved World on the camera (MSGameScript asks Camera.main), touches to MSGameScript.InputAction.
					GameObject.Find("Main Camera").AddComponent<CurvedWorld_GlobalController>();
					MSGameScript game = EngineHost.CreatePlaceholder("MSGameScript").AddComponent<MSGameScript>();
					AddActionManager(game, "InputAction");
					// The music clock, the rail's intro that starts the song, and the HUD: life (its end at 0), combo digits, score gauge, judge pop-ups.
					EngineHost.CreatePlaceholder("MSSound").AddComponent<MSSound>();
					EngineHost.CreatePlaceholder("PRGameReadyAni").AddComponent<PRGameReadyAni>();
					Transform hud = EngineHost.CreatePlaceholder("CanvasFront").transform;
					hud.Find("LifePanel/Life G/Life");
					hud.Find("LifePanel").gameObject.AddComponent<MSGameLifeAni>();
					hud.Find("ComboPanel").gameObject.AddComponent<MSGameComboAni>();
					hud.Find("ScorePanel").gameObject.AddComponent<MSGameScoreAni>();
					hud.Find("JudgePanel").gameObject.AddComponent<PRGameJudgeAni>();
					break;
			}
		}

		// The prefab table: the inspector values of the prefabs whose code needs them and that nothing else sets.
		public static void BuildPrefab(string path, GameObject prefab)
		{
			switch (path)
			{
				case "Tutorial/Script":
					// The in-song dialog: MSGameScript.NextScript plays its first line itself, and its own touches go to its TouchBegin.
					PRScriptLayout script = prefab.GetComponent<PRScriptLayout>();
					script.PlayOnAwake = false;
					dActionManager manager = prefab.AddComponent<dActionManager>();
					manager.InputAction = new global::Delegate();
					manager.InputAction.events.Add(new DelegateMessage(script, "TouchBegin"));
					break;
				case "Prefab/PRCardDecoView":
					// The deco view's stone table, by the names the tutorial finds it and its first row under.
					Transform stones = prefab.transform.Find("_statTable");
					stones.name = "PRCardDecoTableView";
					stones.GetComponent<ScrollRect>().content.name = "Content";
					break;
				case "Prefab/PRCardPetInfoView":
					// The card info's exp bar is a filled image: its fill tween's end runs the deco result's next steps.
					prefab.transform.Find("_panCard/Pan_Exp/Prs").GetComponent<Image>().type = Image.Type.Filled;
					break;
				case "Prefab/PRResultScoreView":
					// The score view: its exp bar is a filled image (the fill tween's end runs the last steps the tutorial waits for),
					prefab.transform.Find("_prgExp").GetComponent<Image>().type = Image.Type.Filled;
					// and its reward table's cell is the reward cell.
					prefab.transform.Find("_cell").gameObject.AddComponent<PRResultRewardCell>();
					break;
			}
		}

		// PRCanvas under the Canvas, and the top bar (coin, gem, stamina, level, boost timer) that no code creates.
		static PRCanvas AddCanvas()
		{
			PRCanvas canvas = EngineHost.CreatePlaceholder("PRCanvas", GameObject.Find("Canvas").transform).AddComponent<PRCanvas>();
			Transform bar = EngineHost.CreatePlaceholder("PRTopBarView", GameObject.Find("Canvas").transform).AddComponent<PRTopBarView>().transform;
			EngineHost.CreatePlaceholder("txtBoostTime", bar).AddComponent<PRTopBarBoostTimeComp>();
			return canvas;
		}

		// dActionManager's InputAction as the scene wires it in the inspector: target component and method name, in pairs.
		static void AddActionManager(params object[] targetsAndMethods)
		{
			dActionManager manager = EngineHost.CreatePlaceholder("dActionManager").AddComponent<dActionManager>();
			manager.InputAction = new global::Delegate();
			for (int i = 0; i + 1 < targetsAndMethods.Length; i += 2)
				manager.InputAction.events.Add(new DelegateMessage((Component)targetsAndMethods[i], (string)targetsAndMethods[i + 1]));
		}

		// Runs one command line and returns what it prints ("" for nothing).
		public string Execute(string commandLine)
		{
			int pos = 0;
			string command = Token(commandLine, ref pos);
			if (command == null || command.StartsWith("#")) return "";
			string output;
			try
			{
				if (command == "wait")
				{
					EngineHost.Run(float.Parse(Token(commandLine, ref pos), CultureInfo.InvariantCulture));
					return "";
				}
				output = Run(command, commandLine, ref pos);
			}
			catch (Exception e)
			{
				output = "error: " + command + ": " + e.Message;
			}
			EngineHost.Frame();
			return output;
		}

		string Run(string command, string line, ref int pos)
		{
			switch (command)
			{
				case "tap":
				{
					string path = Token(line, ref pos), method = Token(line, ref pos), arg = Rest(line, pos, true);
					GameObject go = Find(path);
					if (go == null) return "error: no object " + path;
					if (method == null) return "error: tap PATH METHOD [ARG]";
					if (arg.Length == 0) go.SendMessage(method);
					else if (int.TryParse(arg, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n)) go.SendMessage(method, n);
					else go.SendMessage(method, arg);
					return "";
				}
				case "click":
				{
					string path = Token(line, ref pos);
					GameObject go = Find(path);
					if (go == null) return "error: no object " + path;
					Button[] buttons = go.GetComponents<Button>();
					if (buttons.Length == 0) return "error: no Button at " + path;
					buttons[0].onClick.Invoke();
					return "";
				}
				case "type":
				{
					string path = Token(line, ref pos);
					GameObject go = Find(path);
					if (go == null) return "error: no object " + path;
					InputField field = go.GetComponent<InputField>();   // a placeholder gets the prefab's field
					if (field == null) return "error: no InputField at " + path;
					field.text = Rest(line, pos, false);
					return "";
				}
				case "touch":
				{
					float x = float.Parse(Token(line, ref pos), CultureInfo.InvariantCulture);
					float y = float.Parse(Token(line, ref pos), CultureInfo.InvariantCulture);
					TouchPhase phase = (TouchPhase)Enum.Parse(typeof(TouchPhase), Token(line, ref pos), true);
					EngineHost.QueueTouch(new Vector2(x, y), phase);
					return "";
				}
				case "pointer":
				{
					// The EventSystem's pointer events to the object's handlers: down, drag (moves from the press), up (ends a drag).
					string path = Token(line, ref pos), phase = Token(line, ref pos), x = Token(line, ref pos), y = Token(line, ref pos);
					GameObject go = Find(path);
					if (go == null) return "error: no object " + path;
					if (y == null) return "error: pointer PATH down|drag|up X Y";
					PointerEventData data = new PointerEventData(null) { position = new Vector2(float.Parse(x, CultureInfo.InvariantCulture), float.Parse(y, CultureInfo.InvariantCulture)) };
					if (phase == "down") foreach (IPointerDownHandler handler in go.GetComponents<IPointerDownHandler>()) handler.OnPointerDown(data);
					else if (phase == "drag")
					{
						_dragging = true;
						foreach (IDragHandler handler in go.GetComponents<IDragHandler>()) handler.OnDrag(data);
					}
					else if (phase == "up")
					{
						foreach (IPointerUpHandler handler in go.GetComponents<IPointerUpHandler>()) handler.OnPointerUp(data);
						if (_dragging) foreach (IEndDragHandler handler in go.GetComponents<IEndDragHandler>()) handler.OnEndDrag(data);
						_dragging = false;
					}
					else return "error: pointer PATH down|drag|up X Y";
					return "";
				}
				case "pause":
					EngineHost.SendToAll("OnApplicationPause", true);
					return "";
				case "resume":
					EngineHost.SendToAll("OnApplicationPause", false);
					return "";
				case "show":
				{
					string path = Token(line, ref pos);
					StringBuilder sb = new StringBuilder();
					if (path == null)
					{
						foreach (GameObject root in EngineHost.RootObjects) Show(root, "/" + root.name, 0, sb);
					}
					else
					{
						GameObject go = Find(path);
						if (go == null) return "error: no object " + path;
						Show(go, FullPath(go.transform), 0, sb);
					}
					return sb.ToString().TrimEnd('\n');
				}
				case "quit":
					return "";
				default:
					return "error: unknown command " + command;
			}
		}

		static GameObject Find(string path) { return path == null ? null : GameObject.Find(path); }

		static string FullPath(Transform t) { return t.parent == null ? "/" + t.name : FullPath(t.parent) + "/" + t.name; }

		// One line per active object: indent, full path, the Text's or InputField's text in quotes, the Image's sprite in brackets, a Slider's =value, a web view's <url>.
		static void Show(GameObject go, string path, int depth, StringBuilder sb)
		{
			if (!go.activeSelf) return;
			sb.Append(' ', depth * 2).Append(path);
			Text[] texts = go.GetComponents<Text>();
			InputField[] fields = go.GetComponents<InputField>();
			if (texts.Length > 0) sb.Append(" \"").Append(texts[0].text).Append('"');
			else if (fields.Length > 0) sb.Append(" \"").Append(fields[0].text).Append('"');
			Image[] images = go.GetComponents<Image>();
			if (images.Length > 0 && images[0].sprite != null) sb.Append(" [").Append(images[0].sprite.name).Append(']');
			Slider[] sliders = go.GetComponents<Slider>();
			if (sliders.Length > 0) sb.Append(" =").Append(sliders[0].value);
			WebViewObject[] webViews = go.GetComponents<WebViewObject>();
			if (webViews.Length > 0) sb.Append(" <").Append(webViews[0].url).Append('>');
			sb.Append('\n');
			Transform t = go.transform;
			for (int i = 0; i < t.childCount; i++)
			{
				Transform child = t.GetChild(i);
				Show(child.gameObject, path + "/" + child.name, depth + 1, sb);
			}
		}

		// The next word, or a "quoted" phrase; null at the end of the line.
		static string Token(string line, ref int pos)
		{
			while (pos < line.Length && char.IsWhiteSpace(line[pos])) pos++;
			if (pos >= line.Length) return null;
			int start = pos;
			if (line[pos] == '"')
			{
				int end = line.IndexOf('"', pos + 1);
				if (end < 0) end = line.Length;
				pos = Math.Min(end + 1, line.Length);
				return line.Substring(start + 1, end - start - 1);
			}
			while (pos < line.Length && !char.IsWhiteSpace(line[pos])) pos++;
			return line.Substring(start, pos - start);
		}

		static string Rest(string line, int pos, bool unquote)
		{
			string rest = line.Substring(Math.Min(pos, line.Length)).TrimStart().TrimEnd('\r', '\n');
			if (unquote && rest.Length >= 2 && rest[0] == '"' && rest[rest.Length - 1] == '"') rest = rest.Substring(1, rest.Length - 2);
			return rest;
		}
	}
}
