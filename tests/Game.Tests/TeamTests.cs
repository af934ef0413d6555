/*
 * Tests team deathmatch and free-for-all teams with four characters. Each test enters a match and
 * lets 15 s run so that all four are present, then reads team membership, name tag guides, HUD
 * score texts and the ScoreBoardController or TeamController scores. Kill deals 1000 damage
 * credited to the local player and a given character ID, which lets a test score for either team.
 * ShowsAlly finds a character's name tag and reports which of its two guides is active.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Mode = TimeController.TimerModeType;

// Teams in team deathmatch.
public class TeamTests : GameHost
{
	public TeamTests()
	{
		MatchScene.Register();
	}

	CharacterState[] EnterWithFourCharacters(GameplayModeType mode)
	{
		// The extra arguments are passed to MatchScene.Enter as they stand.
		MatchScene.Enter(this, null, true, mode);
		EngineHost.RunFor(15f);
		return MatchScene.Characters();
	}

	static CharacterTeamType TeamOf(CharacterState character)
	{
		return character.GetComponent<CharacterTeam>().Team;
	}

	/// <summary>A deadly hit, as a weapon's shot of that character of the local player deals it.</summary>
	static void Kill(CharacterState victim, int killerCharacterID)
	{
		// 1000 is far above the 100 and 110 health seen in the prop tests, so one hit is deadly;
		// two frames let scores update.
		victim.GetComponent<CharacterHealth>().ReceiveAttack(PhotonNetwork.player, killerCharacterID, 1000, AttackMethod.DEFAULT, Vector3.zero);
		EngineHost.RunFrames(2);
	}

	/// <summary>Whether the name tag over the character shows the ally guide (else the enemy one).</summary>
	static bool ShowsAlly(CharacterState character)
	{
		FloatingHUDItemNickName tag = Object.FindObjectsOfType<FloatingHUDItemNickName>().Single(t => t.TargetCharacterName.gameObject == character.gameObject);
		FollowingHUDTeamGuideLine guide = SceneKit.Get<FollowingHUDTeamGuideLine>(tag, "teamGuideLine");
		bool ally = Active(guide, "allyGuide");
		// Exactly one of the two guides must be active.
		Assert.NotEqual(ally, Active(guide, "enemyGuide"));
		return ally;
	}

	[Fact]
	public void TeamDeathmatchPlaysTwoAgainstTwoAndAKillScoresForTheTeam()
	{
		CharacterState[] all = EnterWithFourCharacters(GameplayModeType.TEAM_DEATHMATCH);
		CharacterTeamType mine = TeamOf(all[0]);
		Assert.Equal(2, all.Count(c => TeamOf(c) == CharacterTeamType.TEAM_1));
		Assert.Equal(2, all.Count(c => TeamOf(c) == CharacterTeamType.TEAM_2));
		// all[0] is the local player, so a character shows the ally guide exactly when it shares
		// all[0]'s team.
		Assert.Equal(all.Select(c => TeamOf(c) == mine), all.Select(ShowsAlly));
		UIViewFixedHUD hud = Find<UIViewFixedHUD>();
		Assert.True(Active(hud, "teamScoreHUD"));

		Assert.True(MatchScene.RunUntilTimer(Mode.FIGHTING));
		Kill(all.First(c => TeamOf(c) != mine), 0);
		// One enemy kill is worth 100 for the killer's team.
		Assert.Equal("100", Text(hud, "myTeamScoreText"));
		Assert.Equal("0", Text(hud, "enemyTeamScoreText"));
	}

	[Fact]
	public void OnlyEnemyKillsDuringTheFightScoreAndTheScoresDecideTheResult()
	{
		CharacterState[] all = EnterWithFourCharacters(GameplayModeType.TEAM_DEATHMATCH);
		CharacterTeamType mine = TeamOf(all[0]);
		CharacterState ally = all.Skip(1).Single(c => TeamOf(c) == mine);
		CharacterState[] enemies = all.Where(c => TeamOf(c) != mine).ToArray();
		ScoreBoardController board = Find<ScoreBoardController>();

		// Kills before FIGHTING and kills of a team mate score nothing for anyone; killer ID 0
		// credits all[0], as the free-for-all test's kill count shows.
		Kill(enemies[0], 0); // before the fight
		Assert.True(MatchScene.RunUntilTimer(Mode.FIGHTING));
		Kill(ally, 0); // a team mate
		Assert.Equal(0, board.MyTeamScore + board.EnemyTeamScore);
		Assert.Equal(0, all[0].GetComponent<CharacterScore>().KillCount);

		Kill(enemies[1], ally.characterID); // the ally's kill counts for my team
		Assert.Equal(100, board.MyTeamScore);
		Assert.Equal(0, board.EnemyTeamScore);

		Assert.True(MatchScene.RunUntilTimer(Mode.ENDING));
		BattleResult[] result = PlayerInfoManager.Instance.lastBattleResult.ToArray();
		Assert.True(result.Single(r => r.isMine).belongsToWinnerTeam);
		Assert.True(result.Single(r => r.isAlly).belongsToWinnerTeam);
		// Both enemies must end on the losing team.
		Assert.Equal(2, result.Count(r => r.belongsToLoserTeam && !r.belongsToLocalPlayerCharacterTeam));
	}

	[Fact]
	public void FreeForAllHasNoTeamsEvenAfterATeamMatch()
	{
		EnterWithFourCharacters(GameplayModeType.TEAM_DEATHMATCH);
		// The team match is left by disconnecting, and its teams must not carry over into the
		// free-for-all.
		PhotonNetwork.Disconnect();
		Assert.True(MatchScene.BackToLobby());
		CharacterState[] all = EnterWithFourCharacters(GameplayModeType.F4A_DEATHMATCH);
		Assert.All(all, c => Assert.Equal(CharacterTeamType.NONE, TeamOf(c)));
		// Only the local player's own tag shows the ally guide.
		Assert.Equal(new[] { true, false, false, false }, all.Select(ShowsAlly));
		Assert.False(Active(Find<UIViewFixedHUD>(), "teamScoreHUD"));

		Assert.True(MatchScene.RunUntilTimer(Mode.FIGHTING));
		Kill(all[1], 0);
		TeamController teams = Find<TeamController>();
		// Team scores stay 0 while the kill still counts for the killer.
		Assert.Equal(0, teams.Team1Score + teams.Team2Score);
		Assert.Equal(1, all[0].GetComponent<CharacterScore>().KillCount);
	}

	[Fact]
	public void TeamsStayEvenAsABotMakesWayAndComesBack()
	{
		CharacterState[] all = EnterWithFourCharacters(GameplayModeType.TEAM_DEATHMATCH);
		PhotonPlayer friend = PhotonHost.AddRemotePlayer("Friend");
		// After a remote player joins, three characters remain, each keeps its team, and there is
		// one name tag per character.
		EngineHost.RunFor(5f);
		CharacterState[] left = MatchScene.Characters();
		Assert.Equal(3, left.Length);
		Assert.All(left, c => Assert.Equal(TeamOf(all.Single(a => a.characterID == c.characterID)), TeamOf(c)));
		Assert.Equal(3, Object.FindObjectsOfType<FloatingHUDItemNickName>().Length);

		// Once the player leaves, four characters are back at two per team, and the guides follow
		// the new team layout.
		PhotonHost.RemoveRemotePlayer(friend);
		EngineHost.RunFor(5f);
		CharacterState[] back = MatchScene.Characters();
		Assert.Equal(2, back.Count(c => TeamOf(c) == CharacterTeamType.TEAM_1));
		Assert.Equal(2, back.Count(c => TeamOf(c) == CharacterTeamType.TEAM_2));
		Assert.Equal(back.Select(c => TeamOf(c) == TeamOf(back[0])), back.Select(ShowsAlly));
	}
}
