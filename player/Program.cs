// The host's part (what Unity and the scene files would do, and no more): it registers each scene's
// GameObjects that the game looks up, starts the game's server stand-in (stubs/GameServer), loads
// the title scene and runs frames through the Unity stand-in's loop. A person drives it as a device:
// lines on standard input,
//   tap NAME       taps the visible display object of that name (uniSWF stand-in's Stage.Tap), else
//                  clicks the active uGUI Button of that GameObject name
//   wait SECONDS   runs frames for that long
//   names          lists the names that can be tapped (display objects, then uGUI Buttons, then the 3D objects
//                  tap and touch reach: a battle's board cells, bench pieces and touch areas)
//   quit           ends
// and whenever a screen settles the texts it shows (the TextFields on the stages, the game's
// bitmap-font numbers, and the uGUI views' texts) are printed.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Battles;
using EvdeMex.App.ReversiD.Battles.Presentations.Pieces;
using EvdeMex.App.ReversiD.Main;
using EvdeMex.App.ReversiD.Main.Utils;
using pumpkin.display;
using pumpkin.text;
using TouchScript.Gestures;
using TouchScript.Layers;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
	public static class Program
	{
		/// <summary>A screen has settled when its texts stay the same this long.</summary>
		private const float SETTLE_SECONDS = 0.5f;
		private const int AUDIO_SOURCES = 8;
		private const string FRONT_2D_CAMERA = "2D Camera Front";

		private static string sShownTexts = string.Empty;
		private static string sLastTexts = string.Empty;
		private static double sUnchangedSince;
		private static readonly Stopwatch sClock = Stopwatch.StartNew();
		// REVERSID_UNPACED=1: frames follow each other at once instead of at the app's frame rate (a second device in a test).
		private static readonly bool sUnpaced = Environment.GetEnvironmentVariable("REVERSID_UNPACED") == "1";

		public static int Main(string[] args)
		{
			Setup();

			// The game's server stand-in, on a free port, with the protocol's key shared
			// through the settings the game reads; both may be given from outside instead.
			if (Environment.GetEnvironmentVariable("REVERSID_AES_KEY") == null)
			{
				Environment.SetEnvironmentVariable("REVERSID_AES_KEY", Guid.NewGuid().ToString("N"));
			}
			if (Environment.GetEnvironmentVariable("REVERSID_SERVER") == null)
			{
				// The users' state kept by the server in REVERSID_SERVER_STATE, by default beside the player's data.
				var server = GameServer.Server.Start(0, Path.Combine(Application.streamingAssetsPath, "Jsons/Dev/_DummyAPI"),
					Environment.GetEnvironmentVariable("REVERSID_SERVER_STATE") ?? Path.Combine(Application.DataRoot, "GameServer"));
				Environment.SetEnvironmentVariable("REVERSID_SERVER", server.Url);
			}

			SceneManager.LoadScene(ApplicationMain.TITLE_SCENE);

			var input = new BlockingCollection<string>();
			var reader = new Thread(() => {
				string line;
				while ((line = Console.ReadLine()) != null) { input.Add(line); }
				input.CompleteAdding();
			}) { IsBackground = true };
			reader.Start();

			while (!HostLoop.QuitRequested)
			{
				string line;
				if (input.TryTake(out line))
				{
					if (!Run(line.Trim())) { break; }
				}
				else if (input.IsCompleted)
				{
					break;
				}
				else
				{
					Frame();
				}
			}
			return 0;
		}

		/// <summary>
		/// The device (the game's Android build), its installed StreamingAssets and the scenes;
		/// the title scene is then loaded with SceneManager.LoadScene(ApplicationMain.TITLE_SCENE)
		/// (tests do the same).
		/// </summary>
		public static void Setup()
		{
			if (Environment.GetEnvironmentVariable("UNITY_STANDIN_PLATFORM") == null)
			{
				Environment.SetEnvironmentVariable("UNITY_STANDIN_PLATFORM", "Android");
			}
			InstallStreamingAssets();
			InstallResources();
			RegisterScenes();
		}

		/// <summary>
		/// Each scene's objects as its scene file holds them: the 2D cameras with their uniSWF
		/// stage, the tagged cameras the code finds, and the scene's root component.
		/// </summary>
		public static void RegisterScenes()
		{
			// Every scene's front 2D camera has this name; it holds the stage that
			// MovieClipOverlayCameraBehaviour.instance gives.
			MovieClipOverlayCameraBehaviour.overlayCameraName = FRONT_2D_CAMERA;

			SceneManager.RegisterScene(ApplicationMain.TITLE_SCENE, () => {
				Overlay2DCamera(FRONT_2D_CAMERA, null);
				var app = new GameObject("ApplicationMain");
				app.AddComponent<ApplicationMain>();
				app.AddComponent<AssetOperationManager>();
				app.AddComponent<HardKeyInputService>();
				app.AddComponent<ImageStore>();
				// The sound: two music channels and a pool of AudioSources for the rest, as the
				// scene's inspector sets them.
				var audio = new GameObject("AudioManager");
				audio.transform.SetParent(app.transform, false);
				var sources = new List<AudioSource>();
				for (int i = 0; i < AUDIO_SOURCES; i++) { sources.Add(audio.AddComponent<AudioSource>()); }
				SetSerializedField(audio.AddComponent<AudioManager>(), "audioSources", sources);
			});
			SceneManager.RegisterScene("Main", () => {
				Overlay2DCamera("2D Camera Foreground", "Main2DForegroundCamera");
				Overlay2DCamera(FRONT_2D_CAMERA, "Main2DFrontCamera").AddComponent<SwipeRecognizer>();
				Overlay2DCamera("2D Camera Back", "Main2DBackCamera");
				Camera3D("3D Camera Front", "Main3DFrontCamera");
				Camera3D("3D Camera Back", "Main3DBackCamera");
				new GameObject("MainScene").AddComponent<MainScene>();
			});
			// The gacha machine's scene, loaded additively over Main for a draw.
			SceneManager.RegisterScene("GachaMachine", () => {
				new GameObject("GachaMachine").AddComponent<GachaMachineMain>();
			});
			// The battle top's scene (the home's uGUI views over Main, and the 3D behind them), loaded additively.
			SceneManager.RegisterScene("BattleTop", () => {
				var top = new GameObject("BattleTop");
				var canvas = new GameObject("Canvas");
				canvas.transform.SetParent(top.transform, false);
				canvas.AddComponent<Canvas>();
				var raycaster = canvas.AddComponent<UnityEngine.UI.GraphicRaycaster>();
				var scene = top.AddComponent<EvdeMex.App.ReversiD.Main.Views.BattleTopScene>();
				scene.CenterArea = new GameObject("CenterArea").AddComponent<RectTransform>();
				scene.CenterArea.SetParent(canvas.transform, false);
				scene.Content2D = new GameObject("Content2D").transform;
				scene.Content2D.SetParent(canvas.transform, false);
				scene.Camera2D = Camera3D("BattleTop2DCamera", null).GetComponent<Camera>();
				scene.Camera2D.transform.SetParent(top.transform, false);
				scene.Camera3D = Camera3D("BattleTop3DCamera", null).GetComponent<Camera>();
				scene.Camera3D.gameObject.AddComponent<Animator>();
				scene.Camera3D.transform.SetParent(top.transform, false);
				scene.Content3D = new GameObject("Content3D").transform;
				scene.Content3D.SetParent(top.transform, false);
				SetSerializedField(scene, "m_GraphicRaycaster", raycaster);
			});
			SceneManager.RegisterScene("BattleMain", () => {
				Overlay2DCamera(FRONT_2D_CAMERA, null).AddComponent<global::Overlay2DCamera>();
				Camera3D("OverlayParticlesCamera", null).AddComponent<EvdeMex.App.ReversiD.Presentations.OverlayParticlesCamera>();
				// CameraWork moves the battle camera, its first child.
				var rig = new GameObject("CameraWork");
				rig.AddComponent<CameraWork>();
				Camera3D("BattleMainCam", "MainCamera").transform.SetParent(rig.transform, false);
				var otherCam = new GameObject("OtherCam");
				Camera3D("Main3DBackCamera", null).transform.SetParent(otherCam.transform, false);
				new GameObject("TouchScript").AddComponent<FullscreenLayer>();
				new GameObject("chatHitArea").AddComponent<TapGesture>();
				new GameObject("menuHitArea").AddComponent<TapGesture>();
				// The backstage's four touch areas, slot i showing the bench's card i.
				for (int i = 0; i < 4; i++)
				{
					var slot = new GameObject("BackStagePiece" + i);
					slot.AddComponent<LongPressGesture>();
					slot.AddComponent<MetaGesture>();
					slot.AddComponent<PanGesture>();
					slot.AddComponent<TapGesture>();
					var touch = slot.AddComponent<PieceOnBackstageInteraction>();
					typeof(PieceInteraction).GetField("index", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(touch, i);
				}
				new GameObject("Battle").AddComponent<BattleMain>();
			});
		}

		/// <summary>
		/// What a scene file does for a [SerializeField]: the value is in place before Awake
		/// (behaviours made while a scene is built wake once it is built).
		/// </summary>
		private static void SetSerializedField(object component, string name, object value)
		{
			component.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(component, value);
		}

		private static GameObject Overlay2DCamera(string name, string tag)
		{
			var go = Camera3D(name, tag);
			go.AddComponent<MovieClipOverlayCameraBehaviour>();
			return go;
		}

		private static GameObject Camera3D(string name, string tag)
		{
			var go = new GameObject(name);
			if (tag != null) { go.tag = tag; }
			go.AddComponent<Camera>();
			return go;
		}

		/// <summary>
		/// What the app's package ships in StreamingAssets (player/StreamingAssets): the settings
		/// naming the bundles shipped with it. Art is missing, so each of those bundles is a blank
		/// file.
		/// </summary>
		public static void InstallStreamingAssets()
		{
			var source = FindFolder(AppContext.BaseDirectory, "StreamingAssets") ?? FindFolder(Path.Combine(Environment.CurrentDirectory, "player"), "StreamingAssets");
			if (source == null) { return; }
			var target = Application.streamingAssetsPath;
			foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
			{
				var copy = Path.Combine(target, Path.GetRelativePath(source, file));
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				File.Copy(file, copy, true);
				if (Path.GetFileName(file) != "embedsettings.txt") { continue; }
				using (var settings = JsonDocument.Parse(File.ReadAllText(file)))
				{
					foreach (var name in settings.RootElement.GetProperty("AssetBundleNames").EnumerateArray())
					{
						var bundle = Path.Combine(Path.GetDirectoryName(copy), name.GetString());
						Directory.CreateDirectory(Path.GetDirectoryName(bundle));
						if (!File.Exists(bundle)) { File.WriteAllBytes(bundle, new byte[0]); }
					}
				}
			}
		}

		/// <summary>
		/// The files of the project's Resources folders (Resources.Load reads them from the data folder),
		/// and what the bundles' prefabs hold (player/AssetBundles, read as the stand-in reads a bundle).
		/// </summary>
		public static void InstallResources()
		{
			foreach (var folder in new[] { "Resources", "AssetBundles" })
			{
				// player/AssetBundles is read where it is, in the project's folder above the program.
				var source = folder == "Resources" ? FindFolder(AppContext.BaseDirectory, folder) ?? FindFolder(Path.Combine(Environment.CurrentDirectory, "player"), folder)
					: FindFolder(AppContext.BaseDirectory, "player/" + folder) ?? FindFolder(Environment.CurrentDirectory, "player/" + folder);
				if (source == null) { continue; }
				foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
				{
					var copy = Path.Combine(folder == "Resources" ? Resources.Folder : AssetBundle.Folder, Path.GetRelativePath(source, file));
					Directory.CreateDirectory(Path.GetDirectoryName(copy));
					File.Copy(file, copy, true);
				}
			}
		}

		/// <summary>
		/// The folder of that name in the folder given or the nearest one above it, or null.
		/// </summary>
		private static string FindFolder(string folder, string name)
		{
			while (folder != null && !Directory.Exists(Path.Combine(folder, name)))
			{
				folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
			}
			return (folder == null) ? null : Path.Combine(folder, name);
		}

		/// <returns>false to end.</returns>
		public static bool Run(string line)
		{
			if (line.Length == 0) { return true; }
			var space = line.IndexOf(' ');
			var command = (space < 0) ? line : line.Substring(0, space);
			var arg = (space < 0) ? string.Empty : line.Substring(space + 1).Trim();
			switch (command)
			{
				case "tap":
					var target = GameObject.Find(arg);
					if (Stage.Tap(arg) != null) { Console.WriteLine("> tapped " + arg); }
					else if (ClickButton(arg)) { Console.WriteLine("> clicked " + arg); }
					else if (target != null && Camera.main != null)
					{
						// A 3D object (a board cell): a finger on its point of the screen.
						Input.SimulateTouch(Camera.main.WorldToScreenPoint(target.transform.position), TouchPhase.Began);
						Console.WriteLine("> touched " + arg);
					}
					else { Console.WriteLine("> no visible object named '" + arg + "'"); }
					Frame();
					return true;
				case "touch":
					var touched = GameObject.Find(arg);
					if (touched == null) { Console.WriteLine("> no object named '" + arg + "'"); }
					else { TouchScript.TouchManager.Tap(touched); Console.WriteLine("> touched " + arg); }
					Frame();
					return true;
				case "scroll":
					// The topmost visible list moves DY pixels toward its end (a negative DY toward its start).
					var lists = new List<ScrollView>();
					foreach (var stage in Stage.all) { CollectLists(stage, lists); }
					float dy;
					if (lists.Count == 0 || !float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dy)) { Console.WriteLine("> no list to scroll"); return true; }
					var list = lists[lists.Count - 1];
					list.ScrollY = Mathf.Clamp(list.ScrollY - dy, list.MinScrollY, list.MaxScrollY);
					Frame();
					return true;
				case "page":
					// What a tap on the shown web page's link sends to the game (the stand-in web view runs no page).
					if (WebViewObject.Shown == null) { Console.WriteLine("> no web page shown"); }
					else { WebViewObject.Shown.CallFromPage(arg); Console.WriteLine("> page sent " + arg); }
					Frame();
					return true;
				case "type":
					// The open keyboard gets TEXT and is closed as done (tap the text field first).
					var keyboard = TouchScreenKeyboard.Shown;
					if (keyboard == null || !keyboard.active) { Console.WriteLine("> no keyboard open"); }
					else { keyboard.text = arg; keyboard.status = TouchScreenKeyboard.Status.Done; keyboard.active = false; Console.WriteLine("> typed " + arg); }
					Frame();
					return true;
				case "wait":
					float seconds;
					if (!float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds)) { seconds = 1f; }
					var end = sClock.Elapsed.TotalSeconds + seconds;
					while (sClock.Elapsed.TotalSeconds < end && !HostLoop.QuitRequested) { Frame(); }
					return true;
				case "names":
					Console.WriteLine("> " + string.Join(", ", Names()));
					return true;
				case "quit":
					return false;
				default:
					Console.WriteLine("> commands: tap NAME, touch NAME, scroll DY, page MESSAGE, type TEXT, wait SECONDS, names, quit");
					return true;
			}
		}

		/// <summary>
		/// What `names` lists: the display objects, the uGUI Buttons, then the 3D objects a finger reaches by
		/// name (tap's ray hits their Collider: a board cell; touch raises their Gesture: a bench piece, menuHitArea),
		/// each once, as GameObject.Find finds it for tap and touch.
		/// </summary>
		public static IEnumerable<string> Names()
		{
			var objects = UnityEngine.Object.FindObjectsOfType<Collider>().Where(c => c.enabled).Select(c => c.gameObject)
				.Concat(UnityEngine.Object.FindObjectsOfType<Gesture>().Where(g => g.enabled).Select(g => g.gameObject)).ToList();
			return Stage.VisibleNames().Concat(ButtonNames()).Concat(objects.Select(o => o.name).Distinct().Where(n => objects.Contains(GameObject.Find(n))));
		}

		/// <summary>
		/// The active uGUI Buttons a finger reaches: their canvas takes raycasts.
		/// </summary>
		private static IEnumerable<UnityEngine.UI.Button> Buttons()
		{
			return UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>().Where(b => b.IsActive() && b.IsInteractable()
				&& (b.GetComponentInParent<UnityEngine.UI.GraphicRaycaster>() == null || b.GetComponentInParent<UnityEngine.UI.GraphicRaycaster>().enabled));
		}

		public static IEnumerable<string> ButtonNames()
		{
			return Buttons().Select(b => b.gameObject.name);
		}

		/// <summary>
		/// A finger's press, release and click on the active uGUI Button of that GameObject name.
		/// </summary>
		public static bool ClickButton(string name)
		{
			var button = Buttons().FirstOrDefault(b => b.gameObject.name == name);
			if (button == null) { return false; }
			var pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { button = UnityEngine.EventSystems.PointerEventData.InputButton.Left };
			UnityEngine.EventSystems.ExecuteEvents.Execute(button.gameObject, pointer, UnityEngine.EventSystems.ExecuteEvents.pointerDownHandler);
			UnityEngine.EventSystems.ExecuteEvents.Execute(button.gameObject, pointer, UnityEngine.EventSystems.ExecuteEvents.pointerUpHandler);
			UnityEngine.EventSystems.ExecuteEvents.Execute(button.gameObject, pointer, UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
			return true;
		}

		/// <summary>
		/// One frame at the app's frame rate, in real time (the HTTP answers come in real time);
		/// then, once the texts shown have stayed the same a while, they are printed if new.
		/// </summary>
		private static void Frame()
		{
			var watch = Stopwatch.StartNew();
			int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
			float delta = 1f / fps;
			HostLoop.RunFrame(delta);

			var texts = ShownTexts();
			if (texts != sLastTexts)
			{
				sLastTexts = texts;
				sUnchangedSince = sClock.Elapsed.TotalSeconds;
			}
			else if (texts != sShownTexts && sClock.Elapsed.TotalSeconds - sUnchangedSince >= SETTLE_SECONDS)
			{
				sShownTexts = texts;
				Console.WriteLine("---- screen ----");
				Console.WriteLine(texts);
				Console.WriteLine("----------------");
			}

			var rest = (int)(delta * 1000) - (int)watch.ElapsedMilliseconds;
			if (rest > 0 && !sUnpaced) { Thread.Sleep(rest); }
		}

		/// <summary>
		/// The texts on the live stages now, one a line, back to front.
		/// </summary>
		public static string ShownTexts()
		{
			var lines = new List<string>();
			foreach (var stage in Stage.all) { CollectTexts(stage, lines); }
			// The uGUI views' texts.
			foreach (var text in UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>()) { if (text.isActiveAndEnabled && text.text.Length > 0) { lines.Add(text.text); } }
			return string.Join("\n", lines);
		}

		private static void CollectTexts(DisplayObjectContainer container, List<string> lines)
		{
			for (int i = 0; i < container.numChildren; i++)
			{
				var child = container.getChildAt(i);
				if (!child.visible || child.alpha <= 0f) { continue; }
				var field = child as TextField;
				if (field != null && !string.IsNullOrEmpty(field.text)) { lines.Add(field.text); }
				// The game's own bitmap-font numbers.
				var number = child as BitmapFontDisplay;
				if (number != null && !string.IsNullOrEmpty(number.String)) { lines.Add(number.String); continue; }
				var children = child as DisplayObjectContainer;
				if (children != null) { CollectTexts(children, lines); }
			}
		}

		private static void CollectLists(DisplayObjectContainer container, List<ScrollView> lists)
		{
			for (int i = 0; i < container.numChildren; i++)
			{
				var child = container.getChildAt(i) as DisplayObjectContainer;
				if (child == null || !child.visible) { continue; }
				if (child is ScrollView) { lists.Add((ScrollView)child); }
				CollectLists(child, lists);
			}
		}
	}
}
