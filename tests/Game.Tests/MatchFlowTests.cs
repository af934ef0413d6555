/*
 * Tests of the match flow: entering a match, hero bonuses, joining, creating and matchmaking
 * rooms, bots giving up and taking back slots, timer phases, results and a lost connection.
 * MatchScene.Enter goes from the lobby into a running match, and BackToLobby waits for the lobby
 * and starts its entry again. PhotonHost adds rooms and remote players, and the timer waits step
 * in half-second frames.
 */
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Mode = TimeController.TimerModeType;

// Entering a match, the match timer and back to the lobby.
public class MatchFlowTests : GameHost
{
	public MatchFlowTests()
	{
		MatchScene.Register();
	}

	static bool Hidden(ListItemKDA row)
	{
		// A row counts as hidden when its name text is fully transparent. The test sets the row
		// colours to opaque white first, so this is the only source of alpha 0.
		return SceneKit.Get<Text>(row, "nameText").color.a == 0;
	}

	static string Skin(GameObject character)
	{
		// The first child under skinParent is the skin that was put on, named after its skin id.
		return SceneKit.Get<Transform>(character.GetComponent<CharacterSkin>().skinApplier, "skinParent").GetChild(0).name;
	}

	static List<Weapon> Weapons(GameObject character)
	{
		// MatchScene fills weaponList in a fixed order: 0 pistol, 1 rifle, 2 shotgun, 3 mine, 4
		// mech.
		return character.GetComponent<CharacterInventory>().weaponList;
	}

	/// <summary>The server gives the player the hero (the lobby reloads its inventory); the lobby selects it.</summary>
	static AudioSource Music(string field)
	{
		// This reads one of SoundManager's private AudioSource fields by name.
		return SceneKit.Get<AudioSource>(SoundManager.Instance, field);
	}

	[Fact]
	public void EnteringAMatchSpawnsTheHeroBotsAndProps()
	{
		GameObject me = MatchScene.Enter(this);

		Assert.True(PhotonNetwork.inRoom);
		Assert.Equal(GameplayModeType.F4A_DEATHMATCH, RealtimeNetworkManager.Instance.GameplayMode); // a room made without a choice
		int map = (int)PhotonNetwork.room.CustomProperties[RealtimeNetworkManager.mapKey];
		// The map number from the room property is formatted as two digits, so 3 becomes "Map_03".
		Assert.Equal("Map_" + map.ToString("D2"), MatchScene.LoadedMap);
		// Maps are numbered from 1, so the music list is indexed at map − 1.
		Assert.True(SceneKit.Get<List<AudioSource>>(SoundManager.Instance, "bgmForMaps")[map - 1].isPlaying);
		Assert.Equal(Mode.WAITING_OTHERS, MatchScene.Timer.timerMode);
		Assert.Equal("skin_001_01", Skin(me));
		Assert.Equal(110, me.GetComponent<CharacterHealth>().Hp); // hero_001_soldier: bonus_hp 10
		// The local character spawns on one of the map's four character points.
		Assert.Contains(me.transform.position, MatchScene.CharacterPoints);
		Assert.Equal(me.transform, Find<FollowTargetForCamera>().target);
		Assert.Equal(2, Object.FindObjectsOfType<Explosive>().Length);
		Assert.Equal(new Vector3(5, 0, 0), Object.FindObjectsOfType<MedicalKit>().Single().transform.position);
		// Props match the map's spawn points: two explosive points, one medical kit at (5, 0, 0)
		// and two random boxes.
		Assert.Equal(2, Object.FindObjectsOfType<RandomItem>().Length);

		EngineHost.RunFor(15f);
		// After 15 seconds, three bots have filled the room. The local character's nickname is
		// empty.
		Assert.Equal(new[] { "", "Bot 1", "Bot 2", "Bot 3" }, MatchScene.Characters().Select(c => c.GetComponent<CharacterName>().NickName));
		UIViewFixedHUD hud = Find<UIViewFixedHUD>();
		Assert.Equal(Local("UI.Ingame.timer_waiting"), Text(hud, "timeExplanationText"));
		Assert.Equal(Local("UI.Ingame.weapon_pistol"), Text(hud, "weaponText"));
		// The pistol's −1 max ammo shows as unlimited.
		Assert.Equal("∞/∞", Text(hud, "ammoText"));
	}

