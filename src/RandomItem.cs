using UnityEngine;
using QuickPool;
using Photon;

/// <summary>
/// A random item box: it carries one item (a weapon's AmmoItem, or the mech) picked by
/// SpawnController, and gives it to the first character that enters it.
/// </summary>
public class RandomItem : PunBehaviour {
	[SerializeField] private Transform weaponAddEffectPrefab;
	[SerializeField] private Transform spawnEffectPrefab;
	[SerializeField] private string interectingLayerName = "Character";

	public bool isAdding;

	private PropController propController;

	// Identifier
	[SerializeField] private int identifier = -1;
	public int Identifier {
		get {
			return identifier;
		}
	}

	// The item this box gives
	[SerializeField] private string item;

	public Transform WeaponAddEffectPrefab {
		get {
			return weaponAddEffectPrefab;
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
		if (other.gameObject.layer == LayerMask.NameToLayer(interectingLayerName)) {
			// Give the item
			propController.AddItem(identifier, other.gameObject.GetComponent<PhotonView>().owner, other.gameObject.GetComponent<CharacterState>().characterID, item);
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
		// Slot 0 holds the prop identifier that PropController uses to find this box, slot 1 its item.
		identifier = (int) photonView.instantiationData[0];
		item = (string) photonView.instantiationData[1];

		// Play effect
		GameObject spawnEffect = PoolsManager.Spawn(spawnEffectPrefab.gameObject, transform.position + new Vector3(0, 0.1f, 0), Quaternion.Euler(-90, 0, 0));
		// Apply as child
		spawnEffect.transform.SetParent(transform);
	}
}
