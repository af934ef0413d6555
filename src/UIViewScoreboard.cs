using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Scoreboard: one ListItemKDA row per character in ScoreBoardController's order, coloured for
/// the local player, an ally or an enemy; rows without a character hide their values.
/// </summary>
public class UIViewScoreboard : Photon.PunBehaviour
{
	[SerializeField] List<ListItemKDA> listItemKDAs = new List<ListItemKDA>();


	void OnEnable()
	{
		Refresh();
	}


	public void Refresh()
	{
		List<CharacterScore> scoreList = ScoreBoardController.GetCurrentScoreList();

		GameObject myCharacter = PhotonNetwork.player.TagObject as GameObject;
		CharacterTeamType myTeam = CharacterTeamType.NONE;
		if(myCharacter != null)
		{
			myTeam = myCharacter.GetComponent<CharacterTeam>().Team;
		}

		for(int i = 0; i < this.listItemKDAs.Count; i++)
		{
			if(i >= scoreList.Count)
			{
				this.listItemKDAs[i].HideValues();
				continue;
			}

			CharacterScore characterScore = scoreList[i];
			bool isMine = myCharacter != null && characterScore.gameObject == myCharacter;
			// Without teams everyone else is an enemy, as in the battle result.
			bool isAlly = myTeam != CharacterTeamType.NONE && myTeam == characterScore.GetComponent<CharacterTeam>().Team;

			this.listItemKDAs[i].UpdateEntity(
				characterScore.GetComponent<CharacterName>().NickName,
				characterScore.Score,
				characterScore.KillCount,
				characterScore.DieCount,
				characterScore.AssistCount,
				isMine,
				!isAlly);
		}
	}

	/// <summary>
	/// Called by a character's CharacterTeam while it is destroyed; the rows are rebuilt a frame
	/// later, once that character is gone.
	/// </summary>
	public void OnCharacterTeamDestroyed()
	{
		if(this.gameObject.activeInHierarchy)
		{
			StartCoroutine(RefreshAfter1TickCoroutine());
		}
	}

	IEnumerator RefreshAfter1TickCoroutine()
	{
		yield return -1;
		Refresh();
	}


	// PUN property changed callback
	public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
	{
		Hashtable changedProps = playerAndUpdatedProps[1] as Hashtable;
		if(changedProps == null || !this.gameObject.activeInHierarchy) return;

		// Scores ("score", "score_kill"...) and teams are the only properties the rows show.
		foreach(object key in changedProps.Keys)
		{
			string keyName = key as string;
			if(keyName != null && (keyName.StartsWith(ScoreExtensions.scoreKey) || keyName.StartsWith(TeamExtensions.teamKey)))
			{
				//wait 1 tick
				StartCoroutine(RefreshAfter1TickCoroutine());
				return;
			}
		}
	}
}
