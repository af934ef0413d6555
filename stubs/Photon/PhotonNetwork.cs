// Stand-in for the realtime networking library (Photon Unity Networking): PhotonNetwork, one local client in
// an in-process room, like the library's offline mode. Connecting, creating and joining rooms answer through
// the callbacks on a later frame (pumped by PhotonHandler); property changes and RPCs act at once.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon;
using UnityEngine;

public static class PhotonNetwork
{
	enum ClientState { Disconnected, Connecting, OnMaster, InRoom }

	internal class Instantiation
	{
		public PhotonPlayer owner;
		public object[] data;
		public int firstViewId;
	}

	struct Pending
	{
		public int frame;
		public Action action;
	}

	static ClientState state;
	static bool operationPending;
	static readonly List<Pending> queue = new List<Pending>();
	static readonly List<GameObject> instantiated = new List<GameObject>();
	static PhotonHandler handler;

	internal static readonly List<Room> rooms = new List<Room>();
	internal static Instantiation pendingInstantiation;

	static PhotonNetwork()
	{
		EngineHost.ResetHooks += PhotonHost.Reset;
		ResetState();
	}

	#region Settings (plain values)

	public static ServerSettings PhotonServerSettings;
	/// <summary>After connecting: true joins the lobby (OnJoinedLobby), false stays on the master (OnConnectedToMaster).</summary>
	public static bool autoJoinLobby;

	#endregion
	#region State

	public static bool connected { get { return state == ClientState.OnMaster || state == ClientState.InRoom; } }

	public static bool inRoom { get { return state == ClientState.InRoom && room != null; } }

	public static Room room { get; private set; }

	public static PhotonPlayer player { get; private set; }

	/// <summary>Every player in the room, the local one included (outside a room: the local player).</summary>
	public static PhotonPlayer[] playerList
	{
		get { return inRoom ? room.players.ToArray() : new PhotonPlayer[] { player }; }
	}

	/// <summary>In a room the local client is the master client.</summary>
	public static bool isMasterClient { get { return inRoom && room.masterClient == player; } }

	/// <summary>The network clock: the engine clock in seconds.</summary>
	public static double time { get { return Time.time; } }

	/// <summary>Round trip time in milliseconds: nothing leaves the process.</summary>
	public static int GetPing()
	{
		return 0;
	}

	#endregion
	#region Connection

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (state != ClientState.Disconnected)
		{
			Debug.LogWarning("PhotonNetwork.ConnectUsingSettings: already connected or connecting.");
			return false;
		}

