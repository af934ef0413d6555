using UnityEngine;

/// <summary>
/// A place in a map scene where SpawnController puts characters or props, by type.
/// </summary>
public class SpawnPoint : MonoBehaviour {
	public enum SpawnPointType {
		CHARACTER,
		EXPLOSIVE_BOX_SPAWN,
		MEDICAL_BOX_SPAWN,
		RANDOM_BOX_SPAWN,
	}

	public SpawnPointType type = SpawnPointType.CHARACTER;
}
