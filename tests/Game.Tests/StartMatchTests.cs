/*
 * Tests the ways of starting a match from the lobby: the battle button and start popup, the mode
 * popup with public or private rooms, and joining a friend's room by nickname and number. Each
 * path is checked through RealtimeNetworkManager's room name, join flag and gameplay mode, and
 * through the cw_combat statistics the fake server collects. IngameLoads runs the engine until the
 * active scene is named Ingame, with 60 as the limit passed to RunUntil.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Starting a match from the lobby (start popup, mode select, friend join).
public class StartMatchTests : GameHost
{
	string[] CombatStatistics()
	{
		return Server.Statistics.Where(s => s["action"] == "cw_combat").Select(s => s["data"]).ToArray();
	}

	static bool IngameLoads()
	{
		return EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Ingame", 60);
	}

	[Fact]
	public void BattleThenPublicTeamMatchFadesOutAndLoadsIngame()
	{
		EnterLobby();
		UIViewOutgameMain main = Find<UIViewOutgameMain>();
		// The battle button shows the start popup held in the main view's uiPopupStart field.
		main.OnBattleButton();
		UIPopupStart start = SceneKit.Get<UIPopupStart>(main, "uiPopupStart");
		Assert.True(start.gameObject.activeSelf);
		Assert.Equal(Local("UI.Start.Ranked"), Text(start, "rankDescText"));
		Assert.Equal(Local("UI.Start.Friends"), Text(start, "friendDescText"));

		UIPopupModeSelect mode = GameHost.Popup<UIPopupModeSelect>();
		// false opens the public variant.
		mode.OpenWithValues(false);
		Assert.Equal(Local("UI.Mode.Team"), Text(mode, "teamDeathmatchText"));
		Assert.Equal(Local("UI.Mode.F4A"), Text(mode, "f4aDeathmatchText"));
		mode.OnTeamDeathmatchButton();

		// A public match has no room name and joins instead of creating; the fade canvas shows
		// before the scene loads.
		Assert.Null(RealtimeNetworkManager.Instance.CurrentRoomName);
		Assert.True(RealtimeNetworkManager.Instance.JoinMode);
		Assert.Equal(GameplayModeType.TEAM_DEATHMATCH, RealtimeNetworkManager.Instance.GameplayMode);
		Assert.True(UIManager.Instance.IsCanvasShowing("Fade Canvas"));
		Assert.True(IngameLoads());
		Assert.Equal(new[] { "JoinTeamBattle" }, CombatStatistics());
	}

	[Theory]
	[InlineData(true, true, "CreateTeamRoom")]
	[InlineData(false, false, "JoinRumbleBattle")]
	[InlineData(true, false, "CreateRumbleRoom")]
	public void PrivateRoomsAreNamedAfterThePlayerAndCreated(bool isPrivate, bool team, string statistic)
	{
		EnterLobby();
		ServerNetworkManager.Instance.SetPlayerName("Ann", () => { }, () => { });
		EngineHost.RunFor(0.5f);
		UIPopupModeSelect mode = GameHost.Popup<UIPopupModeSelect>();
		mode.OpenWithValues(isPrivate);
		if (team) mode.OnTeamDeathmatchButton(); else mode.OnF4ADeathmatchButton();
		EngineHost.Frame();

		// The nickname gets a "#" suffix appended, and a private room takes that full nickname as
		// its name.
		Assert.StartsWith("Ann#", ServerNetworkManager.Instance.NickName);
		Assert.Equal(isPrivate ? ServerNetworkManager.Instance.NickName : null, RealtimeNetworkManager.Instance.CurrentRoomName);
		Assert.Equal(!isPrivate, RealtimeNetworkManager.Instance.JoinMode);
		Assert.Equal(team ? GameplayModeType.TEAM_DEATHMATCH : GameplayModeType.F4A_DEATHMATCH, RealtimeNetworkManager.Instance.GameplayMode);
		Assert.Equal(new[] { statistic }, CombatStatistics());
	}

	[Fact]
	public void FriendJoinJoinsTheNamedRoomAndRemembersTheCode()
	{
		EnterLobby();
		UIPopupFriendJoin join = GameHost.Popup<UIPopupFriendJoin>();
		join.Open();
		Assert.Equal("", SceneKit.Get<InputField>(join, "nicknameField").text);
		// A first open shows an empty nickname and "0000".
		Assert.Equal("0000", SceneKit.Get<InputField>(join, "numberField").text);
		SceneKit.Get<InputField>(join, "nicknameField").text = "Ann";
		SceneKit.Get<InputField>(join, "numberField").text = "1234";
		join.OnJoinButton();

		Assert.Equal("Ann#1234", RealtimeNetworkManager.Instance.CurrentRoomName);
		Assert.True(RealtimeNetworkManager.Instance.JoinMode);
		// Joining a friend leaves the mode UNSET.
		Assert.Equal(GameplayModeType.UNSET, RealtimeNetworkManager.Instance.GameplayMode);
		Assert.True(IngameLoads());
		Assert.Equal(new[] { "JoinToRoom" }, CombatStatistics());

		// On return to the lobby, the popup refills both fields from the saved nickname and
		// number.
		EnterLobby();
		join = GameHost.Popup<UIPopupFriendJoin>();
		join.Open();
		Assert.Equal("Ann", SceneKit.Get<InputField>(join, "nicknameField").text);
		Assert.Equal("1234", SceneKit.Get<InputField>(join, "numberField").text);
	}

	[Theory]
	[InlineData("A!", "1234")]
	[InlineData("Ann", "12")]
	public void AnInvalidFriendCodeAlertsAndStays(string nickname, string number)
	{
		EnterLobby();
		UIPopupFriendJoin join = GameHost.Popup<UIPopupFriendJoin>();
		join.Open();
		SceneKit.Get<InputField>(join, "nicknameField").text = nickname;
		SceneKit.Get<InputField>(join, "numberField").text = number;
		join.OnJoinButton();
		EngineHost.RunFor(1f);

		Assert.NotNull(GameHost.Alert(Local("UI.Join.Invalid")));
		Assert.Equal("Outgame", SceneManager.GetActiveScene().name);
		Assert.False(PlayerPrefs.HasKey("friend_battle_previous_nickname"));
		Assert.Empty(CombatStatistics());
	}
}