	[Fact]
	public void EachMatchCarriesTheHeroSelectedForIt()
	{
		EnterLobby();
		Select("hero_003_gunner"); // bonus_attack 25, bonus_ammo_rifle 10
		GameObject me = MatchScene.Enter(this);
		Assert.Equal("skin_003_01", Skin(me));
		// Each damage is multiplied by 1.25 and truncated. For example, the mech's 30 gives 37.5,
		// which becomes 37.
		Assert.Equal(new[] { 25, 50, 75, 100, 37 }, Weapons(me).Select(w => w.Damage)); // 20 40 60 80 30, +25 % truncated
		// The rifle's 30 shots become 40 with the gunner's bonus of 10. The pistol's −1
		// (unlimited) is unchanged.
		Assert.Equal(new[] { -1, 40, 8, 3, 200 }, Weapons(me).Select(w => w.MaxAmmo));
		// The gunner has no HP bonus, so it has 100 max HP, where the soldier has 110.
		Assert.Equal(100, me.GetComponent<CharacterHealth>().MaxHP);
		EngineHost.RunFor(6f);
		Assert.Equal(40, Weapons(MatchScene.Characters()[1].gameObject)[1].Damage); // a bot has no bonus

		PhotonNetwork.Disconnect();
		// After a disconnect, the game returns to the lobby, where the next hero can be selected.
		Assert.True(MatchScene.BackToLobby());
		Select("hero_004_pilot"); // bonus_mech_time 5, bonus_ammo_mine 1
		me = MatchScene.Enter(this);
		Assert.Equal("skin_004_01", Skin(me));
		WeaponMine mine = Assert.IsType<WeaponMine>(Weapons(me)[3]);
		// The mine's 3 ammo and allowed count both become 3 + 1 = 4.
		Assert.Equal(4, mine.MaxAmmo);
		Assert.Equal(4, mine.AllowedMineCount);
		Assert.Equal(20f, SceneKit.Get<float>(me.GetComponent<CharacterHealth>(), "additionalHpDuration"));

		PhotonNetwork.Disconnect();
		Assert.True(MatchScene.BackToLobby());
		Select("hero_002_medic"); // bonus_heal 20, bonus_speed 5
		me = MatchScene.Enter(this);
		// A speed bonus of 5 gives a multiplier of 1.05.
		Assert.Equal(1.05f, me.GetComponent<CharacterMovement>().MoveSpeedMultiplier, 4);
		Assert.Equal(20, SceneKit.Get<int>(me.GetComponent<CharacterHealth>(), "bonusHeal"));
	}

	[Fact]
	public void AFriendsRoomIsJoinedWithItsModeAndMapOrItsFailureShown()
	{
		MatchScene.Enter(this, "Nobody#0000");
		// There is no room under that name, so no character spawns and the lobby shows "Game does
		// not exist".
		Assert.Null(MatchScene.MyCharacter);
		Assert.True(MatchScene.BackToLobby());
		Assert.Contains("Game does not exist", Alerts());

		// The room's properties are C1 for the mode, C2 for the map and C3 for the rating bracket.
		PhotonHost.AddRoom("Friend#1234", new Hashtable { { "C1", (int)GameplayModeType.TEAM_DEATHMATCH }, { "C2", 3 }, { "C3", 5 } });
		Assert.NotNull(MatchScene.Enter(this, "Friend#1234"));
		Assert.Equal("Friend#1234", PhotonNetwork.room.Name);
		Assert.Equal(GameplayModeType.TEAM_DEATHMATCH, RealtimeNetworkManager.Instance.GameplayMode);
		// The map comes from the room's C2 value of 3.
		Assert.Equal("Map_03", MatchScene.LoadedMap);
		Assert.Equal(string.Format(Local("UI.Ingame.GameId"), "Friend#1234"), Text(Find<UIViewFixedHUD>(), "gameIDText"));
		EngineHost.RunFrames(2);
		Assert.True(Active(Find<UIViewFixedHUD>(), "teamScoreHUD")); // the room decided the mode
	}

