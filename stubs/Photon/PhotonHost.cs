// Stand-in for the realtime networking library (Photon Unity Networking): the host side that tests and the
// example use to play the other clients and the server of the in-process room.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public static class PhotonHost
{
	/// <summary>Back to a fresh, disconnected client with no rooms (also run by EngineHost.Reset). No callbacks.</summary>
	public static void Reset()
	{
		PhotonNetwork.ResetState();
	}

	/// <summary>Another client enters the room the local player is in: every PunBehaviour hears OnPhotonPlayerConnected.</summary>
	public static PhotonPlayer AddRemotePlayer(string nickName)
	{
		if (!PhotonNetwork.inRoom)
		{
			throw new InvalidOperationException("PhotonHost.AddRemotePlayer: the local player is not in a room.");
		}

		Room room = PhotonNetwork.room;
		PhotonPlayer remote = new PhotonPlayer(false, ++room.lastActorNumber, nickName);
		room.players.Add(remote);
		PhotonNetwork.SendToAll(b => b.OnPhotonPlayerConnected(remote));
		return remote;
	}

	/// <summary>That client leaves the room: its networked objects are destroyed and every PunBehaviour hears OnPhotonPlayerDisconnected.</summary>
	public static void RemoveRemotePlayer(PhotonPlayer player)
	{
		if (player == null || player.isLocal || !PhotonNetwork.inRoom || !PhotonNetwork.room.players.Contains(player))
		{
			return;
		}

		PhotonNetwork.room.players.Remove(player);
		PhotonNetwork.DestroyInstantiated(player);
		PhotonNetwork.SendToAll(b => b.OnPhotonPlayerDisconnected(player));
	}

	/// <summary>A room that other clients hold (e.g. a friend's): JoinRoom(name) finds it, and JoinRandomRoom matches
	/// its properties (all of them listed in the lobby). It stays until Reset.</summary>
	public static Room AddRoom(string name, Hashtable customProperties, byte maxPlayers = 4)
	{
		List<string> listed = new List<string>();

		if (customProperties != null)
		{
			foreach (object key in customProperties.Keys)
			{
				if (key is string)
				{
					listed.Add((string)key);
				}
			}
		}

		Room room = new Room(name, new RoomOptions
		{
			MaxPlayers = maxPlayers,
			CustomRoomProperties = customProperties,
			CustomRoomPropertiesForLobby = listed.ToArray()
		});
		room.keptByHost = true;
		PhotonNetwork.rooms.Add(room);
		return room;
	}

	/// <summary>The connection breaks: the room is left at once; OnConnectionFail(cause) and OnDisconnectedFromPhoton follow on a later frame.</summary>
	public static void FailConnection(DisconnectCause cause)
	{
		if (!PhotonNetwork.connected)
		{
			return;
		}

		PhotonNetwork.Drop();
		PhotonNetwork.Later(() =>
		{
			PhotonNetwork.SendToAll(b => b.OnConnectionFail(cause));
			PhotonNetwork.SendToAll(b => b.OnDisconnectedFromPhoton());
		});
	}
}
