// Stand-in for the QuickPool object pool (asset-store library): PoolsManager.Spawn reuses a despawned
// instance of a prefab or clones it, Despawn puts an instance back (inactive).
using System.Collections.Generic;
using UnityEngine;

namespace QuickPool
{
	public static class PoolsManager
	{
		static readonly Dictionary<GameObject, List<GameObject>> despawnedByPrefab = new Dictionary<GameObject, List<GameObject>>(ReferenceEqualityComparer.Instance);
		static readonly Dictionary<GameObject, GameObject> prefabOfInstance = new Dictionary<GameObject, GameObject>(ReferenceEqualityComparer.Instance);

		static PoolsManager()
		{
			EngineHost.ResetHooks += Clear;
		}

		/// <summary>An active instance of the prefab at that place (a despawned one again, else a new clone); it hears OnSpawn.</summary>
		public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
		{
			GameObject instance = null;
			List<GameObject> despawned;

			if (despawnedByPrefab.TryGetValue(prefab, out despawned))
			{
				despawned.RemoveAll(go => go == null);

				if (despawned.Count > 0)
				{
					instance = despawned[despawned.Count - 1];
					despawned.RemoveAt(despawned.Count - 1);
					instance.transform.position = position;
					instance.transform.rotation = rotation;
					instance.SetActive(true);
				}
			}

			if (instance == null)
			{
				instance = (GameObject)Object.Instantiate(prefab, position, rotation);
				instance.SetActive(true);
				ForgetDestroyedInstances();
				prefabOfInstance[instance] = prefab;
			}

			instance.SendMessage("OnSpawn", SendMessageOptions.DontRequireReceiver);
			return instance;
		}

		/// <summary>Deactivates the instance and keeps it for the next Spawn of its prefab (an object the pool did not make is destroyed).</summary>
		public static void Despawn(GameObject instance)
		{
			if (instance == null)
			{
				return;
			}

			GameObject prefab;

			if (!prefabOfInstance.TryGetValue(instance, out prefab))
			{
				Object.Destroy(instance);
				return;
			}

			instance.SetActive(false);

			List<GameObject> despawned;

			if (!despawnedByPrefab.TryGetValue(prefab, out despawned))
			{
				despawned = new List<GameObject>();
				despawnedByPrefab[prefab] = despawned;
			}

			if (!despawned.Contains(instance))
			{
				despawned.Add(instance);
			}
		}

		static void ForgetDestroyedInstances()
		{
			List<GameObject> gone = new List<GameObject>();

			foreach (GameObject instance in prefabOfInstance.Keys)
			{
				if (instance == null)
				{
					gone.Add(instance);
				}
			}

			foreach (GameObject instance in gone)
			{
				prefabOfInstance.Remove(instance);
			}
		}

		static void Clear()
		{
			despawnedByPrefab.Clear();
			prefabOfInstance.Clear();
		}
	}
}
