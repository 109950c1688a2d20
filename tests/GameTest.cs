using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as the start joins it: its level builders, the stand-in's loop, input through
// Input; a fresh persistent data folder and fresh static state for each test.
public abstract class GameTest : IDisposable
{
	protected readonly string dir = Path.Combine(Path.GetTempPath(), "street-tests", Guid.NewGuid().ToString("N"));
	protected readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;

	protected GameTest()
	{
		Application.persistentDataPath = Path.Combine(dir, "data");
		Directory.CreateDirectory(Application.persistentDataPath);
		Levels.Register();
		Levels.inputType = GameManager.InputStyleType.desktop;
		Fresh();
		Console.SetOut(output);
	}

	// As a new run of the program: the engine empty, the game's static state new.
	protected void Fresh()
	{
		Engine.Reset();
		((System.Collections.IDictionary)typeof(CylerexActivity).GetField("listeners", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		MainGame._language = null;
		MainGame.defaultLocale = "en_us";
		MainGame.slotSaving = 0;
		MainGame.setDefault();
		UnityEngine.Random.InitState(7);
	}

	public void Dispose()
	{
		Console.SetOut(console);
		Directory.Delete(dir, true);
		Assert.Empty(Engine.errors);
	}

	protected string Shown { get { return output.ToString(); } }
	protected static GameObject Controller { get { return GameObject.FindWithTag("GameController"); } }
	protected static BuildManager Builds { get { return Controller.GetComponent<BuildManager>(); } }
	protected static ConstructManager Construct { get { return Controller.GetComponent<ConstructManager>(); } }
	protected static GameManager Manager { get { return Controller.GetComponent<GameManager>(); } }
	protected static EventManager Events { get { return Controller.GetComponent<EventManager>(); } }
	protected static ResearchManager Research { get { return Controller.GetComponent<ResearchManager>(); } }

	protected void Run(float seconds)
	{
		Engine.Run(seconds);
		Assert.Empty(Engine.errors);
	}

	protected void Hours(int hours) { Run(hours * TimerManager.secondEquivalenceHour); }

	// Runs until the clock shows that hour.
	protected void Until(int hour)
	{
		while (TimerManager.hour != hour) Engine.Frame();
		Assert.Empty(Engine.errors);
	}

	protected void Load(int level)
	{
		Application.LoadLevel(level);
		Engine.Frame();
		Engine.Frame();
	}

	protected void Click(Vector3 at)
	{
		Input.Click(at);
		Engine.Frame();
	}

	// Clicks the OK button of the alert that shows.
	protected void CloseAlert()
	{
		Click(new Vector3(640f, 305f, 0f));
		Engine.Frame();
	}

	// Chooses the build and places it with a click on that cell, as the player does.
	protected Build Place(Build build, int x, int y)
	{
		int count = Builds.builds.Count;
		Construct.buildData = build;
		Manager.playerStatus = GameManager.PlayerStatusType.build_select;
		Input.mousePosition = Levels.ScreenOf(x, y);
		Engine.Frame();
		Click(Levels.ScreenOf(x, y));
		return Builds.builds.Count > count ? Builds.builds[count] : null;
	}

	protected static List<AudioClip> Played { get { return Controller.GetComponent<AudioSource>().played; } }
	protected static bool Sounded(string clip) { return Played.Exists(c => c.name == clip); }
}
