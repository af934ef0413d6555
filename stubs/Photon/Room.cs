// Stand-in for the realtime networking library (Photon Unity Networking): the room, the options a room is
// created with, and the lobby it is listed in.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class Room
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal readonly bool isVisible;
	internal readonly int maxPlayers;                 // 0: no limit
	internal readonly string[] propertiesListedInLobby; // the keys random matchmaking filters on
	internal PhotonPlayer masterClient;
	internal int lastActorNumber;
	internal readonly Dictionary<int, int> lastViewNumber = new Dictionary<int, int>();
	internal bool keptByHost;                         // other clients hold it: it stays when the local player leaves

	internal Room(string name, RoomOptions options)
	{
		Name = name;
		IsOpen = true;
		CustomProperties = new Hashtable();
		isVisible = options.IsVisible;
		maxPlayers = options.MaxPlayers;
		propertiesListedInLobby = options.CustomRoomPropertiesForLobby ?? new string[0];

		if (options.CustomRoomProperties != null)
		{
			PhotonNetwork.Merge(CustomProperties, options.CustomRoomProperties);
		}
	}

	public string Name { get; private set; }

	public Hashtable CustomProperties { get; private set; }

	/// <summary>A closed room takes no more players.</summary>
	public bool IsOpen { get; set; }

	public int PlayerCount { get { return players.Count; } }

	/// <summary>Merges the given values (a null value removes its key); for the room the local player is in,
	/// every active PunBehaviour hears OnPhotonCustomRoomPropertiesChanged(changedProps) at once.</summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null || propertiesToSet.Count == 0)
		{
			return;
		}

		Hashtable changed = PhotonNetwork.Merge(CustomProperties, propertiesToSet);

		if (PhotonNetwork.room == this)
		{
			PhotonNetwork.SendToAll(b => b.OnPhotonCustomRoomPropertiesChanged(changed));
		}
	}

	internal bool IsFull { get { return maxPlayers > 0 && players.Count >= maxPlayers; } }
}

public class RoomOptions
{
	public byte MaxPlayers;
	public bool IsVisible = true;
	public Hashtable CustomRoomProperties;
	public string[] CustomRoomPropertiesForLobby;
}

public class TypedLobby
{
	/// <summary>The one lobby of this stand-in.</summary>
	public static readonly TypedLobby Default = new TypedLobby();
}
