// Stand-in for the Unity engine (UnityEngine): the host side that tests and the example drive: the frame
// loop, registered scenes and prefabs, key presses, platform settings and what the game asked the device
// to do (opened URLs, quit).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		/// <summary>Work running outside the frame (web requests): each entry answers true once done.
		/// A frame waits for all of them (up to 10 s of real time) before resuming coroutines.</summary>
		internal static readonly List<Func<bool>> PendingWork = new List<Func<bool>>();

		/// <summary>Raised by Reset so other stand-ins clear their state.</summary>
		internal static event Action ResetHooks;

		public static RuntimePlatform Platform { get; set; } = RuntimePlatform.WindowsPlayer;
		public static SystemLanguage SystemLanguage { get; set; } = SystemLanguage.English;
		public static string PersistentDataPath { get; set; } = DefaultDataPath();

		/// <summary>URLs passed to Application.OpenURL, in order.</summary>
		public static List<string> OpenedURLs { get; } = new List<string>();

		/// <summary>Application.Quit calls since the last Reset.</summary>
		public static int QuitCount { get; internal set; }

		static string DefaultDataPath()
		{
			return System.IO.Path.Combine(System.IO.Path.GetTempPath(), "engine-persistent-data");
		}

		/// <summary>Destroys every object (kept ones too) and forgets scenes, prefabs, keys, preferences,
		/// records, the clock and the default data folder's files; the platform goes back to desktop and English.</summary>
		public static void Reset()
		{
			World.Reset();
			SceneManager.Reset();
			Resources.Reset();
			Input.Reset();
			PlayerPrefs.Reset();
			Debug.Reset();
			Random.InitState(0);
			lock (PendingWork) PendingWork.Clear();
			OpenedURLs.Clear();
			QuitCount = 0;
			Platform = RuntimePlatform.WindowsPlayer;
			SystemLanguage = SystemLanguage.English;
			PersistentDataPath = DefaultDataPath();
			if (System.IO.Directory.Exists(PersistentDataPath)) System.IO.Directory.Delete(PersistentDataPath, true);
			if (ResetHooks != null) ResetHooks();
		}

		/// <summary>One frame: Start calls, FixedUpdate, Update, coroutines, LateUpdate, end-of-frame
		/// waits, destruction and scene loads; then the clock advances by deltaTime.</summary>
		public static void Frame(float deltaTime = 1f / 30f) { World.Frame(deltaTime); }

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) Frame();
		}

		/// <summary>Runs every frame whose time falls within the next <paramref name="seconds"/>, the one at
		/// its end included, so a wait of exactly that length ends within the call.</summary>
		public static void RunFor(float seconds)
		{
			double end = World.time + seconds + 1e-5;
			while (World.time <= end) Frame();
		}

		/// <summary>Runs frames until done() answers true (checked before each frame); false when
		/// maxFrames frames did not get there.</summary>
		public static bool RunUntil(Func<bool> done, int maxFrames = 2000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done()) return true;
				Frame();
			}
			return done();
		}

		/// <summary>A GameObject outside every scene (an asset): no messages, not found by lookups.
		/// Instantiate clones it into the active scene.</summary>
		public static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name, true);
			go.isAssetRoot = true;
			go.isConstructing = false;
			return go;
		}

		/// <summary>Resources.Load(resourcesPath) answers this object.</summary>
		public static void RegisterPrefab(string resourcesPath, Object prefab) { Resources.registered[resourcesPath] = prefab; }

		/// <summary>SceneManager.LoadScene(name) calls build to create the scene's objects.</summary>
		public static void RegisterScene(string name, Action build) { SceneManager.builders[name] = build; }

		/// <summary>Input.GetKeyDown / GetKey answer true for this key during the next frame.</summary>
		public static void PressKey(KeyCode key) { Input.Press(key); }

		/// <summary>PlayerPrefs load from this JSON file when it exists and write every change back.</summary>
		public static void UsePlayerPrefsFile(string path) { PlayerPrefs.UseFile(path); }
	}
}
