/*
 * Networked mine tied to the character that placed it. On the owning client, the countdown starts
 * when a non-teammate character other than the placer enters the trigger, or when ForceExplode is
 * called. Update then adds time until life is reached, raises DieEvent and destroys the network
 * object, and OnDestroy spawns the hit effect. Guide visibility is worked out on instantiation and
 * again a frame after any team property changes. CheckCount forces the placer's surplus mines to
 * explode.
 */
using UnityEngine;
using System.Collections;
using Photon;
using QuickPool;
using System;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class Mine : PunBehaviour {
	public Action<Vector3> DieEvent;

	[SerializeField] private Transform guide;
	[SerializeField] protected Transform HitEffectPrefab;

	private PhotonPlayer ownerPlayer;
	private int ownerCharacterID;
	[SerializeField] private CharacterTeamType ownerTeam;
	[SerializeField] protected string interectingLayerName = "Character";

	// [Photon.PunBehavior.OnPhotonInstantiate]
	public PhotonPlayer OwnerPlayer {
		get {
			return ownerPlayer;
		}
	}

	// [Photon.PunBehavior.OnPhotonInstantiate]
	public int OwnerCharacterID {
		get {
			return ownerCharacterID;
		}
	}

	/// <summary>
	/// life is set by the placing code; with 0, a touched mine explodes on the owner's next Update.
	/// </summary>
	[NonSerialized]
	public float life;
	protected float lifePassed;
	private bool isTouched;

	/*
	=====================
	Unity methods
	=====================
	*/
	/*
	 * Awake
	 */
	void Awake() {
		guide.gameObject.SetActive(false);
	}

	/*
	 * Update
	 */
	void Update() {
		// Offline exception
		if (!PhotonNetwork.connected) {
			// Offline, neither the countdown nor the destroy runs.
			return;
		}

		if (!photonView.isMine) {
			return;
		}

		if (isTouched) {
			if (lifePassed < life) {
				lifePassed += Time.deltaTime;
			}
			else {
				if (DieEvent != null) {
					DieEvent(transform.position);
				}

				// DieEvent is cleared right after it fires so its handlers run only once.
				DieEvent = null;
				PhotonNetwork.Destroy(gameObject);
			}
		}
	}

	/*
	 * On Destroy
	 */
	void OnDestroy() {
		// Hit effect
		if (PhotonHandler.AppQuits) {
			// No hit effect is spawned while the application quits or when disconnected.
			return;
		}

		// Offline exception
		if (!PhotonNetwork.connected) {
			return;
		}

		PoolsManager.Spawn(HitEffectPrefab.gameObject, transform.position, Quaternion.identity);
	}

	/*
	 * On Trigger Enter
	 */
	void OnTriggerEnter(Collider other) {
		if (!photonView.isMine) {
			return;
		}

		if (other.gameObject.layer == LayerMask.NameToLayer(interectingLayerName) && !isTouched) {
			// Explode only if other is different
			CharacterState otherCharacter = other.transform.GetComponent<CharacterState>();
			CharacterTeam otherTeam = other.transform.GetComponent<CharacterTeam>();
			PhotonView otherPhotonView = other.transform.GetComponent<PhotonView>();

			// If has owner team and it's same with other, do not burst
			if (ownerTeam != CharacterTeamType.NONE && ownerTeam == otherTeam.Team) {
				return;
			}
			
			// The placer's own character (same player and same character ID) does not trigger the
			// mine, but another character of the same player, such as its bot, does.
			if (otherPhotonView.owner != ownerPlayer || otherCharacter.characterID != ownerCharacterID) {
				isTouched = true;
			}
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
		ownerPlayer = photonView.owner;
		ownerCharacterID = (int) photonView.instantiationData[0];

		UpdateGuideLine();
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

		// Team keys for character IDs 0 to 3 are checked, and a single match is enough.
		for (int i = 0; i < 4; i++) {
			if (props.ContainsKey("team" + i.ToString())) {
				StartCoroutine(UpdateGuideLineCoroutine());
				break;
			}
		}
	}

	private IEnumerator UpdateGuideLineCoroutine() {
		// Yielding a plain value waits one frame, so the new team is stored before the guide is
		// recomputed.
		yield return -1;
		UpdateGuideLine();
	}

	private void UpdateGuideLine() {
		// The second instantiation value is the placer's team.
		ownerTeam = (CharacterTeamType) photonView.instantiationData[1];

		CharacterTeam localCharacterTeam = ((GameObject) PhotonNetwork.player.TagObject).GetComponent<CharacterTeam>();
		// The guide shows for the local player's own mine (character 0), or for a mine whose team
		// matches the local character's team when that team is set.
		if ((ownerPlayer == PhotonNetwork.player && ownerCharacterID == 0) || ((localCharacterTeam.Team != CharacterTeamType.NONE) && (ownerTeam == localCharacterTeam.Team))) {
			guide.gameObject.SetActive(true);
		}
		else {
			guide.gameObject.SetActive(false);
		}
	}

	/*
	 * Fore explode
	 */
	public void ForceExplode() {
		isTouched = true;
	}

	/*
	 * Check maximum mine limitation
	 */
	public void CheckCount(int characterID, int allowedCount) {
		int count = 0;

		Mine[] mines = FindObjectsOfType<Mine>();

		foreach (Mine mine in mines) {
			if (mine == this) {
				continue;
			}

			// Only other mines by the same player and character are counted.
			if (mine.OwnerPlayer == ownerPlayer && mine.OwnerCharacterID == ownerCharacterID) {
				// Different instance
				if (++count >= allowedCount) {
					mine.ForceExplode();
				}
			}
		}
	}
}
