// Stand-in for the realtime networking library (Photon Unity Networking): PhotonTransformView, which sends a
// transform's movement to the other clients; with one client it only keeps the values the owner hands it.
using UnityEngine;

public class PhotonTransformView : MonoBehaviour
{
	Vector3 synchronizedSpeed;
	float synchronizedTurnSpeed;

	public void SetSynchronizedValues(Vector3 speed, float turnSpeed)
	{
		synchronizedSpeed = speed;
		synchronizedTurnSpeed = turnSpeed;
	}
}
