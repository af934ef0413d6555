using UnityEngine;
using Photon;

/// <summary>
/// The emoticon a character shows over its head. SetEmoticon sends it to every client; the
/// floating HUD item reads CurrentEmoticon and EmoticonTime to show it for a while.
/// </summary>
public class CharacterEmoticon : PunBehaviour {
	public enum EmoticonType {
		HAPPY = 0,
		ANGRY,
		SAD,
		SURPRISED,
	}

	private EmoticonType currentEmoticon = EmoticonType.HAPPY;

	/// <summary>
	/// Time.time when the current emoticon arrived; -1 until the first one.
	/// </summary>
	private float emoticonTime = -1f;

	public EmoticonType CurrentEmoticon {
		get {
			return currentEmoticon;
		}
	}

	public float EmoticonTime {
		get {
			return emoticonTime;
		}
	}

	public bool HasEmoticon {
		get {
			return emoticonTime >= 0f;
		}
	}

	/*
	=====================
	Unity methods
	=====================
	*/
	/*
	 * On Destroy
	 */
	void OnDestroy() {
		// Remove HUD
		UIViewFloatingHUD floatingHUD = FindObjectOfType<UIViewFloatingHUD>();

		if (floatingHUD != null) {
			floatingHUD.RemoveHUDCharacterEmoticon(this);
		}
	}

	/*
	=====================
	Methods
	=====================
	*/
	/*
	 * Show an emoticon on this character for every client
	 */
	public void SetEmoticon(EmoticonType emoticon) {
		photonView.RPC("RPCSetEmoticon", PhotonTargets.All, (int) emoticon);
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
		// Add HUD
		UIViewFloatingHUD floatingHUD = FindObjectOfType<UIViewFloatingHUD>();

		if (floatingHUD != null) {
			floatingHUD.AddHUDCharacterEmoticon(this);
		}
	}

	/*
	 * [Photon RPC] An emoticon arrives
	 */
	[PunRPC]
	void RPCSetEmoticon(int emoticon) {
		currentEmoticon = (EmoticonType) emoticon;
		emoticonTime = Time.time;
	}
}