	[Fact]
	public void APrivateRoomIsMadeUnderItsNameAndMatchmakingFindsAFittingRoom()
	{
		EnterLobby();
		OutLog.selectMap = 2; // the log panel's map choice
		// Not in join mode, so a room is created under this name with the given mode.
		MatchScene.Enter(this, "Host#0001", false, GameplayModeType.F4A_DEATHMATCH);
		Assert.Equal("Host#0001", PhotonNetwork.room.Name);
		// The map comes from OutLog.selectMap.
		Assert.Equal("Map_02", MatchScene.LoadedMap);
		Assert.Equal((int)GameplayModeType.F4A_DEATHMATCH, PhotonNetwork.room.CustomProperties["C1"]);
		PhotonNetwork.Disconnect();
		Assert.True(MatchScene.BackToLobby());

		// The bracket is the player's rating divided by 300, with negative ratings counted as 0.
		// For example, 950 gives 3.
		int bracket = Mathf.Max(0, ServerNetworkManager.Instance.Elo) / 300;
		PhotonHost.AddRoom("Other mode", new Hashtable { { "C1", (int)GameplayModeType.F4A_DEATHMATCH }, { "C2", 1 }, { "C3", -1 } });
		PhotonHost.AddRoom("Other rating", new Hashtable { { "C1", (int)GameplayModeType.TEAM_DEATHMATCH }, { "C2", 2 }, { "C3", bracket + 1 } });
		PhotonHost.AddRoom("Loose", new Hashtable { { "C1", (int)GameplayModeType.TEAM_DEATHMATCH }, { "C2", 4 }, { "C3", -1 } });
		MatchScene.Enter(this, null, true, GameplayModeType.TEAM_DEATHMATCH);
		// "Other mode" has the wrong mode and "Other rating" has the wrong bracket. "Loose" has C3
		// −1, so it matches any bracket and is chosen, and its C2 value gives Map_04.
		Assert.Equal("Loose", PhotonNetwork.room.Name);
		Assert.Equal("Map_04", MatchScene.LoadedMap);
	}

	[Fact]
	public void BotsMakeWayForPlayersAndComeBackWhenTheyLeave()
	{
		MatchScene.Enter(this);
		List<ListItemKDA> rows = SceneKit.Get<List<ListItemKDA>>(Find<UIViewScoreboard>(), "listItemKDAs");
		foreach (ListItemKDA row in rows)
		{
			foreach (string colour in new[] { "myColor", "allyColor", "enemyColor" }) SceneKit.Set(row, colour, Color.white); // the scene's colours
		}
		EngineHost.RunFor(5f); // bot 1 comes
		// The local character and the first bot fill the first two rows; the last two rows stay
		// hidden.
		Assert.Equal(new[] { false, false, true, true }, rows.Select(Hidden));
		EngineHost.RunFor(10f);
		Assert.Equal(4, MatchScene.Characters().Length);
		Assert.DoesNotContain(rows, Hidden);

		PhotonPlayer friend = PhotonHost.AddRemotePlayer("Friend");
		EngineHost.RunFor(5f);
		// A joining player takes a bot's place. The bot's leave message reaches the feed, and the
		// HUD drops to three main bars (additional bars are excluded by name) and three emoticon
		// items.
		Assert.Equal(3, MatchScene.Characters().Length);
		Assert.Contains(Object.FindObjectsOfType<ListItemNormalFeed>().Select(f => Text(f, "normalText")), t => t.StartsWith("Bot") && t.EndsWith("left the match."));
		Assert.Equal(new[] { false, false, false, true }, rows.Select(Hidden));
		Assert.Equal(3, Object.FindObjectsOfType<FloatingHUDItemHP>().Count(i => !i.name.StartsWith("HUD Item Additional")));
		Assert.Equal(3, Object.FindObjectsOfType<FloatingHUDItemEmoticon>().Length);

		PhotonHost.RemoveRemotePlayer(friend);
		EngineHost.RunFor(5f);
		// When the player leaves, a bot takes the free slot again.
		Assert.Equal(4, MatchScene.Characters().Length);
	}

	[Fact]
	public void TheTimerRunsTheMatchToItsEndAndBackToTheLobby()
	{
		MatchScene.Enter(this);
		UIViewFixedHUD hud = Find<UIViewFixedHUD>();
		Assert.True(MatchScene.RunUntilTimer(Mode.READY_FOR_FIGHT));
		Assert.Equal(Local("UI.Ingame.timer_ready"), Text(hud, "timeExplanationText"));
		// The ready phase counts down 30 seconds, and fighting starts at 3:30.
		Assert.Equal("00:30", Text(hud, "timeText"));

		Assert.True(MatchScene.RunUntilTimer(Mode.FIGHTING));
		Assert.Equal(Local("UI.Ingame.timer_playing"), Text(hud, "timeExplanationText"));
		Assert.Equal("03:30", Text(hud, "timeText"));
		// No result exists until the match ends.
		Assert.Null(PlayerInfoManager.Instance.lastBattleResult);

		Assert.True(MatchScene.RunUntilTimer(Mode.ENDING));
		List<BattleResult> result = PlayerInfoManager.Instance.lastBattleResult;
		Assert.Equal(4, result.Count);
		// The ending phase records four results, exactly one of them the local player's.
		Assert.Single(result, r => r.isMine);
		Assert.False(PhotonNetwork.room.IsOpen);

		Assert.True(MatchScene.BackToLobby());
		Assert.False(PhotonNetwork.connected);
		UIPopupResult popup = Find<UIPopupResult>();
		Assert.NotNull(popup);
		// Names are sorted, so the local player's empty name comes first.
		Assert.Equal(new[] { "", "Bot 1", "Bot 2", "Bot 3" }, SceneKit.Get<List<ListItemKDA>>(popup, "kdaList").Select(r => Text(r, "nameText")).OrderBy(n => n));
		// The match awarded the player exp on the server.
		Assert.True(Server.Players[PlayerPrefs.GetString("uuid")].Exp > 0);
	}

