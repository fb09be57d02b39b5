// Stand-in for Unity's runtime services (UnityEngine): Time, Input, Screen, Application, PlayerPrefs, Resources, Debug, Social.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Menu = 319 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	// Simulated: each Frame() advances time by timeScale / 60 (or / targetFrameRate), real time by 1/60.
	public static class Time
	{
		static double t, rt;
		public static float deltaTime { get; private set; } = 1f / 60;
		public static float timeScale { get; set; } = 1;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time { get { return (float)t; } }
		/// <summary>
		/// realtimeSinceStartup advances 1/60 per Advance regardless of timeScale or
		/// targetFrameRate, where Unity reads the real clock.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)rt; } }
		public static int frameCount { get; private set; }

		internal static void Reset() { t = rt = 0; timeScale = 1; deltaTime = 1f / 60; fixedDeltaTime = 0.02f; frameCount = 0; }
		internal static void Advance()
		{
			deltaTime = timeScale / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
			t += deltaTime;
			rt += 1.0 / 60;
			frameCount++;
		}
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	// Touches and keys given through Host hold for one frame; GetKeyUp comes the frame after GetKeyDown.
	public static class Input
	{
		static Touch[] now = new Touch[0];
		static readonly List<Touch> next = new List<Touch>();
		static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), nextDown = new HashSet<KeyCode>(), nextUp = new HashSet<KeyCode>();

		public static int touchCount { get { return now.Length; } }
		public static Touch[] touches { get { return (Touch[])now.Clone(); } }
		public static Touch GetTouch(int index) { return now[index]; }
		public static bool GetMouseButton(int button) { return button == 0 && now.Length > 0; }
		public static Vector3 mousePosition { get { return now.Length > 0 ? (Vector3)now[0].position : Vector3.zero; } }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		internal static void AddTouch(float x, float y) { next.Add(new Touch { fingerId = next.Count, position = new Vector2(x, y), phase = TouchPhase.Began }); }
		internal static void AddKey(KeyCode key) { nextDown.Add(key); }
		internal static void Begin()
		{
			now = next.ToArray();
			next.Clear();
			up = nextUp;
			down = nextDown;
			nextDown = new HashSet<KeyCode>();
			nextUp = new HashSet<KeyCode>(down);
		}
		internal static void End() { now = new Touch[0]; down.Clear(); up.Clear(); }
		internal static void Reset() { End(); next.Clear(); nextDown.Clear(); nextUp.Clear(); }
	}

	public static class Screen
	{
		/// <summary>
		/// Width and height are fixed at 1080 and 1920 here, unlike Unity, which reports the actual
		/// screen or window size.
		/// </summary>
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
	}

	public static class Application
	{
		/// <summary>
		/// Always Android in this stub, unlike Unity, which reports the platform the player
		/// actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate { get; set; } = -1;
		public static NetworkReachability internetReachability
		{
			get { return Host.Offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
		}
		public static int loadedLevel { get; internal set; }
		public static string openedURL;

		// Deferred to the end of the frame; the level is rebuilt through Host.RegisterLevel.
		public static void LoadLevel(int index) { Engine.pendingLevel = index; }
		/// <summary>
		/// Only records the address in openedURL and prints it, where Unity hands it to the system
		/// to open.
		/// </summary>
		public static void OpenURL(string url) { openedURL = url; Console.WriteLine("OpenURL: " + url); }
		public static void Quit()
		{
			PlayerPrefs.Save();
			Host.QuitRequested = true;
			Console.WriteLine("Application.Quit");
		}
		public static string persistentDataPath { get { Directory.CreateDirectory(Host.DataDir); return Host.DataDir; } }
		// No pixels: writes an empty file.
		public static void CaptureScreenshot(string filename)
		{
			string dir = Path.GetDirectoryName(Path.GetFullPath(filename));
			Directory.CreateDirectory(dir);
			File.WriteAllBytes(filename, new byte[0]);
		}
	}

	// Kept in memory; Save (and Application.Quit) writes DataDir/PlayerPrefs.txt as "type<TAB>key<TAB>value" lines, escaped.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> data;
		static Dictionary<string, object> D { get { if (data == null) Load(); return data; } }
		static string FilePath { get { return Path.Combine(Host.DataDir, "PlayerPrefs.txt"); } }

		public static int GetInt(string key, int defaultValue = 0) { object v; return D.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0) { object v; return D.TryGetValue(key, out v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { object v; return D.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { D[key] = value; }
		public static void SetFloat(string key, float value) { D[key] = value; }
		public static void SetString(string key, string value) { D[key] = value ?? ""; }
		public static bool HasKey(string key) { return D.ContainsKey(key); }
		public static void DeleteKey(string key) { D.Remove(key); }
		public static void DeleteAll() { D.Clear(); }

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in D)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string value = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			Directory.CreateDirectory(Host.DataDir);
			File.WriteAllText(FilePath, sb.ToString());
		}

		internal static void Load()
		{
			data = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath))
			{
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				string key = Unescape(p[1]), value = Unescape(p[2]);
				data[key] = p[0] == "i" ? int.Parse(value, CultureInfo.InvariantCulture)
					: p[0] == "f" ? (object)float.Parse(value, CultureInfo.InvariantCulture) : value;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					c = s[++i];
					c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
				}
				sb.Append(c);
			}
			return sb.ToString();
		}
	}

	// Assets the scene registers with Host.RegisterAsset.
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
		public static Object Load(string path) { Object o; return Engine.assets.TryGetValue(path, out o) ? o : null; }
		/// <summary>
		/// Does nothing and returns nothing here, unlike Unity, which starts unloading unreferenced
		/// assets and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message ?? "Null"); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + (message ?? "Null")); }
		public static void LogError(object message) { Console.WriteLine("Error: " + (message ?? "Null")); }
		/// <summary>
		/// Logs only the type name and message with no stack trace, where Unity logs the whole
		/// exception.
		/// </summary>
		public static void LogException(Exception e) { LogError(e.GetType().Name + ": " + e.Message); }
	}

	// Forwards to Active; the engine's own platform signs nobody in.
	public static class Social
	{
		static ISocialPlatform active;
		public static ISocialPlatform Active { get { return active ?? (active = new NoPlatform()); } set { active = value; } }
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }

		class NoPlatform : ISocialPlatform, ILocalUser
		{
			public ILocalUser localUser { get { return this; } }
			public bool authenticated { get { return false; } }
			public void Authenticate(Action<bool> callback) { Debug.Log("Social: no platform, not signed in"); if (callback != null) callback(false); }
			public void ReportScore(long score, string board, Action<bool> callback) { Debug.Log("Social: score " + score + " not reported, not signed in"); if (callback != null) callback(false); }
			public void ShowLeaderboardUI() { Debug.Log("Social: no leaderboard, nobody is signed in"); }
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowLeaderboardUI();
	}
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}
}
