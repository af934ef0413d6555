// Stand-in for the Unity engine (UnityEngine): engine components and assets kept as plain state:
// Animator (parameters), AudioSource (playing or not), renderers, Camera (a plain perspective projection),
// Texture, Texture2D, Sprite.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

		// A trigger stays set until ResetTrigger (nothing consumes it here).
		public void SetTrigger(string name) { bools[name] = true; }
		public void ResetTrigger(string name) { bools[name] = false; }
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
	}

	public class AudioSource : Behaviour
	{
		bool playing;

		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
	}

	public class TrailRenderer : Renderer
	{
		public void Clear() { }
	}

	public class Camera : Behaviour
	{
		const float fieldOfView = 60f;

		// The first enabled camera tagged "MainCamera" on an active object.
		public static Camera main
		{
			get
			{
				foreach (Object o in World.FindAll(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.gameObject.tag == "MainCamera") return c;
				}
				return null;
			}
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float aspect = (float)Screen.width / Screen.height;
			float z = Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
			float x = (local.x / (z * h * aspect) * 0.5f + 0.5f) * Screen.width;
			float y = (local.y / (z * h) * 0.5f + 0.5f) * Screen.height;
			return new Vector3(x, y, local.z);
		}
	}

	public class Texture : Object { }

	// The image bytes are kept, not decoded.
	public class Texture2D : Texture
	{
		[SerializeField] byte[] image;

		public Texture2D(int width, int height) { }

		public bool LoadImage(byte[] data)
		{
			image = data;
			return data != null && data.Length > 0;
		}
	}

	public sealed class Sprite : Object
	{
		Sprite() { }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite(); }
	}
}
