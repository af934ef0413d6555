/*
 * Holds a character's team, which is mirrored to the owning player under a per-character key.
 * While the cached value is NONE it is fetched from the owner, and it is refreshed when a matching
 * "team" key changes. On instantiation it sets the character ID and asks TeamController to assign
 * teams, and on destroy it tells the scoreboard.
 */
using UnityEngine;
using System.Collections;
using Photon;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class CharacterTeam : PunBehaviour {
	[SerializeField] private CharacterTeamType team = CharacterTeamType.NONE;

	public bool ShouldNotAssignedToAnyTeam;

	private CharacterState characterState;

	public CharacterTeamType Team {
		get {
			if (team == CharacterTeamType.NONE) {
				// Each read queries the owner again for as long as the team stays NONE.
				team = photonView.owner.GetTeam(characterState.characterID);
			}

			return team;
		}
		set {
			team = value;
			photonView.owner.SetTeam(characterState.characterID, team);
		}
	}

	/*
	=====================
	Unity methods
	=====================
	*/

	/*
	 * Awake
	 */
	void Awake () {
		characterState = GetComponent<CharacterState>();
	}

    /*
    * On Destroy
    */
    void OnDestroy() {
		// Notify scoreboard
		UIViewScoreboard scoreboard = FindObjectOfType<UIViewScoreboard>();
		
		if (scoreboard != null) {
			scoreboard.OnCharacterTeamDestroyed();
		}
	}

	/*
	=====================
	Photon methods
	=====================
	*/
	/*
	 * [Photon Event] On Photon Instantiated
	 */
	public override void OnPhotonInstantiate(PhotonMessageInfo info) {
		// The ID is set here as well, so the team key built from characterID is correct when
		// AssignTeam runs.
		characterState.characterID = (int) photonView.instantiationData[2];

		// Assign Team
		Debug.Log("CharacterTeam.OnPhotonInstantiate: Need to assign team. New character enters.");
		FindObjectOfType<TeamController>().AssignTeam();
	}

	/*
 	* [Photon Event] When player properties changed
 	*/
	public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) {
		PhotonPlayer player = playerAndUpdatedProps[0] as PhotonPlayer;
		Hashtable props = playerAndUpdatedProps[1] as Hashtable;

		if (player == null || props == null) {
			return;
		}

		// The key carries the character ID, for example "team0" for the player's own character.
		if (photonView.owner == player && props.ContainsKey("team" + characterState.characterID.ToString())) {
			team = photonView.owner.GetTeam(characterState.characterID);
		}
	}
}
