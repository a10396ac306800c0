// The engine's part for the scene "__Match Game": builds it as the editor wires it, then runs
// frames of 1/20 s from typed commands (click X Z, wait S, key NAME).
using System;
using System.Globalization;
using UnityEngine;

public static class MatchGame
{
	public const string Scene = "__Match Game";

	static GameObject Make(string name, float x = 0, float z = 0)
	{
		var g = new GameObject(name);
		g.transform.position = new Vector3(x, 0, z);
		return g;
	}

	// Level 0. Prefabs and card templates stand off the board, at x = 10.
	public static void Build()
	{
		Screen.width = 480;
		Screen.height = 800;
		Make("Main Camera").AddComponent<Camera>().orthographicSize = 3;
		GameObject allCards = Make("allCards", 10);
		for (int i = 0; i < 10; i++)
		{
			GameObject card = Make("Card" + i);
			card.tag = "Cards";
			card.transform.parent = allCards.transform;
			var animation = card.AddComponent<Animation>();
			animation.AddClip(new AnimationClip { length = 0.5f }, "reveal");
			animation.AddClip(new AnimationClip { length = 0.5f }, "hide");
			card.AddComponent<Collider>();
			card.AddComponent<cardReveal>();
		}
		GameObject game = Make("game");
		var generator = game.AddComponent<cardGenerator>();
		generator.allCards = allCards;
		generator.parentObject = Make("parentObject", 10);
		generator.shadowPlane = Make("shadowPlane", 10);
		generator.shadowPlane.AddComponent<Renderer>();
		var selection = game.AddComponent<cardSelection>();
		selection.particlePoof = Make("particlePoof", 10);
		selection.bgPlane = Make("bgPlane");
		selection.scrollAnimation = Make("scrollAnimation", 0, -2.2f);
		selection.scrollAnimation.AddComponent<Collider>();
		selection.scrollAnimation.SetActive(false);
		// The sounds, texts and pictures: each on an object named after its field.
		foreach (var field in typeof(cardSelection).GetFields())
			if (field.FieldType.IsSubclassOf(typeof(Component))) field.SetValue(selection, Make(field.Name).AddComponent(field.FieldType));
		selection.winGUI.gameObject.SetActive(false);
		selection.loseGUI.gameObject.SetActive(false);
	}

	// Registers and loads level 0; the frame that loads it runs the scripts of any earlier scene.
	public static void Load(RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Application.levels[Scene] = Build;
		Application.LoadLevel(Scene);
		Application.RunFrame(0);
		Application.platform = platform;
		Application.isPlaying = true;
	}

	static void Press(KeyCode key)
	{
		Input.held = key;
		Application.RunFrame(0.05f);
		Input.held = KeyCode.None;
	}

	public static void Do(string command)
	{
		string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (words.Length > 0 ? words[0] : "")
		{
			case "click":
				Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
				Press(KeyCode.Mouse0);
				break;
			case "wait":
				for (int i = (int)Math.Round(float.Parse(words[1]) / 0.05f); i > 0 && Application.isPlaying; i--) Application.RunFrame(0.05f);
				break;
			case "key":
				Press(Enum.Parse<KeyCode>(words[1]));
				break;
			default:
				Console.WriteLine("commands: click X Z, wait S, key NAME");
				break;
		}
	}

	static void Main(string[] args)
	{
		Load(args.Length > 0 ? Enum.Parse<RuntimePlatform>(args[0]) : RuntimePlatform.LinuxPlayer);
		string line;
		while (Application.isPlaying && (line = Console.ReadLine()) != null) Do(line);
	}
}
