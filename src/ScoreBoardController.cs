/*
 * Tracks the local player's view of the match score and, when the room's timer mode changes,
 * records the match start and saves a per-character result list. Team scores come from
 * TeamController and are read relative to the team of the local player's character, found through
 * PhotonNetwork.player.TagObject. A FIGHTING timer mode reports the start and sets a flag. An
 * ENDING mode builds BattleResult entries from the current score list, but only if that flag was
 * set on this client.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class ScoreBoardController : Photon.PunBehaviour
{
	/// <summary>
	/// Set only by ReportStartGame, so a client that never saw the FIGHTING mode change saves no
	/// result when the match ends.
	/// </summary>
	private bool				isGameStarted = false;
	private TeamController 		teamController;

	private void Awake()
	{
		teamController = FindObjectOfType<TeamController> ();
	}

	/// <summary>
	/// With equal scores, DoesMyTeamWin and DoesMyTeamLose are both false.
	/// </summary>
	public bool DoesMyTeamWin
	{
		get
		{
			return MyTeamScore > EnemyTeamScore;
		}
	}

	public bool DoesMyTeamLose
	{
		get
		{
			return MyTeamScore < EnemyTeamScore;
		}
	}

	public int MyTeamScore
	{
		get
		{
			// Without a local character, or with a team other than TEAM_1 or TEAM_2, the score is
			// 0.
			if (PhotonNetwork.player.TagObject == null)
			{
				return 0;
			}
			
			GameObject myGameObject = (GameObject)PhotonNetwork.player.TagObject;
			if (myGameObject.GetComponent<CharacterTeam> ().Team == CharacterTeamType.TEAM_1)
			{
				return teamController.Team1Score;
			}
			else if (myGameObject.GetComponent<CharacterTeam> ().Team == CharacterTeamType.TEAM_2)
			{
				return teamController.Team2Score;
			}
			return 0;
		}
	}

	public int EnemyTeamScore
	{
		get
		{
			if (PhotonNetwork.player.TagObject == null)
			{
				return 0;
			}

			GameObject myGameObject = (GameObject)PhotonNetwork.player.TagObject;
			if (myGameObject.GetComponent<CharacterTeam> ().Team == CharacterTeamType.TEAM_2)
			{
				return teamController.Team1Score;
			}
			else if (myGameObject.GetComponent<CharacterTeam> ().Team == CharacterTeamType.TEAM_1)
			{
				return teamController.Team2Score;
			}
			return 0;
		}
	}

	/// <summary>
	/// Each OrderBy re-sorts the whole list, and LINQ ordering is stable, so the last call is the
	/// primary key: Score descending, then KillCount descending, DieCount ascending and AssistCount
	/// descending as tie-breakers.
	/// </summary>
	public static List<CharacterScore> GetCurrentScoreList()
	{
		var list = GameObject.FindObjectsOfType<CharacterScore> ()
			.OrderByDescending (n => n.AssistCount)
			.OrderBy (n => n.DieCount)
			.OrderByDescending (n => n.KillCount)
			.OrderByDescending (n => n.Score)
			.ToList ();
		return list;
	}

	public void ReportStartGame()
	{
		ServerNetworkManager.Instance.ReportGameStart(null, null);

		PlayerInfoManager.Instance.lastBattleResult = null;
		isGameStarted = true;
	}

	void SaveGameResult ()
	{
		if (isGameStarted == true)
		{
			List<BattleResult> resultList = new List<BattleResult> ();
			foreach (CharacterScore characterScore in GetCurrentScoreList())
			{
				BattleResult battleResult = new BattleResult ();
				battleResult.playerName = characterScore.GetComponent<CharacterName> ().NickName;
				// Flags the entry whose CharacterScore sits on the local player's own character.
				battleResult.isMine = characterScore == ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterScore> ();
				CharacterTeamType myTeamType = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterTeam> ().Team;
                // With team NONE every entry takes the else branch, and since both scores then
                // read 0, all winner and loser flags stay false.
                if (myTeamType != CharacterTeamType.NONE && myTeamType == characterScore.GetComponent<CharacterTeam> ().Team)
				{
					battleResult.belongsToWinnerTeam = DoesMyTeamWin;
					battleResult.belongsToLoserTeam = DoesMyTeamLose;
					battleResult.belongsToLocalPlayerCharacterTeam = true;
					if (battleResult.isMine == false)
					{
						battleResult.isAlly = true;
					}
				}
				else
				{
					// Entries outside the local team get the mirrored outcome: they win when the
					// local team loses.
					battleResult.belongsToWinnerTeam = DoesMyTeamLose;
					battleResult.belongsToLoserTeam = DoesMyTeamWin;
					battleResult.belongsToLocalPlayerCharacterTeam = false;
					battleResult.isAlly = false;
				}
				battleResult.kills = characterScore.KillCount;
				battleResult.deaths = characterScore.DieCount;
				battleResult.assists = characterScore.AssistCount;
				battleResult.score = characterScore.Score;
				battleResult.elo = characterScore.Elo;
				resultList.Add (battleResult);
			}
			PlayerInfoManager.Instance.lastBattleResult = resultList;
			PlayerInfoManager.Instance.lastBattleGameplayMode = RealtimeNetworkManager.Instance.GameplayMode;
		}
	}

	public override void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
	{
		if (propertiesThatChanged.ContainsKey(TimeController.timerModeKey))
		{
			TimeController.TimerModeType timerMode = (TimeController.TimerModeType)propertiesThatChanged[TimeController.timerModeKey];
			if (timerMode == TimeController.TimerModeType.FIGHTING)
			{
				ReportStartGame ();
			}
			else if (timerMode == TimeController.TimerModeType.ENDING)
			{
				SaveGameResult ();
			}
		}
	}
}
