// Stand-in for the realtime networking library (Photon Unity Networking): PhotonHandler, the hidden engine
// object ("PhotonMono", kept across scene loads) whose Update delivers the library's queued answers.
using UnityEngine;

public class PhotonHandler : MonoBehaviour
{
	/// <summary>True once the application is quitting.</summary>
	public static bool AppQuits;

	void Update()
	{
		PhotonNetwork.Pump();
	}

	void OnApplicationQuit()
	{
		AppQuits = true;
	}
}