	[Fact]
	public void AWaitingRoomLoosensItsFilterThenReadiesAloneOrWhenAPlayerComes()
	{
		MatchScene.Enter(this);
		Assert.True(MatchScene.RunSecondsUntil(() => MatchScene.Timer.CalcTimeToShow() == 576));
		// Until 576 seconds show on the timer, the room keeps the player's bracket in C3.
		Assert.Equal(Mathf.Max(0, ServerNetworkManager.Instance.Elo) / 300, PhotonNetwork.room.CustomProperties["C3"]);
		Assert.True(MatchScene.RunSecondsUntil(() => MatchScene.Timer.CalcTimeToShow() == 575));
		// At 575, C3 becomes −1 so any bracket can join.
		Assert.Equal(-1, PhotonNetwork.room.CustomProperties["C3"]);
		Assert.True(MatchScene.RunUntilTimer(Mode.READY_FOR_FIGHT));
		// Reaching the ready phase alone vibrates once.
		Assert.Equal(1, EngineHost.VibrateCount);

		PhotonNetwork.Disconnect();
		Assert.True(MatchScene.BackToLobby());
		MatchScene.Enter(this);
		PhotonHost.AddRemotePlayer("Friend");
		// A remote player joining makes the room ready at once, which adds a second vibration.
		Assert.Equal(Mode.READY_FOR_FIGHT, MatchScene.Timer.timerMode);
		Assert.Equal(2, EngineHost.VibrateCount);
	}

	[Fact]
	public void TheLastSecondsCloseTheRoomAndWarn()
	{
		MatchScene.Enter(this);
		Assert.True(MatchScene.RunUntilTimer(Mode.FIGHTING));
		UIViewFixedHUD hud = Find<UIViewFixedHUD>();
		Assert.True(MatchScene.RunSecondsUntil(() => MatchScene.Timer.CalcTimeToShow() == 76));
		Assert.True(PhotonNetwork.room.IsOpen);
		Assert.True(MatchScene.RunSecondsUntil(() => MatchScene.Timer.CalcTimeToShow() == 75));
		// The room is still open at 76 seconds left and closes at 75.
		Assert.False(PhotonNetwork.room.IsOpen);

		int vibrations = EngineHost.VibrateCount;
		Assert.True(MatchScene.RunSecondsUntil(() => MatchScene.Timer.CalcTimeToShow() == 30));
		Assert.True(Music("bgm30").isPlaying);
		// At 30 seconds left the last-seconds music plays, one more vibration fires, and the
		// warning panel shows the count.
		Assert.Equal(vibrations + 1, EngineHost.VibrateCount);
		Assert.True(Active(hud, "SecsLeft30HUD"));
		Assert.Equal(string.Format(Local("UI.Ingame.LeftTime"), 30), Text(hud, "SecsLeft30Text"));
		MatchScene.RunSecondsUntil(() => MatchScene.Timer.CalcTimeToShow() == 29);
		// The warning panel is gone again at 29.
		Assert.False(Active(hud, "SecsLeft30HUD"));
	}

	[Fact]
	public void ALostConnectionReturnsToTheLobbyWithItsReason()
	{
		MatchScene.Enter(this);
		Assert.True(MatchScene.RunUntilTimer(Mode.FIGHTING));
		PhotonHost.FailConnection(DisconnectCause.DisconnectByServerTimeout);

		Assert.True(MatchScene.BackToLobby());
		// The lobby shows a check-your-connection alert and no result popup.
		Assert.Contains(Local("UI.Message.CheckConnection"), Alerts());
		Assert.False(Find<UIPopupResult>() != null);
	}
}
