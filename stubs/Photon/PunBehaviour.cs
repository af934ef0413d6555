// Stand-in for the realtime networking library (Photon Unity Networking): Photon.MonoBehaviour (a behaviour
// with its photonView) and Photon.PunBehaviour (the same with overridable callbacks of the library).
using ExitGames.Client.Photon;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		/// <summary>The PhotonView on this behaviour's GameObject.</summary>
		public PhotonView photonView
		{
			get { return GetComponent<PhotonView>(); }
		}
	}

	/// <summary>
	/// Receives the library's callbacks. Every active PunBehaviour hears the connection, room and property
	/// callbacks; OnPhotonInstantiate goes to the components of a GameObject that PhotonNetwork.Instantiate made.
	/// </summary>
	public class PunBehaviour : MonoBehaviour
	{
		public virtual void OnConnectedToMaster() { }

		public virtual void OnJoinedLobby() { }

		public virtual void OnJoinedRoom() { }

		/// <summary>codeAndMsg: { short error code, string message }.</summary>
		public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }

		/// <summary>codeAndMsg: { short error code, string message }.</summary>
		public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }

		/// <summary>codeAndMsg: { short error code, string message }.</summary>
		public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }

		public virtual void OnDisconnectedFromPhoton() { }

		public virtual void OnConnectionFail(DisconnectCause cause) { }

		public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }

		public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }

		/// <summary>Not raised here: the local client stays the master client of its room.</summary>
		public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }

		public virtual void OnPhotonInstantiate(PhotonMessageInfo info) { }

		public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged) { }

		/// <summary>playerAndUpdatedProps: { PhotonPlayer player, Hashtable changedProps }.</summary>
		public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
	}
}
