using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Back in the lobby after a match (battle result, result popup, level-up, review, achievements).
public class AfterMatchTests : GameHost
{
	/// <summary>
	/// Builds one scoreboard row with a single death and a score of ten per kill; the player's own
	/// row is also marked as an ally.
	/// </summary>
	static BattleResult Row(string name, int kills = 0, int assists = 0, bool mine = false)
	{
		return new BattleResult { playerName = name, isMine = mine, isAlly = mine, kills = kills, deaths = 1, assists = assists, score = 10 * kills };
	}

	/// <summary>The scoreboard left these rows (and mode) when the match ended; the lobby is entered again.</summary>
	void BackFromMatch(GameplayModeType mode, List<BattleResult> rows)
	{
		// Set before the lobby loads, so that entering it finds a finished match to report.
		PlayerInfoManager.Instance.lastBattleGameplayMode = mode;
		PlayerInfoManager.Instance.lastBattleResult = rows;
		EnterLobby();
	}

	static UIPopupResult ResultPopup()
	{
		return SceneKit.Get<UIPopupResult>(Find<OutgameController>(), "uiPopupResult");
	}

	[Fact]
	public void TheResultIsReportedAndShown()
	{
		// A first visit logs the player in, so the server already holds the player under the
		// stored uuid when the match result arrives.
		EnterLobby();
		BackFromMatch(GameplayModeType.F4A_DEATHMATCH, new List<BattleResult> { Row("Bob", 3), Row("Ann", 2, 2, true), Row("Bot 1", 1), Row("Bot 2") });

		Assert.Equal(60, Server.Players[PlayerPrefs.GetString("uuid")].Exp); // 2nd place 30, 2 kills 20, 2 assists 10
		UIPopupResult result = ResultPopup();
		Assert.True(result.gameObject.activeSelf);
		List<ListItemKDA> rows = SceneKit.Get<List<ListItemKDA>>(result, "kdaList");
		Assert.Equal(new[] { "Bob", "Ann", "Bot 1", "Bot 2" }, rows.Select(r => Text(r, "nameText")));
		Assert.Equal(new[] { "3", "2", "1", "0" }, rows.Select(r => Text(r, "killsText")));
		Assert.Equal(new[] { "30", "20", "10", "0" }, rows.Select(r => Text(r, "scoreText")));
		Assert.Equal("2", Text(rows[1], "assistsText"));
		Assert.Equal(Local("UI.Result.Rating"), Text(result, "ThumbnailDescText"));
		Assert.Equal("1500", Text(result, "ThumbnailRatingText")); // the player's rating
		Assert.Equal(string.Format(Local("UI.Result.Rank"), "1st"), Text(result, "ThumbnailRankText"));
		// The expected 0.6 of the bar with 40 exp left agrees with the 60 exp earned against a
		// 100-exp step.
		Assert.Equal(0.6f, SceneKit.Get<Slider>(result, "expSlider").value, 3);
		Assert.Equal(string.Format(Local("UI.Result.XpLeft"), 40), Text(result, "leftEXPText"));
		Assert.Equal("60xp", Text(result, "rewardXPText"));
		Assert.Equal(Local("UI.Result.Coin"), Text(result, "rewardCoinDesc"));
		Assert.Equal("0 coins", Text(result, "rewardCoinText")); // the server pays no coins for a match
		Assert.False(Active(result, "levelupPopup"));
		// Once the lobby has reported the scoreboard, it clears it.
		Assert.Null(PlayerInfoManager.Instance.lastBattleResult);
	}

	[Fact]
	public void AChangedLevelOpensTheLevelUpPopupAndTheMaxLevelShows()
	{
		// With the cap at level 2, the 100 exp of this match reaches the last level. The
		// remaining-exp line therefore shows the max-level text instead of a count, while the
		// next-level label still reads 3.
		Server.MaxLevel = 2;
		EnterLobby();
		BackFromMatch(GameplayModeType.F4A_DEATHMATCH, new List<BattleResult> { Row("Ann", 5, 0, true), Row("Bob") }); // 50 + 50 exp

		UIPopupResult result = ResultPopup();
		Assert.Equal("2", Text(result, "currentLevelText"));
		Assert.Equal("3", Text(result, "nextLevelText"));
		Assert.Equal(Local("UI.Result.MaxLevel"), Text(result, "leftEXPText"));
		UIPopupLevelup levelup = SceneKit.Get<UIPopupLevelup>(result, "levelupPopup");
		Assert.True(levelup.gameObject.activeSelf);
		Assert.Equal("LEVEL 2", Text(levelup, "newLevelText"));
		Assert.Equal(string.Format(Local("UI.Levelup.Reward"), 1), Text(levelup, "rewardDescText"));
	}

