/*
 * Applies the skin named under "skinName" in the first instantiation value, and turns child
 * Renderers on or off to show or hide the character.
 */
using UnityEngine;
using System.Collections.Generic;
using Photon;

public class CharacterSkin : PunBehaviour {
	public SkinApplier skinApplier;

	/*
	=====================
	Photon methods
	=====================
	*/

	public override void OnPhotonInstantiate(PhotonMessageInfo info) {
		Dictionary<string, string> skinDetail = (Dictionary<string, string>) photonView.instantiationData[0];

		skinApplier.ApplySkin(skinDetail["skinName"]);
	}

	/*
	=====================
	Methods
	=====================
	*/

	public void ShowRenderers() {
		// GetComponentsInChildren without includeInactive skips inactive objects, so their
		// renderers keep whatever state they had.
		Renderer[] renderers = GetComponentsInChildren<Renderer>();

		foreach (Renderer renderer in renderers) {
			renderer.enabled = true;
		}
	}
	
	public void HideRenderers() {
		Renderer[] renderers = GetComponentsInChildren<Renderer>();

		foreach (Renderer renderer in renderers) {
			renderer.enabled = false;
		}
	}
}
