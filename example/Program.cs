// The example host, in place of the Unity player: starts the scene that Scene builds, runs frames of 1/60 s
// and takes a player's taps, keys and button clicks as typed commands, printing a status line after each.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	private static readonly Vector3 awayFromPauseButton = new Vector3(540f, 960f, 0f);

	public static void Main()
	{
		Start();
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			Console.WriteLine(Command(line));
		}
		PlayerPrefs.Save();
	}

	public static void Start()
	{
		Player.Load(Scene.Build);
		Player.Frame();
	}

	public static string Command(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (words.FirstOrDefault())
		{
			case "tap":
				Player.SetInput(true, words.Length > 2 ? new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0f) : awayFromPauseButton, null);
				Player.Frame();
				break;
			case "space":
				Player.SetInput(false, Input.mousePosition, KeyCode.Space);
				Player.Frame();
				break;
			case "wait":
				for (int i = 0; i < Math.Round(float.Parse(words[1]) * 60f); i++)
				{
					Player.Frame();
				}
				break;
			case "click":
				Click(words[1].Split('.'), words.Skip(2).ToArray());
				Player.Frame();
				break;
			default:
				return "unknown command";
		}
		return Status();
	}

	// Calls a public method of a component of the named object, as its button would.
	private static void Click(string[] target, string[] arguments)
	{
		foreach (Component component in Scene.Find(target[0]))
		{
			MethodInfo method = component.GetType().GetMethods().FirstOrDefault(m => m.Name == target[1] && m.GetParameters().Length == arguments.Length);
			if (method != null)
			{
				Type type = method.GetParameters().FirstOrDefault()?.ParameterType;
				method.Invoke(component, arguments.Select(a => type.IsEnum ? Enum.Parse(type, a) : Convert.ChangeType(a, type)).ToArray());
				return;
			}
		}
		Console.WriteLine("no such button: " + string.Join(".", target));
	}

	public static string Status()
	{
		Gameplay gameplay = Gameplay.Instance;
		Level level = gameplay.GetCurrentLevel();
		return string.Format("t={0:0.00} level={1} unlocked={2} seeds={3} {4}", Time.time, gameplay.GetLevelNumber(), gameplay.GetLastLevelUnlocked(),
			level ? level.SeedsLeft() + "/" + level.GoodSeedsOnStart() : "-", gameplay.IsPaused() ? "paused" : "playing");
	}
}
