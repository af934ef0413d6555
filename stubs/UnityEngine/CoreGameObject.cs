// Stand-in for the Unity engine (UnityEngine): GameObject, a named, taggable, activatable holder of components
// placed in the Transform hierarchy of a scene (or of a prefab asset that lives outside every scene).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool selfActive = true;
		internal bool isAssetRoot;     // root of a prefab asset: no messages, not found by lookups
		internal bool isConstructing;  // root of a clone being built: no messages until it is complete
		internal int sceneHandle;      // meaningful on root objects

		/// <summary>
		/// A plain field, so any string is taken; in Unity, setting a tag that is not defined in
		/// the Tag Manager throws.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// Any int is taken here; Unity accepts only layers 0 to 31 and logs an error otherwise.
		/// </summary>
		public int layer;

		public GameObject(string name) : this(name, false) { }

		// constructing: a clone being built (no messages until the cloner is done).
		internal GameObject(string name, bool constructing)
		{
			this.name = name;
			isConstructing = constructing;
			Create(this, typeof(Transform), false);
			sceneHandle = World.CreationSceneHandle;
			World.objects.Add(this);
		}

		public Transform transform { get { return tr; } }

		public bool activeSelf { get { return selfActive; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!selfActive) return false;
				Transform p = tr.parentTransform;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		// Live = part of a loaded scene (not an asset, not a clone under construction, not destroyed).
		internal bool IsLive
		{
			get
			{
				if (isDestroyed) return false;
				GameObject root = tr.root.gameObject;
				return !root.isAssetRoot && !root.isConstructing;
			}
		}

		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			bool was = activeInHierarchy;
			selfActive = value;
			bool now = activeInHierarchy;
			if (!IsLive || was == now) return;
			if (now) World.Activate(this);
			else World.Deactivate(this);
		}

		// ---- Components ----
		internal static Component Create(GameObject go, Type type, bool messages)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = go;
			if (c is Transform)
			{
				Transform old = go.tr;
				go.tr = (Transform)c;
				if (old != null)
				{
					go.tr.TakeOver(old);
					go.components.Remove(old);
					old.isDestroyed = true;
				}
				go.components.Insert(0, c);
			}
			else
				go.components.Add(c);
			Cloner.FillEmptyCollections(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) World.behaviours.Add(mb);
			if (messages && mb != null && go.IsLive && go.activeInHierarchy) World.AwakeAndEnable(mb);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)Create(this, typeof(T), true); }
		public Component AddComponent(Type type) { return Create(this, type, true); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.isDestroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		internal Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in components)
				if (!c.isDestroyed && type.IsInstanceOfType(c)) list.Add(c);
			return list.ToArray();
		}

		public T[] GetComponents<T>() { return Typed<T>(GetComponents(typeof(T))); }

		Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in tr.children)
			{
				c = child.gameObject.GetComponentInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }

		Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy) return;
			list.AddRange(GetComponents(type));
			foreach (Transform child in tr.children) child.gameObject.CollectInChildren(type, includeInactive, list);
		}

		public T[] GetComponentsInChildren<T>() { return Typed<T>(GetComponentsInChildren(typeof(T), false)); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Typed<T>(GetComponentsInChildren(typeof(T), includeInactive)); }

		Component GetComponentInParent(Type type)
		{
			for (Transform t = tr; t != null; t = t.parentTransform)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		static T[] Typed<T>(Component[] found)
		{
			T[] result = new T[found.Length];
			for (int i = 0; i < found.Length; i++) result[i] = (T)(object)found[i];
			return result;
		}

		// ---- Messages ----
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!World.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- Lookups ----
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			bool rootOnly = name.StartsWith("/");
			foreach (GameObject g in World.objects.ToArray())
			{
				if (g.name != first || !g.IsLive || !g.activeInHierarchy) continue;
				if (rootOnly && g.tr.parentTransform != null) continue;
				if (slash < 0) return g;
				Transform t = g.tr.Find(path.Substring(slash + 1));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
