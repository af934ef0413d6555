/*
 * Caches one character's score, kill, death, assist and Elo values, which are stored per character
 * ID on the owning Photon player. Each getter fetches from the owner while its field holds -1, and
 * each setter writes the field and then the owner. The properties-changed callback refreshes only
 * the fields whose keys appear in an update for this owner. Awake has to run before any accessor,
 * because every lookup needs characterState for the ID.
 */
using UnityEngine;
using System.Collections;
using Photon;
using TELLAFEN;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class CharacterScore : PunBehaviour {
	/// <summary>
	/// -1 means "not fetched yet", so a value of -1 stored on the owner would be fetched again on
	/// every read.
	/// </summary>
	[SerializeField] private int score = -1;
	[SerializeField] private int killCount = -1;
	[SerializeField] private int dieCount = -1;
	[SerializeField] private int assistCount = -1;
	[SerializeField] private int elo = -1;

	private CharacterState characterState;

	public int Score {
		get {
			if (score == -1) {
				score = photonView.owner.GetScore(characterState.characterID);
			}

			return score;
		}
		set {
			score = value;

			// The field is set before the owner's value, so reads on this client see the new
			// number at once without waiting for the properties callback.
			photonView.owner.SetScore(characterState.characterID, score);
		}
	}

	public int KillCount {
		get {
			if (killCount == -1) {
				killCount = photonView.owner.GetKillCount(characterState.characterID);
			}

			return killCount;
		}
		set {
			killCount = value;

			photonView.owner.SetKillCount(characterState.characterID, killCount);
		}
	}

	public int DieCount {
		get {
			if (dieCount == -1) {
				dieCount = photonView.owner.GetDieCount(characterState.characterID);
			}

			return dieCount;
		}
		set {
			dieCount = value;

			photonView.owner.SetDieCount(characterState.characterID, dieCount);
		}
	}

	public int AssistCount {
		get {
			if (assistCount == -1) {
				assistCount = photonView.owner.GetAssistCount(characterState.characterID);
			}

			return assistCount;
		}
		set {
			assistCount = value;

			photonView.owner.SetAssistCount(characterState.characterID, assistCount);
		}
	}

	public int Elo {
		get {
			if (elo == -1) {
				elo = photonView.owner.GetElo(characterState.characterID);
			}

			return elo;
		}
		set {
			elo = value;
			photonView.owner.SetElo(characterState.characterID, elo);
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
	=====================
	Photon methods
	=====================
	*/

	/*
	 * [Photon Event] When player properties changed
	 */
	public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) {
		PhotonPlayer player = playerAndUpdatedProps[0] as PhotonPlayer;
		Hashtable props = playerAndUpdatedProps[1] as Hashtable;

		// If either element of the callback array fails its cast, the update is ignored.
		if (player == null || props == null) {
			return;
		}

		// Updates for other players are skipped, and keys end with the character ID: character 2
		// reacts to "score2", "score_kill2", "score_die2", "score_assist2" and "mmr_elo2".
		if (photonView.owner == player) {
			if (props.ContainsKey("score" + characterState.characterID.ToString())) {
				score = photonView.owner.GetScore(characterState.characterID);
			}
			if (props.ContainsKey("score_kill" + characterState.characterID.ToString())) {
				killCount = photonView.owner.GetKillCount(characterState.characterID);
			}
			if (props.ContainsKey("score_die" + characterState.characterID.ToString())) {
				dieCount = photonView.owner.GetDieCount(characterState.characterID);
			}
			if (props.ContainsKey("score_assist" + characterState.characterID.ToString())) {
				assistCount = photonView.owner.GetAssistCount(characterState.characterID);
			}
			if (props.ContainsKey("mmr_elo" + characterState.characterID.ToString())) {
				elo = photonView.owner.GetElo(characterState.characterID);
			}
		}
	}
}
