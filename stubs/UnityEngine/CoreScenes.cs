// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are built by the host's registered
// builders; LoadScene takes effect at the end of the current frame (or at the start of the next one when
// called between frames), then raises sceneLoaded.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal int handle;
		internal string sceneName;

		public string name { get { return sceneName; } }
	}

	public static class SceneManager
	{
		internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<Scene> loaded = new List<Scene>();
		static readonly List<KeyValuePair<string, LoadSceneMode>> queue = new List<KeyValuePair<string, LoadSceneMode>>();
		static int activeHandle, nextHandle = 1;
		static int? buildingHandle;

		static SceneManager() { Reset(); }

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		internal static int creationHandle { get { return buildingHandle ?? activeHandle; } }

		public static Scene GetActiveScene() { return SceneOf(activeHandle); }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			queue.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
		}

		internal static Scene SceneOf(int handle)
		{
			if (handle == World.DontDestroySceneHandle) return new Scene { handle = handle, sceneName = "DontDestroyOnLoad" };
			foreach (Scene s in loaded)
				if (s.handle == handle) return s;
			return new Scene { handle = handle };
		}

		internal static void ProcessLoads()
		{
			for (int guard = 0; queue.Count > 0 && guard < 100; guard++)
			{
				KeyValuePair<string, LoadSceneMode> next = queue[0];
				queue.RemoveAt(0);
				Load(next.Key, next.Value);
			}
		}

		static void Load(string sceneName, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject g in World.objects.ToArray())
					if (!g.isDestroyed && g.transform.parent == null && g.IsLive && g.sceneHandle != World.DontDestroySceneHandle)
						World.DestroyNow(g);
				loaded.Clear();
			}
			Scene scene = new Scene { handle = nextHandle++, sceneName = sceneName };
			loaded.Add(scene);
			if (mode == LoadSceneMode.Single) activeHandle = scene.handle;
			Action build;
			// A name with no registered builder still becomes a new, empty scene here. In Single
			// mode that scene is made active after the old objects go, and sceneLoaded is raised.
			// Unity instead logs an error and loads nothing for a scene that is not in the build.
			if (builders.TryGetValue(sceneName, out build))
			{
				int? before = buildingHandle;
				buildingHandle = scene.handle;
				try { build(); }
				catch (Exception e) { World.ReportException(e); }
				finally { buildingHandle = before; }
			}
			if (sceneLoaded != null)
				foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
				{
					try { handler(scene, mode); }
					catch (Exception e) { World.ReportException(e); }
				}
		}

		internal static void Reset()
		{
			// Handlers of objects that are gone go with them.
			if (sceneLoaded != null)
				foreach (Delegate d in sceneLoaded.GetInvocationList())
				{
					Object target = d.Target as Object;
					if (!ReferenceEquals(target, null) && target.isDestroyed) sceneLoaded -= (Action<Scene, LoadSceneMode>)d;
				}
			builders.Clear();
			queue.Clear();
			loaded.Clear();
			buildingHandle = null;
			Scene empty = new Scene { handle = nextHandle++, sceneName = "" };
			loaded.Add(empty);
			activeHandle = empty.handle;
		}
	}
}