	[Fact]
	public void AReportTheServerRefusesFails()
	{
		EnterLobby();
		Server.Players.Clear(); // the server no longer knows the player
		bool failed = false;
		// Sends the report straight through ServerNetworkManager; with the player gone, the server
		// refuses it, and the second of simulated time lets the failure callback run.
		ServerNetworkManager.Instance.ReportGameComplete("{\"rank\":1}", 1, 2, 1500, 1, data => { }, () => failed = true);
		EngineHost.RunFor(1f);
		Assert.True(failed);
	}

	/// <summary>
	/// Each case puts the player's row at myRow among four rows. In free-for-all the row index
	/// gives the rank, while in team mode a win counts as rank 1, a loss as rank 4 and neither as
	/// rank 2, as the exp column shows. In these cases the achievement follows the row alone: row 0
	/// reports FIRST_WIN, row 1 SMART_METHOD, row 2 HAT_TRICK and row 3 none.
	/// </summary>
	[Theory]
	[InlineData(GameplayModeType.F4A_DEATHMATCH, 0, false, false, "50xp", "ACHIEVEMENT_ID_FIRST_WIN")]
	[InlineData(GameplayModeType.F4A_DEATHMATCH, 2, false, false, "20xp", "ACHIEVEMENT_ID_HAT_TRICK")]
	[InlineData(GameplayModeType.F4A_DEATHMATCH, 3, false, false, "10xp", null)]
	[InlineData(GameplayModeType.TEAM_DEATHMATCH, 1, true, false, "50xp", "ACHIEVEMENT_ID_SMART_METHOD")]
	[InlineData(GameplayModeType.TEAM_DEATHMATCH, 0, false, true, "10xp", "ACHIEVEMENT_ID_FIRST_WIN")]
	[InlineData(GameplayModeType.TEAM_DEATHMATCH, 3, false, false, "30xp", null)]
	public void F4aRanksByRowTeamsByOutcomeAndTopRowsReportAchievements(GameplayModeType mode, int myRow, bool won, bool lost, string xp, string achievement)
	{
		EnterLobby();
		// Four rows without kills, after which the player's own row replaces the one at myRow.
		List<BattleResult> rows = new[] { "Bob", "Cat", "Dan", "Eve" }.Select(n => Row(n)).ToList();
		rows[myRow] = Row("Ann", 0, 0, true);
		rows[myRow].belongsToWinnerTeam = won;
		rows[myRow].belongsToLoserTeam = lost;
		BackFromMatch(mode, rows);

		Assert.Equal(xp, Text(ResultPopup(), "rewardXPText")); // the server's exp for rank 1, 2, 3, 4: 50, 30, 20, 10
		Assert.Equal(achievement == null ? new string[0] : new[] { achievement }, EngineHost.ReportedAchievements);
	}

	/// <summary>
	/// The cases cover the teen endings, which take "th" although they end in 1 or 2 (12th, 111th),
	/// and comma grouping of thousands (1,234th).
	/// </summary>
	[Theory]
	[InlineData(1234, "1,234th")]
	[InlineData(22, "22nd")]
	[InlineData(111, "111th")]
	[InlineData(1, "1st")]
	[InlineData(3, "3rd")]
	[InlineData(12, "12th")]
	public void TheRankShowsItsOrdinal(int rank, string shown)
	{
		SceneManager.LoadScene("Outgame");
		EngineHost.Frame();
		UIPopupResult result = ResultPopup();
		// Opens the result popup directly, without a login, on an empty scoreboard; only the last
		// argument, the rank, changes between cases.
		result.OpenWithValues(new List<BattleResult>(), 1, 1, 2, false, 100, 50, 0, 10, 1500, rank);
		Assert.Equal(string.Format(Local("UI.Result.Rank"), shown), Text(result, "ThumbnailRankText"));
	}

	[Fact]
	public void TheReviewIsAskedOnTheThirdSeventhAndFifteenthPlayOnly()
	{
		EnterLobby();
		List<int> asked = new List<int>();
		for (int play = 1; play <= 16; play++)
		{
			Find<OutgameController>().CheckReviews(); // once per match, on entering the lobby
			EngineHost.RunFor(0.2f);
			UIPopupAlert review = GameHost.Alert(Local("UI.Message.review_market"));
			if (review != null)
			{
				asked.Add(play);
				// Cancelling closes the alert, so a later play cannot find this same alert still
				// open and count it again.
				review.OnCancelButton();
				EngineHost.RunFor(0.2f);
			}
		}
		Assert.Equal(new[] { 3, 7, 15 }, asked);
	}
}
