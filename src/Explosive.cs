/*
 * Networked explosive prop that takes its identifier from the first instantiation value and plays
 * a pooled spawn effect parented to itself. Detonation requests go to the scene's PropController
 * together with the local player and the attacking character ID. Damage, range and the exploding
 * flag are public for other code to use.
 */
using UnityEngine;
using QuickPool;
using Photon;

public class Explosive : PunBehaviour {
	[SerializeField] private bool detonatableByExplosion;
	[SerializeField] private Transform explosionEffectPrefab;
	[SerializeField] private Transform spawnEffectPrefab;
	public int damage = 50;
	public float range = 3;
	public bool isExploding;

	private PropController propController;

	// Identifier
	[SerializeField] private int identifier = -1;
	public int Identifier {
		get {
			return identifier;
		}
	}
	public bool DetonatableByExplosion {
		get {
			return detonatableByExplosion;
		}
	}
	public Transform ExplosionEffectPrefab {
		get {
			return explosionEffectPrefab;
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
		// The PropController is found once here and reused by every Detonate call.
		propController = FindObjectOfType<PropController>();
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
		identifier = (int) photonView.instantiationData[0];

		// Play effect
		GameObject spawnEffect = PoolsManager.Spawn(spawnEffectPrefab.gameObject, transform.position + new Vector3(0, 0.1f, 0), Quaternion.Euler(-90, 0, 0));
		// Apply as child
		spawnEffect.transform.SetParent(transform);
	}

	/*
	=====================
	Methods
	=====================
	*/

	/*
	 * Call explode
	 */
	public void Detonate(int attackerCharacterID) {
		// The attacker is reported as the local player plus the given character ID, not as this
		// explosive's owner.
		propController.Detonate(PhotonNetwork.player, attackerCharacterID, identifier);
	}
}
