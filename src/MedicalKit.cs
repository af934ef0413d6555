/*
 * Networked healing prop that takes its identifier from the first instantiation value and plays a
 * pooled spawn effect on instantiation. When a collider on the configured layer enters its
 * trigger, the kit asks PropController to heal that character, identified by its owner and
 * characterID.
 */
using UnityEngine;
using QuickPool;
using Photon;

public class MedicalKit : PunBehaviour {
	[SerializeField] private Transform hpAddEffectPrefab;
	[SerializeField] private Transform spawnEffectPrefab;
	[SerializeField] private string interectingLayerName = "Character";

	public int healAmount = 50;
	public bool isHealing;

	private PropController propController;

	// Identifier
	[SerializeField] private int identifier = -1;
	public int Identifier {
		get {
			return identifier;
		}
	}

	public Transform HPAddEffectPrefab {
		get {
			return hpAddEffectPrefab;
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
		propController = FindObjectOfType<PropController>();
	}

	/*
	 * On Trigger Enter
	 */
	void OnTriggerEnter(Collider other) {
		// This runs on every client that sees the trigger, not only the owner's. The entering
		// object needs both a PhotonView and a CharacterState, or the lookups fail.
		if (other.gameObject.layer == LayerMask.NameToLayer(interectingLayerName)) {
			// Heal
			propController.Heal(identifier, other.gameObject.GetComponent<PhotonView>().owner, other.gameObject.GetComponent<CharacterState>().characterID);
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
		// Until this runs, the identifier keeps its default of -1.
		identifier = (int) photonView.instantiationData[0];

		// Play effect
		GameObject spawnEffect = PoolsManager.Spawn(spawnEffectPrefab.gameObject, transform.position + new Vector3(0, 0.1f, 0), Quaternion.Euler(-90, 0, 0));
		// Apply as child
		spawnEffect.transform.SetParent(transform);
	}
}