		state = ClientState.Connecting;
		Later(() =>
		{
			if (state != ClientState.Connecting)
			{
				return;
			}

			state = ClientState.OnMaster;
			ArriveOnMaster();
		});
		return true;
	}

	/// <summary>Leaves the room (its networked objects are destroyed) and the server; OnDisconnectedFromPhoton follows on a later frame.</summary>
	public static void Disconnect()
	{
		if (state == ClientState.Disconnected)
		{
			return;
		}

		Drop();
		Later(() => SendToAll(b => b.OnDisconnectedFromPhoton()));
	}

	#endregion
	#region Rooms

	/// <summary>Creates a room and enters it as its master client (OnJoinedRoom); a name in use fails
	/// (OnPhotonCreateRoomFailed). A null name gets a generated one.</summary>
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!CanStartRoomOperation("CreateRoom"))
		{
			return false;
		}

		RoomOperation(() =>
		{
			string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;

			if (FindRoom(name) != null)
			{
				SendToAll(b => b.OnPhotonCreateRoomFailed(new object[] { (short)32766, "A game with the specified id already exist." }));
				return;
			}

			Room created = new Room(name, roomOptions ?? new RoomOptions());
			rooms.Add(created);
			Enter(created);
			SendToAll(b => b.OnJoinedRoom());
		});
		return true;
	}

	/// <summary>Joins an existing open room by name (OnJoinedRoom); a missing, closed or full room fails (OnPhotonJoinRoomFailed).</summary>
	public static bool JoinRoom(string roomName)
	{
		if (!CanStartRoomOperation("JoinRoom"))
		{
			return false;
		}

		RoomOperation(() =>
		{
			Room found = FindRoom(roomName);
			object[] failure = null;

			if (found == null)
			{
				failure = new object[] { (short)32758, "Game does not exist" };
			}
			else if (!found.IsOpen)
			{
				failure = new object[] { (short)32764, "Game closed" };
			}
			else if (found.IsFull)
			{
				failure = new object[] { (short)32765, "Game full" };
			}

			if (failure != null)
			{
				SendToAll(b => b.OnPhotonJoinRoomFailed(failure));
				return;
			}

			Enter(found);
			SendToAll(b => b.OnJoinedRoom());
		});
		return true;
	}

	/// <summary>
	/// Joins an open, visible, not full room whose lobby-listed custom properties equal every expected one
	/// (and whose MaxPlayers equals expectedMaxPlayers unless that is 0): OnJoinedRoom; none: OnPhotonRandomJoinFailed.
	/// </summary>
	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
	{
		if (!CanStartRoomOperation("JoinRandomRoom"))
		{
			return false;
		}

		RoomOperation(() =>
		{
			Room found = rooms.Find(r => r.IsOpen && r.isVisible && !r.IsFull
				&& (expectedMaxPlayers == 0 || r.maxPlayers == expectedMaxPlayers)
				&& Matches(r, expectedCustomRoomProperties));

			if (found == null)
			{
				SendToAll(b => b.OnPhotonRandomJoinFailed(new object[] { (short)32760, "No match found" }));
				return;
			}

			Enter(found);
			SendToAll(b => b.OnJoinedRoom());
		});
		return true;
	}

	#endregion
	#region Networked objects

	/// <summary>Clones the prefab Resources.Load(prefabName) for the local player, with the given data on its views,
	/// and calls OnPhotonInstantiate on the behaviours of the new object's root.</summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		if (!inRoom)
		{
			Debug.LogError("PhotonNetwork.Instantiate " + prefabName + ": only in a room.");
			return null;
		}

		return NetworkInstantiate(prefabName, position, rotation, player, data);
	}

	/// <summary>Like Instantiate, for an object of the room (no owner; the master client controls it). Master client only.</summary>
	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		if (!isMasterClient)
		{
			Debug.LogError("PhotonNetwork.InstantiateSceneObject " + prefabName + ": only the master client in a room.");
			return null;
		}

		return NetworkInstantiate(prefabName, position, rotation, null, data);
	}

	public static void Destroy(GameObject targetGo)
	{
		if (targetGo == null)
		{
			return;
		}

		instantiated.Remove(targetGo);
		UnityEngine.Object.Destroy(targetGo);
	}

	public static void Destroy(PhotonView targetView)
	{
		if (targetView == null)
		{
			return;
		}

		Destroy(targetView.gameObject);
	}

	#endregion
	#region Inside the stand-in

	static GameObject NetworkInstantiate(string prefabName, Vector3 position, Quaternion rotation, PhotonPlayer owner, object[] data)
	{
		UnityEngine.Object loaded = Resources.Load(prefabName);
		GameObject prefab = loaded is Component ? ((Component)loaded).gameObject : loaded as GameObject;

		if (prefab == null)
		{
			Debug.LogError("PhotonNetwork.Instantiate: no prefab \"" + prefabName + "\" in Resources.");
			return null;
		}

		int ownerKey = owner != null ? owner.ID : 0;
		int lastNumber;
		room.lastViewNumber.TryGetValue(ownerKey, out lastNumber);

		Instantiation previous = pendingInstantiation;
		pendingInstantiation = new Instantiation { owner = owner, data = data, firstViewId = ownerKey * 1000 + lastNumber + 1 };
		GameObject go;

		try
		{
			go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
		}
		finally
		{
			pendingInstantiation = previous;
		}

		PhotonView[] views = go.GetComponentsInChildren<PhotonView>(true);

		foreach (PhotonView view in views)
		{
			lastNumber++;
			view.SetUp(ownerKey * 1000 + lastNumber, owner, data);
		}

		room.lastViewNumber[ownerKey] = lastNumber;
		instantiated.Add(go);

		PhotonMessageInfo info = new PhotonMessageInfo(player);

		foreach (UnityEngine.MonoBehaviour behaviour in go.GetComponents<UnityEngine.MonoBehaviour>())
		{
			if (behaviour == null)
			{
				continue;
			}

			try
			{
				if (behaviour is PunBehaviour)
				{
					((PunBehaviour)behaviour).OnPhotonInstantiate(info);
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		return go;
	}

	static bool CanStartRoomOperation(string operation)
	{
		if (!connected || inRoom || operationPending)
		{
			Debug.LogError("PhotonNetwork." + operation + ": the client must be connected, outside a room and not busy.");
			return false;
		}

		return true;
	}

	static void RoomOperation(Action operation)
	{
		operationPending = true;
		Later(() =>
		{
			if (state != ClientState.OnMaster)
			{
				return;
			}

			operationPending = false;
			operation();
		});
	}

	static void ArriveOnMaster()
	{
		if (autoJoinLobby)
		{
			SendToAll(b => b.OnJoinedLobby());
		}
		else
		{
			SendToAll(b => b.OnConnectedToMaster());
		}
	}

	static Room FindRoom(string name)
	{
		return rooms.Find(r => r.Name == name);
	}

	static bool Matches(Room candidate, Hashtable expected)
	{
		if (expected == null)
		{
			return true;
		}

		foreach (KeyValuePair<object, object> pair in expected)
		{
			string key = pair.Key as string;

			if (key == null || Array.IndexOf(candidate.propertiesListedInLobby, key) < 0 || !candidate.CustomProperties.ContainsKey(key))
			{
				return false;
			}

			if (!Equals(candidate.CustomProperties[key], pair.Value))
			{
				return false;
			}
		}

		return true;
	}

	static void Enter(Room target)
	{
		room = target;
		state = ClientState.InRoom;
		player.ID = ++target.lastActorNumber;
		target.players.Add(player);

		if (target.masterClient == null || !target.players.Contains(target.masterClient))
		{
			target.masterClient = player;
		}

		// The room's properties come with the join: every PunBehaviour hears them as changed.
		Hashtable known = Merge(new Hashtable(), target.CustomProperties);
		if (known.Count > 0)
		{
			SendToAll(b => b.OnPhotonCustomRoomPropertiesChanged(known));
		}
	}

	// Leaves the current room locally: networked objects are destroyed, the room goes once nobody holds it.
	static void Exit()
	{
		DestroyInstantiated(null);

		if (room != null)
		{
			room.players.Remove(player);

			if (room.players.Count == 0 && !room.keptByHost)
			{
				rooms.Remove(room);
			}
			else if (room.masterClient == player)
			{
				room.masterClient = room.players.Count > 0 ? room.players[0] : null;
			}
		}

		room = null;
		player.ID = -1;
	}

	// Ends the connection now: pending answers are dropped, the room is left.
	internal static void Drop()
	{
		queue.Clear();
		operationPending = false;

		if (inRoom)
		{
			Exit();
		}

		state = ClientState.Disconnected;
	}

	/// <summary>Destroys the networked objects of one player, or all of them (null).</summary>
	internal static void DestroyInstantiated(PhotonPlayer ofPlayer)
	{
		foreach (GameObject go in instantiated.ToArray())
		{
			if (go == null)
			{
				instantiated.Remove(go);
				continue;
			}

			PhotonView view = go.GetComponent<PhotonView>();

			if (ofPlayer == null || (view != null && view.owner == ofPlayer))
			{
				instantiated.Remove(go);
				UnityEngine.Object.Destroy(go);
			}
		}
	}

	/// <summary>Queues an answer for a later frame.</summary>
	internal static void Later(Action action)
	{
		if (handler == null)
		{
			GameObject go = new GameObject("PhotonMono");
			UnityEngine.Object.DontDestroyOnLoad(go);
			handler = go.AddComponent<PhotonHandler>();
		}

		queue.Add(new Pending { frame = Time.frameCount, action = action });
	}

	/// <summary>Runs the answers queued before this frame (PhotonHandler.Update).</summary>
	internal static void Pump()
	{
		int frame = Time.frameCount;

		while (queue.Count > 0 && queue[0].frame < frame)
		{
			Action action = queue[0].action;
			queue.RemoveAt(0);
			action();
		}
	}

	/// <summary>Calls a callback on every active PunBehaviour.</summary>
	internal static void SendToAll(Action<PunBehaviour> callback)
	{
		foreach (PunBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<PunBehaviour>())
		{
			if (behaviour == null || !behaviour.gameObject.activeInHierarchy)
			{
				continue;
			}

			// Like an engine message: a receiver that throws is logged and the others still hear it.
			try
			{
				callback(behaviour);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	/// <summary>Puts the changes into the properties (a null value removes its key) and answers a copy of the changes.</summary>
	internal static Hashtable Merge(Hashtable target, Hashtable changes)
	{
		Hashtable copy = new Hashtable();

		foreach (KeyValuePair<object, object> pair in changes)
		{
			copy[pair.Key] = pair.Value;

			if (pair.Value == null)
			{
				target.Remove(pair.Key);
			}
			else
			{
				target[pair.Key] = pair.Value;
			}
		}

		return copy;
	}

	internal static void ResetState()
	{
		state = ClientState.Disconnected;
		operationPending = false;
		queue.Clear();
		instantiated.Clear();
		rooms.Clear();
		room = null;
		pendingInstantiation = null;
		player = new PhotonPlayer(true, -1, "");
		PhotonServerSettings = new ServerSettings();
		autoJoinLobby = true;
		PhotonHandler.AppQuits = false;
	}

	#endregion
}
