/*
 * Keeps team deathmatch scores in Photon room custom properties. Any client asks the master client
 * by RPC to add points. The master adds them to its copy and publishes the total, and every client
 * copies the published values into its fields in the property callback. The master also splits
 * unassigned characters evenly between two teams. Awake finds the scene's TimeController, which
 * IncrementScoreForMyTeam needs.
 */
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class TeamController : Photon.PunBehaviour
{
	/// <summary>
	/// These room-property keys are shared by every client; each update carries only the score that
	/// changed.
	/// </summary>
	public const string team1ScoreKey = "team_1_score";
	public const string team2ScoreKey = "team_2_score";

	/// <summary>
	/// Mirrors of the room properties; they change only through the property callback and, on the
	/// master, the RPC.
	/// </summary>
	[SerializeField] private int team1Score;
	[SerializeField] private int team2Score;
	private TimeController timeController;
	
	private void Awake()
	{
		timeController = FindObjectOfType<TimeController>();
	}
	
	#region Property Getter
	
	public int Team1Score
	{
		get
		{
			return this.team1Score;
		}
	}

	public int Team2Score
	{
		get
		{
			return this.team2Score;
		}
	}

	#endregion
	#region Public Methods
	
	public void IncrementScoreForMyTeam(int teamId, int amount)
	{
		if (RealtimeNetworkManager.Instance.GameplayMode != GameplayModeType.TEAM_DEATHMATCH)
		{
			return;
		}
		
		// The local timer must be in FIGHTING; points earned in any other phase are dropped before
		// reaching the master.
		if (timeController.timerMode == TimeController.TimerModeType.FIGHTING)
		{
			photonView.RPC("RPCIncrementTeamScore", PhotonTargets.MasterClient, teamId, amount);
		}
	}

	public void AssignTeam()
	{
		if (!PhotonNetwork.isMasterClient)
		{
			return;
		}

		if (RealtimeNetworkManager.Instance.GameplayMode != GameplayModeType.TEAM_DEATHMATCH)
		{
			return;
		}
		
		// Characters flagged ShouldNotAssignedToAnyTeam are neither queued nor counted.
		Queue<CharacterTeam> queue = new Queue<CharacterTeam>();
		int team1Characters = 0;
		int team2Characters = 0;
		foreach (CharacterTeam target in FindObjectsOfType<CharacterTeam>())
		{
			if (target.ShouldNotAssignedToAnyTeam) continue;
			
			if (target.Team == CharacterTeamType.NONE)
			{
				queue.Enqueue(target);
			}
			else if (target.Team == CharacterTeamType.TEAM_1)
			{
				team1Characters++;
			}
			else if (target.Team == CharacterTeamType.TEAM_2)
			{
				team2Characters++;
			}
		}
		
		// 개별 캐릭터의 팀을 결정함. (TEAM_1과 TEAM_2의 숫자를 맞춰 나감.)
		while (queue.Count > 0)
		{
			CharacterTeam target = queue.Dequeue();
			
			// Each unassigned character joins the smaller team, with ties going to team 1. For
			// example 1 vs 2 with two unassigned gives team 1, making 2 vs 2, then team 1 again on
			// the tie, making 3 vs 2.
			if (team1Characters <= team2Characters)
			{
				target.Team = CharacterTeamType.TEAM_1;
				team1Characters++;
			}
			else
			{
				target.Team = CharacterTeamType.TEAM_2;
				team2Characters++;
			}
		}
		Debug.Log("TeamController.AssignTeam: " + team1Characters + " vs " + team2Characters);
		
		// Rebalancing runs only for exactly four characters split unevenly. For example 3 vs 1:
		// one team-1 member is reset to NONE, and the recursive pass counts 2 vs 1 and puts it on
		// team 2, giving 2 vs 2.
		if (team1Characters + team2Characters == 4 && team1Characters != team2Characters)
		{
			Debug.Log("TeamController.AssignTeam: The balance is broken!");
			
			List<CharacterTeam> listOfCharacterTeam = new List<CharacterTeam>();
			foreach (CharacterTeam target in FindObjectsOfType<CharacterTeam>())
			{
				if (team1Characters < team2Characters && target.Team == CharacterTeamType.TEAM_2)
				{
					listOfCharacterTeam.Add(target);
				}
				else if (team1Characters > team2Characters && target.Team == CharacterTeamType.TEAM_1)
				{
					listOfCharacterTeam.Add(target);
				}
			}
			
			if (listOfCharacterTeam.Count == 0)
			{
				return;
			}
			
			// Picking the highest viewID makes the choice of character to move the same on every
			// run.
			CharacterTeam characterToReset = listOfCharacterTeam.OrderByDescending(n => n.GetComponent<PhotonView>().viewID).First();
			characterToReset.Team = CharacterTeamType.NONE;
			Debug.Log("TeamController.AssignTeam: Reset " + characterToReset.GetComponent<CharacterName>().NickName + "'s team.");
			AssignTeam();
		}
	}

	#endregion
	#region Message Listener Override Methods
	
	public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
	{
		// Each key is applied on its own, because an update may carry only one team's score.
		if (propertiesThatChanged.ContainsKey(team1ScoreKey))
		{
			this.team1Score = (int) propertiesThatChanged[team1ScoreKey];
		}
		if (propertiesThatChanged.ContainsKey(team2ScoreKey))
		{
			this.team2Score = (int) propertiesThatChanged[team2ScoreKey];
		}
	}

	#endregion
	#region Photon RPC Methods
	
	[PunRPC]
	private void RPCIncrementTeamScore(int team, int amount)
	{
		if (!PhotonNetwork.isMasterClient)
		{
			return;
		}
		
		if (RealtimeNetworkManager.Instance.GameplayMode != GameplayModeType.TEAM_DEATHMATCH)
		{
			return;
		}
		
		// Only 1 and 2 change a score; 0 and any other value are ignored.
		if (team == 0)
		{
			return;
		}
		
		if (team == 1)
		{
			this.team1Score += amount;
			// The master's field is updated at once and then set again to the same value when its
			// own property callback fires.
			PhotonNetwork.room.SetCustomProperties(new Hashtable
			{
				{ team1ScoreKey, this.team1Score }
			});
		}
		else if (team == 2)
		{
			this.team2Score += amount;
			PhotonNetwork.room.SetCustomProperties(new Hashtable
			{
				{ team2ScoreKey, this.team2Score }
			});
		}
	}

	#endregion
}
