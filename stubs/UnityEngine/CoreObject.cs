// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object, with the engine's
// null semantics (a destroyed object equals null), Instantiate, Destroy and the object lookups.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		string objectName = "";
		internal bool isDestroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (other != null && ReferenceEquals(o, null)) return false;
			return this == o;
		}

		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.isDestroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		// ---- Instantiate ----
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, position, rotation); }

		// ---- Destroy ----
		// Takes effect at the end of the frame (or of the next one, when called between frames).
		public static void Destroy(Object obj)
		{
			if (!IsNull(obj) && !World.pendingDestroy.Contains(obj)) World.pendingDestroy.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (ReferenceEquals(go, null) && target is Component) go = ((Component)target).gameObject;
			if (IsNull(go)) return;
			go.transform.root.gameObject.sceneHandle = World.DontDestroySceneHandle;
		}

		// ---- Lookups: components on active objects of the loaded scenes ----
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in World.FindAll(type)) return o;
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<Object> all = World.FindAll(typeof(T));
			T[] result = new T[all.Count];
			for (int i = 0; i < all.Count; i++) result[i] = (T)all[i];
			return result;
		}
	}
}
