// The start: builds the game's scene, runs frames and takes typed commands (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
	public static int Main(string[] args)
	{
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		Host.Reset();
		MainScene.Load();
		string line;
		while (!Host.QuitRequested && (line = input.ReadLine()) != null)
		{
			line = line.Trim();
			if (line == string.Empty || line.StartsWith("#"))
			{
				continue;
			}
			Console.WriteLine("> " + line);
			try
			{
				Run(line);
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + (e.InnerException ?? e).Message);
			}
		}
		if (!Host.QuitRequested)
		{
			Application.Quit();
		}
		return 0;
	}

	/// <summary>Runs one command; an unknown one throws.</summary>
	public static void Run(string line)
	{
		string[] words = line.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
		switch (words[0])
		{
			case "frames":
				Frames(int.Parse(words[1]));
				break;
			case "tap":
				// A touch low on the screen, for one frame.
				Host.Touch(Screen.width / 2, Screen.height / 10);
				Frames(1);
				break;
			case "press":
				Press(words[1], words[2], words.Length > 3 ? words[3] : null);
				break;
			case "drag":
				Drag(words[1], float.Parse(words[2], CultureInfo.InvariantCulture));
				break;
			case "key":
				Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
				Frames(2);
				break;
			case "background":
				Host.ApplicationPause(words[1] == "on");
				break;
			case "show":
				Console.Write(Show());
				break;
			case "quit":
				Application.Quit();
				break;
			default:
				throw new ArgumentException("unknown command " + words[0]);
		}
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n && !Host.QuitRequested; i++)
		{
			Host.Frame();
		}
	}

	/// <summary>An active object by name; NAME#N is the N-th (from 0) active object of that name.</summary>
	public static GameObject Find(string name)
	{
		string[] parts = name.Split('#');
		GameObject go = parts.Length == 1 ? GameObject.Find(name)
			: UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == parts[0]).ElementAtOrDefault(int.Parse(parts[1]));
		if (!go)
		{
			throw new ArgumentException("no active object " + name);
		}
		return go;
	}

	/// <summary>As the scene's button or toggle would: METHOD of one of OBJECT's components, if a button calls it (MainScene.Buttons).</summary>
	public static void Press(string objectName, string methodName, string arg)
	{
		int count = arg == null ? 0 : 1;
		GameObject go = Find(objectName);
		string[] calls;
		string call = MainScene.Buttons.TryGetValue(objectName.Split('#')[0], out calls) ? calls.FirstOrDefault(c => c == methodName || c.EndsWith("." + methodName)) : null;
		if (call == null)
		{
			throw new ArgumentException("no button of " + objectName + " calls " + methodName);
		}
		if (call.Contains('.'))
		{
			go = Find(call.Split('.')[0]);
		}
		foreach (Component component in go.GetComponents<Component>())
		{
			foreach (MethodInfo method in component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (method.Name != methodName || parameters.Length != count || (count == 1 && !IsPlain(parameters[0].ParameterType)))
				{
					continue;
				}
				object[] values = count == 0 ? new object[0] : new[] { Convert(arg, parameters[0].ParameterType) };
				method.Invoke(method.IsStatic ? null : component, values);
				return;
			}
		}
		throw new ArgumentException("no method " + methodName + " on " + objectName);
	}

	static bool IsPlain(Type type)
	{
		return type == typeof(string) || type.IsPrimitive || type.IsEnum;
	}

	static object Convert(string arg, Type type)
	{
		if (type.IsEnum)
		{
			return Enum.Parse(type, arg, true);
		}
		return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
	}

	/// <summary>Drags the scroll view OBJECT by dx and lets go.</summary>
	public static void Drag(string objectName, float dx)
	{
		GameObject go = Find(objectName);
		PointerEventData data = new PointerEventData(EventSystem.current);
		data.delta = new Vector2(dx, 0);
		ExecuteEvents.Execute(go, data, ExecuteEvents.dragHandler);
		ExecuteEvents.Execute(go, data, ExecuteEvents.endDragHandler);
	}

	/// <summary>The names of the UI's active screens, in the screen manager's order.</summary>
	public static string[] ShownScreens()
	{
		return GameObject.Find("/UI").GetComponent<UIScreenManager>().screens.Where(s => s.screen.activeSelf).Select(s => s.name).ToArray();
	}

	/// <summary>What the screen shows: active screens, active labels, the UI animator's state, sounds playing.</summary>
	public static string Show()
	{
		GameObject ui = GameObject.Find("/UI");
		System.Text.StringBuilder text = new System.Text.StringBuilder();
		text.AppendLine("screens: " + string.Join(", ", ShownScreens()));
		foreach (Text label in UnityEngine.Object.FindObjectsOfType<Text>())
		{
			text.AppendLine("  " + label.gameObject.name + ": " + label.text);
		}
		text.AppendLine("ui state: " + ui.GetComponent<Animator>().stateName);
		text.AppendLine("sounds: " + string.Join(", ", AudioController.GetPlayingItems()));
		return text.ToString();
	}
}
