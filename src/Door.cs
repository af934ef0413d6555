/*
 * Opens a door when something on the configured layer enters its trigger, and closes it once none
 * has been seen for a full 0.5 s check. OnTriggerStay keeps setting a presence flag, and the
 * CheckClosing coroutine clears it each round. isCheckingClosing keeps only one checking loop
 * running. The collider reshape lags the animator by timeToMove.
 */
using UnityEngine;
using System.Collections;

public class Door : MonoBehaviour {
	[SerializeField] private BoxCollider colliderToModify;
	[SerializeField] private float timeToMove = 0.25f;
	private Animator animator;

	private bool isCharacterStaying;
	private bool isCheckingClosing;

	[SerializeField]
	private string interectingLayerName = "Character";

	/*
	=====================
	Unity methods
	=====================
	*/
	/*
	 * Awake
	 */
	void Awake () {
		animator = GetComponent<Animator>();
	}

	/*
	 * On Trigger Enter
	 */
	void OnTriggerEnter(Collider other) {
		if (other.gameObject.layer == LayerMask.NameToLayer(interectingLayerName)) {
			// A new entry while the flag is still set neither reopens the door nor starts a second
			// loop.
			if (!isCharacterStaying) {
				isCharacterStaying = true;

				Open();

				if (!isCheckingClosing) StartCoroutine(CheckClosing());
			}
		}
	}

	void OnTriggerStay(Collider other) {
		if (other.gameObject.layer == LayerMask.NameToLayer(interectingLayerName)) {
			isCharacterStaying = true;
		}
	}

	/*
	=====================
	Methods
	=====================
	*/
	IEnumerator CheckClosing() {
		isCheckingClosing = true;
		yield return new WaitForSeconds(0.5f);
		
		// For example, with a character inside, the flag is true at 0.5 s, gets cleared and is
		// checked again at 1.0 s; if no stay event set it in between, the door closes.
		if (isCharacterStaying) {
			isCharacterStaying = false;

			StartCoroutine(CheckClosing());
		}
		else {
			isCheckingClosing = false;
			Close();
		}
	}

	/*
	 * Open
	 */
	void Open() {
		StartCoroutine(ModifyCollider(timeToMove, true));
		animator.SetBool("IsOpen", true);
	}

	/*
	 * Close
	 */
	void Close() {
		StartCoroutine(ModifyCollider(timeToMove, false));
		animator.SetBool("IsOpen", false);
	}

	/*
	 * Modify collider after some time
	 */
	IEnumerator ModifyCollider(float time, bool isOpen) {
		yield return new WaitForSeconds(time);

		// When open, the collider is half as wide (1 instead of 2) and shifted 0.5 along x, which
		// leaves one side of the doorway clear.
		if (isOpen) {
			colliderToModify.center = new Vector3(0.5f, 0, 0);
			colliderToModify.size = new Vector3(1, 2, 0.2f);
		}
		else {
			colliderToModify.center = new Vector3(0, 0, 0);
			colliderToModify.size = new Vector3(2, 2, 0.2f);
		}
	}
}
