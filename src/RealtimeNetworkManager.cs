using System;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using SmartLocalization;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Persistent link to the realtime network. When the "Ingame" scene loads it connects and creates
/// or joins the room the lobby asked for, loads the room's map on top, then starts the match
/// (TimeController, SpawnController, map music). A failed join or create, or a disconnect, returns
/// to Outgame; a failure's reason is kept for the lobby to show.
/// </summary>
public class RealtimeNetworkManager : Photon.PunBehaviour
{
	private static RealtimeNetworkManager instance = null;
	public static RealtimeNetworkManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(RealtimeNetworkManager)) as RealtimeNetworkManager;
			}

			return instance;
		}
	}

	public const string ingameSceneName = "Ingame";

	// Room custom properties. "C1" and "C3" are listed in the lobby, so random joins can filter on them.
	public const string gameplayModeKey = "C1";
	public const string mapKey = "C2";
	public const string ratingBracketKey = "C3";

	/// <summary>
	/// Rating bracket of a room that takes players of any rating (see LooseRoomFilter).
	/// </summary>
	public const int looseRatingBracket = -1;

	[SerializeField] private string version = "1.0";
	[SerializeField] private byte maxPlayers = 4;
	/// <summary>
	/// Maps are the scenes "Map_01" to "Map_NN"; OutLog's debug map choice offers the same ones.
	/// </summary>
	[SerializeField] private int numberOfMaps = 5;
	[SerializeField] private int ratingBracketSize = 300;

	private GameplayModeType gameplayMode = GameplayModeType.UNSET;
	private string currentRoomName;
	private bool joinMode = true;
	private string recentDisconnectReason = string.Empty;

	private bool isLooseRandomJoinTried;
	/// <summary>
	/// The map scene being loaded for the joined room, -1 when none.
	/// </summary>
	private int loadingMapID = -1;

	#region Getter / Setter

	/// <summary>
	/// Set by the lobby; UNSET takes the mode of the room joined.
	/// </summary>
	public GameplayModeType GameplayMode
	{
		get
		{
			return this.gameplayMode;
		}
		set
		{
			this.gameplayMode = value;
		}
	}

	/// <summary>
	/// Name of a private or friend's room; null for matchmaking.
	/// </summary>
	public string CurrentRoomName
	{
		get
		{
			return this.currentRoomName;
		}
		set
		{
			this.currentRoomName = value;
		}
	}

	/// <summary>
	/// With a room name: true joins that room, false creates it.
	/// </summary>
	public bool JoinMode
	{
		get
		{
			return this.joinMode;
		}
		set
		{
			this.joinMode = value;
		}
	}

	/// <summary>
	/// Why the last match attempt ended early; the lobby shows it once and clears it.
	/// </summary>
	public string RecentDisconnectReason
	{
		get
		{
			return this.recentDisconnectReason;
		}
		set
		{
			this.recentDisconnectReason = value;
		}
	}

	/// <summary>
	/// Network game version: only clients of the same version meet.
	/// </summary>
	public string Version
	{
		get
		{
			return this.version;
		}
	}

	private int MyRatingBracket
	{
		get
		{
			return Mathf.Max(0, ServerNetworkManager.Instance.Elo) / this.ratingBracketSize;
		}
	}

	#endregion
	#region Unity Event Methods

	private void Awake()
	{
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	private void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (scene.name == ingameSceneName && mode == LoadSceneMode.Single)
		{
			Connect();
		}
		else if (this.loadingMapID != -1 && scene.name == MapSceneName(this.loadingMapID))
		{
			int mapID = this.loadingMapID;
			this.loadingMapID = -1;
			InitializeAfterMapLoad(mapID);
		}
	}

	#endregion
	#region Private Methods

	private void Connect()
	{
		this.isLooseRandomJoinTried = false;
		this.loadingMapID = -1;

		PhotonNetwork.player.NickName = ServerNetworkManager.Instance.NickName;

		// The player's properties outlive a room: the last match's teams, states and scores of each
		// character must not carry over into this one.
		Hashtable propertiesToClear = new Hashtable();
		foreach (object key in PhotonNetwork.player.CustomProperties.Keys)
		{
			propertiesToClear[key] = null;
		}
		PhotonNetwork.player.SetCustomProperties(propertiesToClear);

		if (PhotonNetwork.connected)
		{
			JoinOrCreateRoom();
		}
		else
		{
			// Rooms are made and found from the master server: OnConnectedToMaster answers.
			PhotonNetwork.autoJoinLobby = false;
			PhotonNetwork.ConnectUsingSettings(this.version);
		}
	}

	private void JoinOrCreateRoom()
	{
		if (string.IsNullOrEmpty(this.currentRoomName))
		{
			JoinRandomRoom();
		}
		else if (this.joinMode)
		{
			PhotonNetwork.JoinRoom(this.currentRoomName);
		}
		else
		{
			// A private room is not offered to matchmaking; friends join it by its name.
			PhotonNetwork.CreateRoom(this.currentRoomName, CreateRoomOptions(false), TypedLobby.Default);
		}
	}

	/// <summary>
	/// Asks for an open room of this mode and of the player's rating bracket, then (after a miss)
	/// for one whose filter was loosened.
	/// </summary>
	private void JoinRandomRoom()
	{
		Hashtable expectedProperties = new Hashtable();
		if (this.gameplayMode != GameplayModeType.UNSET)
		{
			expectedProperties[gameplayModeKey] = (int) this.gameplayMode;
		}
		expectedProperties[ratingBracketKey] = this.isLooseRandomJoinTried ? looseRatingBracket : MyRatingBracket;

		PhotonNetwork.JoinRandomRoom(expectedProperties, this.maxPlayers);
	}

	private RoomOptions CreateRoomOptions(bool isVisible)
	{
		// A room needs a mode: one made without a choice is free-for-all.
		if (this.gameplayMode == GameplayModeType.UNSET)
		{
			this.gameplayMode = GameplayModeType.F4A_DEATHMATCH;
		}

		RoomOptions roomOptions = new RoomOptions();
		roomOptions.MaxPlayers = this.maxPlayers;
		roomOptions.IsVisible = isVisible;
		roomOptions.CustomRoomProperties = new Hashtable
		{
			{ gameplayModeKey, (int) this.gameplayMode },
			{ mapKey, ChooseMap() },
			{ ratingBracketKey, MyRatingBracket }
		};
		roomOptions.CustomRoomPropertiesForLobby = new string[] { gameplayModeKey, ratingBracketKey };

		return roomOptions;
	}

	/// <summary>
	/// The debug panel's map when one is chosen, else a random one among the maps.
	/// </summary>
	private int ChooseMap()
	{
		if (OutLog.selectMap != 0)
		{
			return OutLog.selectMap;
		}

		return UnityEngine.Random.Range(1, this.numberOfMaps + 1);
	}

	private static string MapSceneName(int mapID)
	{
		return "Map_" + mapID.ToString("D2");
	}

	private void InitializeAfterMapLoad(int mapID)
	{
		TimeController timeController = FindObjectOfType<TimeController>();
		if (timeController != null)
		{
			timeController.InitializeAfterMapLoad();
		}

		SpawnController spawnController = FindObjectOfType<SpawnController>();
		if (spawnController != null)
		{
			spawnController.InitializeAfterMapLoad();
		}

		// Map_01 plays the first map track.
		SoundManager.Instance.PlayBGMforMaps(mapID - 1);
	}

	/// <summary>
	/// Keeps the reason and leaves; OnDisconnectedFromPhoton takes the player back to the lobby.
	/// </summary>
	private void Fail(string reason)
	{
		Debug.Log("RealtimeNetworkManager.Fail: " + reason);
		this.recentDisconnectReason = reason;

		if (PhotonNetwork.connected)
		{
			PhotonNetwork.Disconnect();
		}
		else
		{
			SceneChangeManager.Instance.LoadOutGame();
		}
	}

	/// <summary>
	/// The network's message for a refused operation ("Game does not exist"...), else the lobby's
	/// connection message.
	/// </summary>
	private static string MessageOf(object[] codeAndMsg)
	{
		if (codeAndMsg != null && codeAndMsg.Length > 1 && codeAndMsg[1] != null && codeAndMsg[1].ToString() != string.Empty)
		{
			return codeAndMsg[1].ToString();
		}

		return LanguageManager.Instance.GetTextValue("UI.Message.CheckConnection");
	}

	#endregion
	#region Public Methods

	/// <summary>
	/// The room stops taking players.
	/// </summary>
	public void CloseRoom()
	{
		if (PhotonNetwork.inRoom)
		{
			PhotonNetwork.room.IsOpen = false;
		}
	}

	/// <summary>
	/// The waiting room becomes findable by players of any rating.
	/// </summary>
	public void LooseRoomFilter()
	{
		if (PhotonNetwork.inRoom && PhotonNetwork.isMasterClient)
		{
			PhotonNetwork.room.SetCustomProperties(new Hashtable
			{
				{ ratingBracketKey, looseRatingBracket }
			});
		}
	}

	#endregion
	#region Message Listener Override Methods

	public override void OnConnectedToMaster()
	{
		if (SceneManager.GetActiveScene().name == ingameSceneName)
		{
			JoinOrCreateRoom();
		}
	}

	public override void OnJoinedRoom()
	{
		Hashtable roomProperties = PhotonNetwork.room.CustomProperties;

		if (this.gameplayMode == GameplayModeType.UNSET && roomProperties.ContainsKey(gameplayModeKey))
		{
			this.gameplayMode = (GameplayModeType) Convert.ToInt32(roomProperties[gameplayModeKey]);
		}

		int mapID = roomProperties.ContainsKey(mapKey) ? Convert.ToInt32(roomProperties[mapKey]) : ChooseMap();
		Debug.Log("RealtimeNetworkManager.OnJoinedRoom: " + PhotonNetwork.room.Name + ", " + this.gameplayMode + ", map " + mapID);

		this.loadingMapID = mapID;
		SceneChangeManager.Instance.LoadMap(mapID);
	}

	public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
	{
		if (!this.isLooseRandomJoinTried)
		{
			this.isLooseRandomJoinTried = true;
			JoinRandomRoom();
		}
		else
		{
			// No room to join: open one for others to find.
			PhotonNetwork.CreateRoom(null, CreateRoomOptions(true), TypedLobby.Default);
		}
	}

	public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		Fail(MessageOf(codeAndMsg));
	}

	public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
	{
		Fail(MessageOf(codeAndMsg));
	}

	// Followed by OnDisconnectedFromPhoton, which returns to the lobby.
	public override void OnConnectionFail(DisconnectCause cause)
	{
		Debug.Log("RealtimeNetworkManager.OnConnectionFail: " + cause);
		this.recentDisconnectReason = LanguageManager.Instance.GetTextValue("UI.Message.CheckConnection");
	}

	public override void OnDisconnectedFromPhoton()
	{
		this.loadingMapID = -1;

		if (PhotonHandler.AppQuits)
		{
			return;
		}

		SceneChangeManager.Instance.LoadOutGame();
	}

	#endregion
}
