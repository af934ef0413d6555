// Stand-in for the Unity engine (UnityEngine): Instantiate as a deep clone of a GameObject hierarchy.
// New components are created (field initializers run), then serialized fields are copied: public and
// [SerializeField] ones of serializable types for game scripts (lists, arrays and [Serializable] classes
// deep-copied); every field but delegates for the engine's own components. A reference to an object or
// component inside the cloned hierarchy is pointed at its clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
		static readonly Assembly engineAssembly = typeof(Object).Assembly;

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if (ReferenceEquals(source, null) && original is Component) source = ((Component)original).gameObject;

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> sources = new List<GameObject>(World.Subtree(source));
			List<GameObject> clones = new List<GameObject>();
			foreach (GameObject g in sources)
			{
				GameObject c = new GameObject(g.name, true);
				c.tag = g.tag;
				c.layer = g.layer;
				c.selfActive = g.selfActive;
				if (g.tr.GetType() != typeof(Transform)) GameObject.Create(c, g.tr.GetType(), false);
				map[g] = c;
				map[g.tr] = c.tr;
				if (g != source)
				{
					Transform p = (Transform)map[g.tr.parentTransform];
					c.tr.parentTransform = p;
					p.children.Add(c.tr);
				}
				foreach (Component comp in g.components)
					if (!(comp is Transform) && !comp.isDestroyed) map[comp] = GameObject.Create(c, comp.GetType(), false);
				clones.Add(c);
			}
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				Component from = pair.Key as Component;
				if (from == null) continue;
				Component to = (Component)pair.Value;
				if (from is Transform)
				{
					Transform ft = (Transform)from, tt = (Transform)to;
					tt.localPosition = ft.localPosition;
					tt.localRotation = ft.localRotation;
					tt.localScale = ft.localScale;
				}
				if (from is Behaviour) ((Behaviour)to).enabled = ((Behaviour)from).enabled;
				CopyFields(from, to, map, 0);
			}

			GameObject root = clones[0];
			root.name = source.name + "(Clone)";
			root.tr.position = position ?? source.tr.position;
			root.tr.rotation = rotation ?? source.tr.rotation;
			foreach (GameObject c in clones) { c.isConstructing = false; c.sceneHandle = World.CreationSceneHandle; }
			if (root.IsLive && root.activeInHierarchy) World.Activate(root);
			return (Object)map[original];
		}

		// Serialized List/array fields of a new component start empty, never null.
		internal static void FillEmptyCollections(object target)
		{
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				if (f.GetValue(target) != null) continue;
				if (f.FieldType.IsArray) f.SetValue(target, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else if (IsList(f.FieldType)) f.SetValue(target, Activator.CreateInstance(f.FieldType));
			}
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(object);
		}

		static List<FieldInfo> Fields(Type type)
		{
			List<FieldInfo> list;
			if (fieldCache.TryGetValue(type, out list)) return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
			{
				bool engine = t.Assembly == engineAssembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly && !engine || f.IsLiteral) continue;
					if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (!Serializable(f.FieldType, engine, true)) continue;
					list.Add(f);
				}
			}
			fieldCache[type] = list;
			return list;
		}

		static bool Serializable(Type t, bool engineRules, bool allowCollection)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsInterface || t.IsAbstract) return false;
			if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && Serializable(t.GetElementType(), engineRules, false);
			if (IsList(t)) return allowCollection && Serializable(t.GetGenericArguments()[0], engineRules, false);
			if (t.IsGenericType) return false;
			if (t.Assembly == engineAssembly) return true;
			if (engineRules) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in Fields(from.GetType()))
				f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
		}

		static object CopyValue(object value, Type type, Dictionary<object, object> map, int depth)
		{
			if (typeof(Object).IsAssignableFrom(type))
			{
				object mapped;
				if (value != null && map.TryGetValue(value, out mapped)) return mapped;
				return value;
			}
			if (type.IsValueType || type == typeof(string)) return value;
			if (type.IsArray)
			{
				Array src = (Array)value;
				Type et = type.GetElementType();
				Array dst = Array.CreateInstance(et, src == null ? 0 : src.Length);
				for (int i = 0; i < dst.Length; i++) dst.SetValue(CopyValue(src.GetValue(i), et, map, depth + 1), i);
				return dst;
			}
			if (IsList(type))
			{
				IList src = (IList)value;
				IList dst = (IList)Activator.CreateInstance(type);
				Type et = type.GetGenericArguments()[0];
				if (src != null) foreach (object item in src) dst.Add(CopyValue(item, et, map, depth + 1));
				return dst;
			}
			// Objects nested more than 7 levels deep are copied as null here; Unity's serializer
			// stops at a depth limit of ten levels instead.
			if (depth > 7 || value == null && (type.Assembly == engineAssembly || type.GetConstructor(Type.EmptyTypes) == null)) return null;
			object copy = Activator.CreateInstance(value == null ? type : value.GetType(), true);
			if (value != null) CopyFields(value, copy, map, depth + 1);
			return copy;
		}
	}
}
