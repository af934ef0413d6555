using UnityEngine;

/// <summary>
/// Keeps the audio listener on the local player's character, so sounds are heard from there.
/// </summary>
public class FollowTargetForAudioListener : MonoBehaviour {
	// Set by SpawnController when the local character spawns
	public Transform target;

	/*
	=====================
	Unity methods
	=====================
	*/
	/*
	 * Late Update
	 */
	void LateUpdate() {
		if (target == null) {
			return;
		}

		transform.position = target.position;
	}
}
