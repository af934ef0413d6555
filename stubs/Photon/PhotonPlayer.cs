// Stand-in for the realtime networking library (Photon Unity Networking): PhotonPlayer, a client in a room
// with a nickname, an actor number and custom properties.
using ExitGames.Client.Photon;

public class PhotonPlayer
{
	internal readonly bool isLocal;

	/// <summary>A free slot for the game (it keeps the player's own character there).</summary>
	public object TagObject;

	internal PhotonPlayer(bool isLocal, int id, string nickName)
	{
		this.isLocal = isLocal;
		ID = id;
		NickName = nickName;
		CustomProperties = new Hashtable();
	}

	/// <summary>The actor number in the current room (-1 outside a room).</summary>
	public int ID { get; internal set; }

	public string NickName { get; set; }

	public Hashtable CustomProperties { get; private set; }

	/// <summary>Merges the given values (a null value removes its key); in a room, every active PunBehaviour
	/// hears OnPhotonPlayerPropertiesChanged(new object[] { player, changedProps }) at once.</summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null || propertiesToSet.Count == 0)
		{
			return;
		}

		Hashtable changed = PhotonNetwork.Merge(CustomProperties, propertiesToSet);

		if (PhotonNetwork.inRoom && PhotonNetwork.room.players.Contains(this))
		{
			PhotonNetwork.SendToAll(b => b.OnPhotonPlayerPropertiesChanged(new object[] { this, changed }));
		}
	}
}
