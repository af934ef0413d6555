// Stand-in for the Unity engine (UnityEngine): Application, Debug (with the log callbacks), Time on the
// simulated clock, Screen, SystemInfo, Input (keys the host presses), PlayerPrefs and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
	}

	public enum SystemLanguage
	{
		Chinese = 6, English = 10, French = 14, ChineseSimplified = 40, ChineseTraditional = 41
	}

	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static LogCallback registered;

		public static RuntimePlatform platform { get { return EngineHost.Platform; } }
		public static SystemLanguage systemLanguage { get { return EngineHost.SystemLanguage; } }
		public static string version { get { return "1.0.0"; } }
		/// <summary>
		/// Always true here; in Unity this is false while the Editor is not in play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		// The tamper check: the stand-in cannot confirm the build's integrity, so it refuses.
		public static bool genuineCheckAvailable { get { return true; } }
		/// <summary>
		/// Unity answers true for a build that was not altered after it was built, so every genuine
		/// check fails in this stub.
		/// </summary>
		public static bool genuine { get { return false; } }

		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(EngineHost.PersistentDataPath);
				return EngineHost.PersistentDataPath;
			}
		}

		/// <summary>
		/// Only records the URL for the host; Unity opens it, for instance in a browser.
		/// </summary>
		public static void OpenURL(string url) { EngineHost.OpenedURLs.Add(url); }
		/// <summary>
		/// Only counts the call and the program keeps running, whereas a Unity player shuts down.
		/// </summary>
		public static void Quit() { EngineHost.QuitCount++; }

		public static void RegisterLogCallback(LogCallback handler) { registered = handler; }

		internal static void Raise(string condition, string stackTrace, LogType type)
		{
			if (registered == null) return;
			try { registered(condition, stackTrace, type); }
			catch (Exception e) { Console.Error.WriteLine("[engine] log callback failed: " + e); }
		}

		internal static void ResetCallbacks() { registered = null; }
	}

	public static class Debug
	{
		public static void Log(object message) { Write(message, LogType.Log); }
		public static void LogWarning(object message) { Write(message, LogType.Warning); }
		public static void LogError(object message) { Write(message, LogType.Error); }

		internal static void LogException(Exception exception)
		{
			Application.Raise(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}

		static void Write(object message, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			Application.Raise(text, new System.Diagnostics.StackTrace(2, false).ToString(), type);
		}

		internal static void Reset() { Application.ResetCallbacks(); }
	}

	public static class Time
	{
		public static float time { get { return (float)World.time; } }
		public static float deltaTime { get { return World.deltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		/// <summary>
		/// Reads the simulated frame clock, so it equals Time.time and does not move within a
		/// frame; in Unity it is real time, which keeps running during a frame.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)World.time; } }
		public static int frameCount { get { return World.frame; } }
	}

	public struct Resolution
	{
		public int width;
		public int height;
	}

	public static class Screen
	{
		/// <summary>
		/// Width and height are fixed at 1920 by 1080 here; Unity reports the current window or
		/// screen size.
		/// </summary>
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
		public static Resolution currentResolution { get { return new Resolution { width = 1920, height = 1080 }; } }
	}

	public enum OperatingSystemFamily { Other = 0, MacOSX = 1, Windows = 2, Linux = 3 }

	public static class SystemInfo
	{
		/// <summary>
		/// The same fixed value on every run and machine; in Unity it identifies the device.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return "5f2b7c1e9a3d4e8f8b6a0c4d2e1f3a7b"; } }
		public static string deviceModel { get { return Mobile ? "Phone" : "PC"; } }
		public static string deviceName { get { return "Player Device"; } }

		public static string operatingSystem
		{
			get
			{
				switch (EngineHost.Platform)
				{
					case RuntimePlatform.Android: return "Android OS 11 / API-30";
					case RuntimePlatform.IPhonePlayer: return "iOS 15.0";
					case RuntimePlatform.OSXEditor: case RuntimePlatform.OSXPlayer: return "Mac OS X 12.0";
					case RuntimePlatform.LinuxPlayer: return "Linux 5.15";
					default: return "Windows 10 (10.0.0) 64bit";
				}
			}
		}

		public static OperatingSystemFamily operatingSystemFamily
		{
			get
			{
				switch (EngineHost.Platform)
				{
					case RuntimePlatform.WindowsPlayer: case RuntimePlatform.WindowsEditor: return OperatingSystemFamily.Windows;
					case RuntimePlatform.OSXEditor: case RuntimePlatform.OSXPlayer: return OperatingSystemFamily.MacOSX;
					case RuntimePlatform.LinuxPlayer: return OperatingSystemFamily.Linux;
					default: return OperatingSystemFamily.Other;
				}
			}
		}

		static bool Mobile { get { return EngineHost.Platform == RuntimePlatform.Android || EngineHost.Platform == RuntimePlatform.IPhonePlayer; } }
	}

	public enum KeyCode { Escape = 27 }

	// Nothing is pressed unless the host pressed it for the next frame.
	public static class Input
	{
		static readonly HashSet<KeyCode> next = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

		internal static void Press(KeyCode key) { next.Add(key); }
		internal static void BeginFrame() { down.UnionWith(next); next.Clear(); }
		internal static void EndFrame() { down.Clear(); }
		internal static void Reset() { next.Clear(); down.Clear(); }
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static string file;

		public static bool HasKey(string key) { return values.ContainsKey(key); }

		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			object v;
			return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static void DeleteAll() { values.Clear(); Save(); }

		static void Save()
		{
			if (file == null) return;
			var doc = new Dictionary<string, Dictionary<string, object>>
			{
				{ "int", new Dictionary<string, object>() },
				{ "string", new Dictionary<string, object>() }
			};
			foreach (KeyValuePair<string, object> p in values)
				doc[p.Value is int ? "int" : "string"][p.Key] = p.Value;
			string dir = Path.GetDirectoryName(Path.GetFullPath(file));
			Directory.CreateDirectory(dir);
			File.WriteAllText(file, JsonSerializer.Serialize(doc));
		}

		static void Set(string key, object value)
		{
			values[key] = value;
			// Every Set and DeleteAll writes the whole store to the file at once, and nothing is
			// written until UseFile names a file; Unity keeps changes in memory until
			// PlayerPrefs.Save or quit.
			Save();
		}

		internal static void UseFile(string path)
		{
			file = path;
			values.Clear();
			if (!File.Exists(path)) return;
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
				foreach (JsonProperty section in doc.RootElement.EnumerateObject())
					foreach (JsonProperty p in section.Value.EnumerateObject())
					{
						if (section.Name == "int") values[p.Name] = p.Value.GetInt32();
						else values[p.Name] = p.Value.GetString();
					}
		}

		internal static void Reset() { values.Clear(); file = null; }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		static readonly Dictionary<string, TextAsset> texts = new Dictionary<string, TextAsset>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object found;
			if (registered.TryGetValue(path, out found) && found != null)
			{
				if (systemTypeInstance.IsInstanceOfType(found)) return found;
				GameObject go = found as GameObject;
				if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
				return null;
			}
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			TextAsset text;
			if (!texts.TryGetValue(path, out text))
			{
				text = ReadText(path);
				if (text != null) texts[path] = text;
			}
			return text;
		}

		static TextAsset ReadText(string path)
		{
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
			string dir = Path.GetDirectoryName(full);
			string stem = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir))
				if (Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta"))
					return new TextAsset(File.ReadAllBytes(f)) { name = stem };
			return null;
		}

		internal static void Reset() { registered.Clear(); texts.Clear(); }
	}

	public class TextAsset : Object
	{
		[SerializeField] byte[] data;

		internal TextAsset(byte[] data) { this.data = data; }

		public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
	}
}
