using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the example host's scene afresh for each test and runs typed commands through it, as a player would.
public class Game
{
	protected Gameplay gameplay => Gameplay.Instance;
	protected Level level => Gameplay.Instance.GetCurrentLevel();

	protected Game()
	{
		PlayerPrefs.DeleteAll();
	}

	protected static string Run(params string[] commands)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			foreach (string command in commands)
			{
				Console.WriteLine(command == "start" ? StartProgram() : Program.Command(command));
			}
		}
		finally
		{
			Console.SetOut(console);
		}
		return output.ToString();
	}

	private static string StartProgram()
	{
		Program.Start();
		return Program.Status();
	}

	// Starts the level (skipping the tutorial with a tap) and waits until the fruit turns.
	protected string Play(int levelNumber)
	{
		return Run("start", "click Gameplay.SetLevelNumber " + levelNumber, "click Gameplay.Play", "wait 0.5", "tap", "wait 0.55");
	}

	protected Seed FindSeed(string name)
	{
		return level.GetAllSeeds().First(s => s.gameObject.name == name);
	}

	// Waits until the seed is under the hen's beak, then pecks it with a tap.
	protected string PeckAt(string name)
	{
		WaitUnder(FindSeed(name).transform);
		return Run("tap");
	}

	protected void PeckHullOff()
	{
		foreach (string piece in new[] { "Hull@80", "Hull@70" })
		{
			WaitUnder(Scene.Find(piece).First().transform);
			Run("tap");
		}
	}

	protected void WaitUnder(Transform target)
	{
		Hen hen = Hen.Instance;
		for (int i = 0; i < 1000 && (target.position - hen.transform.position - hen.correction).magnitude > 0.05f; i++)
		{
			Player.Frame();
		}
	}
}
