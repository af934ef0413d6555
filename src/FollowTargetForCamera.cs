using UnityEngine;

/// <summary>
/// Keeps the match camera at a fixed offset from the local player's character.
/// </summary>
public class FollowTargetForCamera : MonoBehaviour {
	// Set by SpawnController when the local character spawns
	public Transform target;

	[SerializeField] private Vector3 offset = new Vector3(0, 12, -8);

	/*
	=====================
	Unity methods
	=====================
	*/
	/*
	 * Late Update
	 */
	void LateUpdate() {
		// Characters have moved in Update, so the camera follows after them.
		if (target == null) {
			return;
		}

		transform.position = target.position + offset;
	}
}
