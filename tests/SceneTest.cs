// Runs the start's scene for a test: a fresh data folder, the engine reset, the scene loaded and
// three frames run, as `dotnet run --project start` does; the test then types the start's commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest : IDisposable
{
	protected readonly StringWriter Output = new StringWriter();
	readonly TextWriter console = Console.Out;

	protected SceneTest()
	{
		Host.DataDir = Path.Combine(Path.GetTempPath(), "scene-test-" + Guid.NewGuid().ToString("N"));
		Host.Seed = 1;
		Host.Offline = false;
		ResetGameStatics();
		Host.Reset();
		Console.SetOut(Output);
		MainScene.Load();
		Program.Frames(3);
	}

	static Dictionary<FieldInfo, object> initialStatics;

	/// <summary>
	/// The game's statics outlive a scene load, as in Unity; each test starts them with the values
	/// that they had before the first test, as a new process would.
	/// </summary>
	static void ResetGameStatics()
	{
		if (initialStatics == null)
		{
			initialStatics = typeof(GameManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
				.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				.Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
		}
		foreach (KeyValuePair<FieldInfo, object> field in initialStatics)
		{
			field.Key.SetValue(null, field.Value is Array array ? array.Clone() : field.Value);
		}
	}

	public void Dispose()
	{
		Console.SetOut(console);
		if (Directory.Exists(Host.DataDir))
		{
			Directory.Delete(Host.DataDir, true);
		}
	}

	protected static void Run(params string[] lines)
	{
		foreach (string line in lines)
		{
			Program.Run(line);
		}
	}

	protected static string Label(string objectName)
	{
		return Program.Find(objectName).GetComponent<Text>().text;
	}

	protected static bool ScreenShown(string screen)
	{
		return GameObject.Find("/UI").GetComponent<UIScreenManager>().screens.First(s => s.name == screen).screen.activeSelf;
	}

	/// <summary>Runs frames until the condition holds; fails past maxFrames.</summary>
	protected static void RunUntil(Func<bool> condition, int maxFrames = 3000)
	{
		for (int i = 0; !condition(); i++)
		{
			Assert.True(i < maxFrames, "condition not met in " + maxFrames + " frames");
			Program.Frames(1);
		}
	}

	/// <summary>The scene's Play button: an endless run from the main menu.</summary>
	protected static void StartEndless()
	{
		Run("press _Game SetEndless", "press _Game StartPlayerCharacter", "press _Game StartGame", "press UI Play UI_MainMenu_To_Game");
	}
}
