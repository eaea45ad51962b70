// The host's part of the Unity player: the save folder, the frames, and the typed commands turned
// into touches and keys (see README.md "Start").
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Runs the game on the stub engine from text lines. Start must come before Command: it resets the
/// engine, makes the save folder, registers the scenes and prefabs, loads scene 0 and runs one
/// frame. Command turns each line into frames, with touches or Escape set only for the frame they
/// belong to. The scene field keeps the last level seen, so a level change prints "scene N" once.
/// </summary>
public static class Host
{
	static int scene;

	public static void Start(string saveFolder)
	{
		Engine.Reset();
		Application.persistentDataPath = Path.GetFullPath(saveFolder);
		Directory.CreateDirectory(Application.persistentDataPath);
		Scenes.Register();
		Prefabs.Register();
		Engine.LoadScene(0);
		// This is read after the first frame, so a level that frame loads counts as the start
		// scene, and Frame doesn't report it again.
		Engine.Frame();
		scene = Application.loadedLevel;
	}

	// One command: wait N, tap X Y, hold X Y N, key escape, show, quit. False at quit.
	public static bool Command(string line, TextWriter output)
	{
		string[] words = line.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
			return true;
		switch (words[0])
		{
			case "quit":
				return false;
			case "wait":
				for (int i = 0; i < int.Parse(words[1]); i++)
					Frame(output);
				break;
			case "tap":
				Frame(output, Finger(words, TouchPhase.Began));
				Frame(output, Finger(words, TouchPhase.Ended));
				break;
			case "hold":
				int frames = int.Parse(words[3]);
				for (int i = 0; i < frames; i++)
					Frame(output, Finger(words, i == 0 ? TouchPhase.Began : i == frames - 1 ? TouchPhase.Ended : TouchPhase.Stationary));
				break;
			case "key" when words.Length > 1 && words[1] == "escape":
				Engine.Escape = true;
				Frame(output);
				Engine.Escape = false;
				break;
			case "show":
				Show(output);
				break;
			default:
				output.WriteLine("unknown command: " + line.Trim());
				break;
		}
		return true;
	}

	static Touch Finger(string[] words, TouchPhase phase)
	{
		// The invariant culture makes 12.5 read the same whatever the system's decimal separator.
		return new Touch { fingerId = 0, position = new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)), phase = phase };
	}

	static void Frame(TextWriter output, params Touch[] touches)
	{
		Engine.Touches = touches;
		Engine.Frame();
		Engine.Touches = new Touch[0];
		if (Application.loadedLevel != scene)
		{
			scene = Application.loadedLevel;
			output.WriteLine("scene " + scene);
		}
	}

	static void Show(TextWriter output)
	{
		output.WriteLine("scene " + Application.loadedLevel);
		foreach (GameObject o in Engine.Objects)
		{
			GUIText text = o.GetComponent<GUIText>();
			if (text != null && text.enabled)
				output.WriteLine("text " + o.name + " \"" + text.text + "\"");
			GUITexture texture = o.GetComponent<GUITexture>();
			if (texture != null && texture.enabled)
			{
				Rect r = texture.pixelInset;
				output.WriteLine("texture " + o.name + " " + Whole(r.x) + " " + Whole(r.y) + " " + Whole(r.width) + " " + Whole(r.height));
			}
		}
	}

	static int Whole(float f)
	{
		// Math.Round rounds halves to even, so 2.5 prints 2 and 3.5 prints 4.
		return (int)Math.Round(f);
	}
}
