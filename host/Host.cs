// The start: plays the part of the host program. It builds each scene's objects as its scene file would,
// runs frames, takes typed commands as clicks and keys, and prints what is on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook.Unity.Example;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
	/// <summary>
	/// The colours handed to Tile in scene 2; Colour compares a toggle's graphic against them to
	/// print yellow or grey.
	/// </summary>
	static readonly Color yellow = new Color(1, 0.9f, 0.2f, 1);
	static readonly Color grey = new Color(0.5f, 0.5f, 0.5f, 1);
	static readonly Color green = new Color(0.3f, 1, 0.3f, 1);

	/// <summary>
	/// Arguments: platform (default OSXEditor), first scene (default "0").
	/// </summary>
	public static void Main(string[] args)
	{
		// Platform names match case-insensitively, so android works; an unknown name throws here,
		// outside the loop's catch, so the program stops before the first screen.
		Start(args.Length > 0 ? Enum.Parse<RuntimePlatform>(args[0], true) : RuntimePlatform.OSXEditor, args.Length > 1 ? args[1] : "0");
		Console.WriteLine(Screen());
		// Runs until standard input ends; a stub dialog opened during a command reads its answer
		// from this same input, taking the next line.
		for (string line; (line = Console.ReadLine()) != null;)
		{
			try
			{
				Console.WriteLine(Do(line));
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException)
			{
				Console.WriteLine(e.Message);
			}
		}
	}

	/// <summary>
	/// The platform is set and the builder hooked before the load, since LoadScene calls
	/// Engine.build and the new scripts' Awake may read the platform; the one frame then runs their
	/// Start.
	/// </summary>
	public static void Start(RuntimePlatform platform, string scene)
	{
		Application.platform = platform;
		Engine.build = Build;
		SceneManager.LoadScene(scene);
		Engine.Frame();
	}

	/// <summary>
	/// Runs one typed command, then one frame, and returns the screen.
	/// </summary>
	public static string Do(string command)
	{
		// Splits once, so type hello world gives the argument hello world, and a command with no
		// argument gets an empty one.
		var words = command.Trim().Split(' ', 2);
		var arg = words.Length > 1 ? words[1] : "";
		switch (words[0])
		{
			// N counts from 1 in the order Screen printed; Selectables walks the same objects in
			// the same order and is taken before the frame, so it matches the screen last shown.
			case "click": ((IPointerClickHandler)Selectables()[int.Parse(arg) - 1]).OnPointerClick(new PointerEventData()); break;
			case "key": Engine.Press(Enum.Parse<KeyCode>(arg, true)); break;
			// type and press only leave the text or label waiting; the next frame's OnGUI pass
			// takes them at the first text field, or at the button with exactly that label.
			case "type": Engine.typed = arg; break;
			case "press": Engine.pressed = arg; break;
			// Frames of 0.02 s run until the time has passed, so wait 1 is 50 frames, plus the one
			// frame every command runs.
			case "wait": Engine.Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
			case "resume": Engine.Resume(); break;
			default: return "commands: click N, key K, type TEXT, press LABEL, wait S, resume";
		}
		Engine.Frame();
		return Screen();
	}

	public static List<Selectable> Selectables() => Engine.Live().OfType<Selectable>().ToList();

	/// <summary>
	/// Each active Text, each active Button and Toggle numbered with its name and marks, then the IMGUI.
	/// </summary>
	public static string Screen()
	{
		var lines = new List<string> { "----" };
		var n = 0;
		foreach (var b in Engine.Live())
		{
			// Only objects whose whole parent chain is active appear, so the hidden Game Over text
			// and the prefabs stay off screen; numbering counts Selectables alone.
			if (b is Text text)
				lines.Add(text.text);
			else if (b is Selectable s)
				lines.Add(++n + " " + s.name + (s.interactable ? "" : " disabled") + (s is Toggle { isOn: true } ? " on" : "") + Colour(s.targetGraphic));
		}
		return string.Join("\n", lines.Concat(Engine.gui));
	}

	static string Colour(Graphic graphic)
	{
		// White, the default, gives no mark; any colour that is neither yellow nor grey is
		// reported as green.
		if (graphic == null || graphic.color == Color.white)
			return "";
		return graphic.color == yellow ? " yellow" : graphic.color == grey ? " grey" : " green";
	}

	/// <summary>
	/// The root stays inactive while the scene is built, so no Awake runs until the last step
	/// activates it, when every field set below is already in place.
	/// </summary>
	static void Build(string scene)
	{
		var root = Make("Scene " + scene, null);
		root.SetActive(false);
		switch (scene)
		{
			case "0":
				var splash = Make<Text>("Splash", root);
				splash.text = "Splash";
				var invoker = splash.gameObject.AddComponent<EventInvoker>();
				invoker.autorun = true;
				invoker.delay = 1;
				invoker.eventToInvoke.AddListener(() => SceneLoader.SLoadScene("1"));
				var offers = Make("Offers", null);
				offers.SetActive(false);
				offers.AddComponent<DontDestroyOnLoad>();
				Set(offers.AddComponent<PopUpTool>(), ("baseUrl", new Uri(Path.Combine(AppContext.BaseDirectory, "offers.json")).AbsoluteUri));
				// The type argument is the declaring class, because GetField on a subclass does
				// not find a base class's private field.
				Set<PopUpToolBase>(Make<RemoveAdsTool>("RemoveAds", offers), ("screen", PopUpScreen.RemoveAds));
				Set<PopUpToolBase>(Make<MoreHintsTool>("MoreHints", offers), ("screen", PopUpScreen.MoreHints));
				offers.SetActive(true);
				break;
			case "1":
				var buttons = new[] { "New Game", "Continue", "Rules", "Options", "Remove Ads" }.Select(name => Button(name, root, null)).ToArray();
				Set(root.AddComponent<MainMenu>(), ("newGameButton", buttons[0]), ("continueButton", buttons[1]), ("rulesButton", buttons[2]), ("optionsButton", buttons[3]), ("removeAds", buttons[4]));
				Set(root.AddComponent<RemoveAds>(), ("button", buttons[4]));
				root.AddComponent<GameTypeManager>().resumeButton = buttons[1];
				break;
			case "2":
				var count = Make<TilesCount>("Tiles Count", root);
				// The button lambdas read board when clicked, after it is assigned below.
				Board board = null;
				Button("Hint", root, () => board.Hint());
				Button("Undo", root, () => board.Undo());
				Button("Shuffle", root, () => board.Shuffle());
				Button("More Hints", root, () => NotificationCenter.DefaultCenter().PostNotification(PopUpScreen.MoreHints.ToString()));
				Button("Menu", root, () => SceneLoader.SLoadScene("1"));
				board = Make<Board>("Board", root);
				var gameOver = Make("Game Over", root);
				gameOver.SetActive(false);
				Make<Text>("Message", gameOver).text = "Game Over";
				// Prefabs stays inactive, so the template tile and spot never wake, update or show
				// on screen.
				var prefabs = Make("Prefabs", root);
				prefabs.SetActive(false);
				var background = Make<Image>("Tile", prefabs);
				var toggle = background.gameObject.AddComponent<Toggle>();
				toggle.targetGraphic = background;
				var tile = background.gameObject.AddComponent<Tile>();
				Set(tile, ("toggle", toggle), ("overlay", Make<Image>("Overlay", tile.gameObject)), ("suit", Make<Image>("Suit", tile.gameObject)),
					("selected", yellow), ("inactive", grey), ("hint", green),
					("overlays", new List<Sprite> { new Sprite() }), ("suits", Enumerable.Range(0, 36).Select(i => new Sprite()).ToList()));
				Set(board, ("spotPrefab", Make<Spot>("Spot", prefabs)), ("tilePrefab", tile), ("tilesCount", count), ("gameOver", gameOver));
				break;
			case "3":
			case "4":
				Make<Text>("Text", root).text = scene == "3" ? "Rules: remove free tiles in pairs of one suit. A tile is free with nothing on it and a side open." : "Options";
				Button("Menu", root, () => SceneLoader.SLoadScene("1"));
				break;
			case "Pay":
				root.AddComponent<Pay>();
				break;
		}
		root.SetActive(true);
	}

	static GameObject Make(string name, GameObject parent)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent?.transform);
		return go;
	}

	static T Make<T>(string name, GameObject parent) where T : Component => Make(name, parent).AddComponent<T>();

	static Button Button(string name, GameObject parent, UnityAction click)
	{
		var button = Make<Button>(name, parent);
		if (click != null)
			button.onClick.AddListener(click);
		return button;
	}

	/// <summary>
	/// Sets serialized fields, as the scene file does.
	/// </summary>
	static void Set<T>(T target, params (string field, object value)[] values)
	{
		// GetField gives null for a name T does not declare, and SetValue then throws
		// NullReferenceException, which Main does not catch.
		foreach (var (field, value) in values)
			typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}
}
