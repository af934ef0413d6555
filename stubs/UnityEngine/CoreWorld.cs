// Stand-in for the Unity engine (UnityEngine): the engine's inner state: every object, the MonoBehaviour
// messages (Awake, OnEnable, Start, Update, ...), coroutines, destruction and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	internal static class World
	{
		internal const int DontDestroySceneHandle = -1;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();

		internal static int frame;
		internal static double time;
		internal static float deltaTime = 1f / 30f;
		internal static bool inFrame;

		// ---- Scenes (the SceneManager keeps the list; objects only carry a handle) ----
		internal static int CreationSceneHandle { get { return SceneManagement.SceneManager.creationHandle; } }

		// ---- Reflection: messages declared anywhere in the class chain, private allowed ----
		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == argCount && !m.ContainsGenericParameters) { found = m; break; }
			methodCache[key] = found;
			return found;
		}

		internal static void Call(MonoBehaviour mb, string message)
		{
			MethodInfo m = FindMethod(mb.GetType(), message, 0);
			if (m == null) return;
			object result = Invoke(mb, m, null);
			IEnumerator routine = result as IEnumerator;
			if (routine != null && !mb.isDestroyed && mb.go.IsLive && mb.go.activeInHierarchy) StartCoroutine(mb, routine);
		}

		internal static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException e) { ReportException(e.InnerException ?? e); }
			return null;
		}

		internal static void ReportException(Exception e)
		{
			Console.Error.WriteLine("[engine] " + e);
			Debug.LogException(e);
		}

		internal static bool Send(GameObject g, string methodName, object value)
		{
			bool any = false;
			foreach (Component c in g.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.isDestroyed) continue;
				MethodInfo m = FindMethod(mb.GetType(), methodName, 1);
				object[] args = new[] { value };
				if (m == null) { m = FindMethod(mb.GetType(), methodName, 0); args = null; }
				if (m == null) continue;
				any = true;
				Invoke(mb, m, args);
			}
			return any;
		}

		// ---- Activation ----
		internal static IEnumerable<GameObject> Subtree(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			Stack<Transform> stack = new Stack<Transform>();
			stack.Push(root.tr);
			while (stack.Count > 0)
			{
				Transform t = stack.Pop();
				list.Add(t.gameObject);
				for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
			}
			return list;
		}

		internal static void AwakeAndEnable(MonoBehaviour mb)
		{
			if (mb.isDestroyed || !mb.go.activeInHierarchy) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (mb.enabled && !mb.onEnableCalled && !mb.isDestroyed && mb.go.activeInHierarchy)
			{
				mb.onEnableCalled = true;
				Call(mb, "OnEnable");
				if (!mb.started && !pendingStart.Contains(mb)) pendingStart.Add(mb);
			}
		}

		internal static void Activate(GameObject root)
		{
			foreach (GameObject g in Subtree(root))
			{
				if (!g.activeInHierarchy || !g.IsLive) continue;
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) AwakeAndEnable(mb);
				}
			}
		}

		internal static void Deactivate(GameObject root)
		{
			foreach (GameObject g in Subtree(root))
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null) continue;
					StopAll(mb);
					Disable(mb);
				}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.onEnableCalled) return;
			mb.onEnableCalled = false;
			Call(mb, "OnDisable");
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.isDestroyed || !mb.awoken || !mb.go.IsLive || !mb.go.activeInHierarchy) return;
			if (mb.enabled) AwakeAndEnable(mb);
			else Disable(mb);
		}

		// ---- Lookups ----
		internal static List<Object> FindAll(Type type)
		{
			List<Object> result = new List<Object>();
			if (type == typeof(GameObject) || type == typeof(Object))
				foreach (GameObject g in objects)
					if (g.IsLive && g.activeInHierarchy) result.Add(g);
			if (type == typeof(GameObject)) return result;
			foreach (GameObject g in objects.ToArray())
			{
				if (!g.IsLive || !g.activeInHierarchy) continue;
				foreach (Component c in g.components)
					if (!c.isDestroyed && type.IsInstanceOfType(c)) result.Add(c);
			}
			return result;
		}

		// ---- Destroy ----
		static void FlushDestroy()
		{
			Object[] due = pendingDestroy.ToArray();
			pendingDestroy.Clear();
			foreach (Object o in due) DestroyNow(o);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.isDestroyed) return;
			GameObject g = obj as GameObject;
			Component c = obj as Component;
			if (g != null)
			{
				List<GameObject> all = new List<GameObject>(Subtree(g));
				bool live = g.IsLive;
				if (live && g.activeInHierarchy) Deactivate(g);
				foreach (GameObject x in all)
					foreach (Component comp in x.components.ToArray())
					{
						MonoBehaviour mb = comp as MonoBehaviour;
						if (mb != null && mb.awoken && live && !mb.isDestroyed) Call(mb, "OnDestroy");
					}
				if (g.tr.parentTransform != null) g.tr.parentTransform.children.Remove(g.tr);
				foreach (GameObject x in all)
				{
					x.isDestroyed = true;
					objects.Remove(x);
					foreach (Component comp in x.components) Forget(comp);
				}
			}
			else if (c != null)
			{
				if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && c.go.IsLive)
				{
					StopAll(mb);
					Disable(mb);
					if (mb.awoken) Call(mb, "OnDestroy");
				}
				c.go.components.Remove(c);
				Forget(c);
			}
			else obj.isDestroyed = true;
		}

		static void Forget(Component c)
		{
			c.isDestroyed = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			behaviours.Remove(mb);
			pendingStart.Remove(mb);
			StopAll(mb);
		}

		// ---- Coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutine(Coroutine co) { Finish(co); }

		// The engine stops a behaviour's coroutines when its object is deactivated or it is destroyed.
		static void StopAll(MonoBehaviour mb)
		{
			foreach (Coroutine co in coroutines.FindAll(c => c.owner == mb)) Finish(co);
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			coroutines.Remove(co);
		}

		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Finish(co); ReportException(e); return; }
				if (co.done) return;
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { Finish(co); return; }
					continue;
				}
				object y = top.Current;
				co.wait = y;
				co.readyFrame = inFrame ? frame + 1 : frame;
				co.atEndOfFrame = false;
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); co.wait = null; continue; }
				if (y is Coroutine && ((Coroutine)y).done) continue;
				if (y is WaitForSeconds) co.until = time + ((WaitForSeconds)y).seconds;
				if (y is WaitForEndOfFrame) { co.atEndOfFrame = true; co.readyFrame = frame; }
				return;
			}
		}

		static bool Ready(Coroutine co)
		{
			if (frame < co.readyFrame) return false;
			object w = co.wait;
			if (w is WaitForSeconds) return time + 1e-5 >= co.until;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return true;
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.atEndOfFrame != endOfFrame || !Ready(co)) continue;
				MonoBehaviour o = co.owner;
				if (o.isDestroyed || !o.go.activeInHierarchy) { Finish(co); continue; }
				co.atEndOfFrame = false;
				Step(co);
			}
		}

		// ---- The frame ----
		static void RunStarts()
		{
			bool progress = true;
			while (progress)
			{
				progress = false;
				foreach (MonoBehaviour mb in pendingStart.ToArray())
				{
					if (mb.isDestroyed) { pendingStart.Remove(mb); continue; }
					if (mb.started || !mb.enabled || !mb.go.IsLive || !mb.go.activeInHierarchy) continue;
					pendingStart.Remove(mb);
					mb.started = true;
					progress = true;
					Call(mb, "Start");
				}
			}
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.isDestroyed || !mb.started || !mb.enabled || !mb.go.IsLive || !mb.go.activeInHierarchy) continue;
				if (FindMethod(mb.GetType(), message, 0) != null) Call(mb, message);
			}
		}

		/// <summary>
		/// Unity never holds a frame for outside work such as web requests, but here every frame
		/// blocks for up to 10 seconds of real time. It waits until each pending entry answers
		/// true, then drops the entries that are done.
		/// </summary>
		internal static void WaitForPendingWork()
		{
			List<Func<bool>> work = EngineHost.PendingWork;
			Stopwatch sw = Stopwatch.StartNew();
			while (true)
			{
				bool all;
				lock (work) all = work.TrueForAll(f => f());
				if (all || sw.Elapsed.TotalSeconds > 10) break;
				Thread.Sleep(2);
			}
			lock (work) work.RemoveAll(f => f());
		}

		internal static void Frame(float dt)
		{
			if (inFrame) throw new InvalidOperationException("Frame called from inside a frame");
			inFrame = true;
			try
			{
				deltaTime = dt;
				Input.BeginFrame();
				FlushDestroy();
				SceneManagement.SceneManager.ProcessLoads();
				RunStarts();
				// FixedUpdate runs exactly once per frame here, just before Update and with the
				// frame's own deltaTime. Unity runs it zero or more times per frame on its fixed
				// timestep.
				Broadcast("FixedUpdate");
				Broadcast("Update");
				WaitForPendingWork();
				ResumeCoroutines(false);
				Broadcast("LateUpdate");
				ResumeCoroutines(true);
				FlushDestroy();
				SceneManagement.SceneManager.ProcessLoads();
			}
			finally
			{
				Input.EndFrame();
				inFrame = false;
				frame++;
				time += dt;
			}
		}

		internal static void Reset()
		{
			// OnDestroy may make new objects: those go too. Scene objects go before the prefab assets
			// their OnDestroy may still spawn.
			for (int pass = 0; pass < 5 && objects.Count > 0; pass++)
				foreach (bool assets in new[] { false, true })
					foreach (GameObject g in objects.ToArray())
						if (!g.isDestroyed && g.tr.parentTransform == null && g.isAssetRoot == assets) DestroyNow(g);
			foreach (GameObject g in objects) g.isDestroyed = true;
			objects.Clear();
			behaviours.Clear();
			pendingStart.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			frame = 0;
			time = 0;
			deltaTime = 1f / 30f;
		}
	}
}
