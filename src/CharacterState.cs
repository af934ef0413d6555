using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Photon;
using QuickPool;
using TELLAFEN;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class CharacterState : PunBehaviour {
	[SerializeField] private Transform spawnEffectPrefab;
	[SerializeField] private Transform dyingEffectPrefab;
	[SerializeField] private Transform characterVisualTransform;
	[SerializeField] private Transform ikWeaponVisualTransform;
	[SerializeField] private Transform mechVisualTransform;
	[SerializeField] private Transform mechUpperBodyTransform;

	private CharacterSkin characterSkin;
	private CharacterMovement characterMovement;
	private CharacterHealth characterHealth;
	private CharacterAnimation characterAnimation;
	private CharacterInventory characterInventory;
	private CharacterAI characterAI;

	// Identifier
	public int characterID;

	/// <summary>
	/// NONE means the state has not been read from the owner's properties yet.
	/// </summary>
	private CharacterStateType currentState = CharacterStateType.NONE;
	public CharacterStateType CurrentState {
		get {
			if (currentState == CharacterStateType.NONE) {
				currentState = photonView.owner.GetState(characterID);
			}

			return currentState;
		}
	}

	public PhotonPlayer OwnerPhotonPlayer {
		get {
			return photonView.owner;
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
	void Awake() {
		characterSkin = GetComponent<CharacterSkin>();
		characterMovement = GetComponent<CharacterMovement>();
		characterHealth = GetComponent<CharacterHealth>();
		characterAnimation = GetComponent<CharacterAnimation>();
		characterInventory = GetComponent<CharacterInventory>();
		characterAI = GetComponent<CharacterAI>();
	}

	/*
	=====================
	Static methods
	=====================
	*/
	/*
	 * Get character with photonplayer id and character id
	 * For use : Get attacker / or takers
	 */
	public static CharacterState GetCharacterWithPlayerAndCharacterId(PhotonPlayer player, int characterId) {
		// This scans the whole scene on every call and returns the first match, or null if none
		// matches.
		CharacterState[] allCharacters = FindObjectsOfType<CharacterState>();

		foreach (CharacterState character in allCharacters) {
			if (character.characterID == characterId && character.OwnerPhotonPlayer == player) {
				return character;
			}
		}

		return null;
	}

	/*
	=====================
	Methods
	=====================
	*/
	
	/*
	 * Set state of this character
	 * Owner character can use method like this
     */
	public void ChangeState(CharacterStateType newState) {
		// Repeating the current state does nothing, so an identical request does not start a
		// second timer chain.
		if (newState == CurrentState) {
			return;
		}

		// Only the owner writes the state; the visual change happens in OnStateChange, which every
		// client, including the owner, runs when the property arrives.
		if (photonView.isMine) {
			photonView.owner.SetState(characterID, newState);

			// If state is changed, character should be changed.
			switch (newState) {
				case CharacterStateType.ALIVE:
				case CharacterStateType.ON_MECH:
					// Do nothing
					break;
				// The owner's full death cycle is DYING 3s, DEAD 1.5s, RESPAWNING 0.5s, RESPAWNED
				// 0.5s, then ALIVE, 5.5s in total.
				case CharacterStateType.DYING:
					// Die after 3 seconds
					StartCoroutine(ChangeStateAfter(CharacterStateType.DEAD, 3));
					break;
				case CharacterStateType.DEAD:
					// Change state to Respawning after some seconds
					StartCoroutine(ChangeStateAfter(CharacterStateType.RESPAWNING, 1.5f));
					break;
				case CharacterStateType.RESPAWNING:
					// Change state to Respawned after some seconds
					StartCoroutine(ChangeStateAfter(CharacterStateType.RESPAWNED, 0.5f));
					break;
				case CharacterStateType.RESPAWNED:
					// Change state to Alive after some seconds
					StartCoroutine(ChangeStateAfter(CharacterStateType.ALIVE, 0.5f));
					break;
			}
		}
	}

	/*
	 * Change character state
	 */
	IEnumerator ChangeStateAfter(CharacterStateType newState, float time) {
		// A pending step is not cancelled by other state changes; when it fires it goes through
		// ChangeState like any other request.
		yield return new WaitForSeconds(time);

		ChangeState(newState);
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
		// A characterID of 0 is the player's own character; any other value is a bot.
		characterID = (int) photonView.instantiationData[2];

		if (photonView.isMine) {
			ChangeState(CharacterStateType.ALIVE);
		}
		else {
			// Remote copies apply whatever state the owner already has when they appear.
			OnStateChange(CurrentState);
		}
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

		if (photonView.owner == player && props.ContainsKey("state" + characterID.ToString())) {
			currentState = photonView.owner.GetState(characterID);

			OnStateChange(CurrentState);
		}
	}

	/*
	 * On character's state changed
	 */
	private void OnStateChange(CharacterStateType newState) {
		switch (newState)
		{
			case CharacterStateType.RESPAWNING:
				// Call SpawnController's respawn method
				if (photonView.isMine) {
					// Only the owner moves the character to a spawn point; the new position
					// reaches others through the network.
					FindObjectOfType<SpawnController>().RespawnCharacter(transform);
				}
				break;
			case CharacterStateType.RESPAWNED:
				// Appear waiting state. It will change to alive automatically, only actual owner can do that
				// Play effect
				GameObject spawnEffect = PoolsManager.Spawn(spawnEffectPrefab.gameObject, transform.position + new Vector3(0, 0.1f, 0), Quaternion.Euler(-90, 0, 0));
				// Apply as child
				spawnEffect.transform.SetParent(transform);
				// Fix rotation
				spawnEffect.transform.rotation = Quaternion.Euler(-90, 0, 0);
				break;
			case CharacterStateType.ALIVE:
				// Turn on shield of character
				characterHealth.TurnOnShield();
				// Character should use collider
				characterMovement.UseCollider(true);
				// Revert animations
				characterAnimation.SetRagdollMode(false);

				// We should use ikWeapon, also
				ikWeaponVisualTransform.gameObject.SetActive(true);

				// We should render skins
				characterSkin.ShowRenderers();

				// We should hide mech
				mechVisualTransform.gameObject.SetActive(false);

				// We should assign parent of character back to character root
				characterVisualTransform.SetParent(transform);
				// The visual is moved back to the root with a zero local pose, undoing the mech
				// parenting.
				characterVisualTransform.localPosition = new Vector3(0, 0f, 0);
				characterVisualTransform.localRotation = Quaternion.Euler(new Vector3(0, 0f, 0));

				// Disable Mech mode
				characterMovement.SetMechMode(false);
				characterAnimation.SetMechMode(false);

				// Reset ammo of default weapon
				if (photonView.isMine) {
					// Can add force to character again
					characterMovement.SetPhysicsApplied(true, true);
					// Revert ammo
					characterInventory.AddAmmo("Default");
				}
				break;
			case CharacterStateType.ON_MECH:
				// Turn on APHP
				characterHealth.TurnOnAdditionalHP();

				// We should activate mech
				mechVisualTransform.gameObject.SetActive(true);

				// Change parent of character to mech's upper body
				characterVisualTransform.SetParent(mechUpperBodyTransform);
				// The visual rides the mech's upper body with a zero local pose.
				characterVisualTransform.localPosition = new Vector3(0, 0f, 0);
				characterVisualTransform.localRotation = Quaternion.Euler(new Vector3(0, 0f, 0));

				// Enable mech mode
				characterMovement.SetMechMode(true);
				characterAnimation.SetMechMode(true);
				break;
			case CharacterStateType.DYING:
				// Play effect
				Transform deadEffect = PoolsManager.Spawn(dyingEffectPrefab.gameObject, transform.position + new Vector3(0, 0.1f, 0), Quaternion.Euler(-90, 0, 0)).transform;
				// Apply as child
				deadEffect.SetParent(transform);

				// We should deactivate mech
				mechVisualTransform.gameObject.SetActive(false);

				// We should assign parent of character back to character root
				characterVisualTransform.SetParent(transform);
				characterVisualTransform.localPosition = new Vector3(0, 0f, 0);
				characterVisualTransform.localRotation = Quaternion.Euler(new Vector3(0, 0f, 0));

				// Disable Mech mode
				characterMovement.SetMechMode(false);
				characterAnimation.SetMechMode(false);

				// Character should unuse collider
				characterMovement.UseCollider(false);
				// Ragdoll
				characterAnimation.SetRagdollMode(true);

				// Hide ikWeapons
				ikWeaponVisualTransform.gameObject.SetActive(false);

				if (photonView.isMine) {
					// Character rigidbody shloudn't be applied cause ragdoll
					characterMovement.SetPhysicsApplied(false, true);

					// Only character 0, the local human, vibrates the phone; bots never do.
					if (characterID == 0 && OptionManager.Instance.IsVibrationOn) {
						// Cellphone vibration only local player
						Handheld.Vibrate();
					}

					// If AI, pause because AI change target but it yet carries NavMeshAgent to older target
					if (characterID != 0) {
						characterAI.StopNav();
					}
				}
				break;
			case CharacterStateType.DEAD:
				// We should hide all skin
				characterSkin.HideRenderers();
				break;
		}
	}
}
