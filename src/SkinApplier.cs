using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Puts a skin on a character or on the lobby's hero preview: one skin at a time, as a child of
/// skinParent. A skin name without art gets a blank object of that name, so the name still shows
/// which skin is on.
/// </summary>
public class SkinApplier : MonoBehaviour {
	// Skin prefabs, found by name ("skin_001_01", ...)
	[SerializeField] private List<Transform> skins = new List<Transform>();
	[SerializeField] private Transform skinParent;

	private Transform currentSkin;

	/*
	=====================
	Methods
	=====================
	*/
	/*
	 * Replace the current skin by the named one
	 */
	public void ApplySkin(string skinName) {
		if (currentSkin != null && currentSkin.name == skinName) {
			return;
		}

		if (currentSkin != null) {
			Destroy(currentSkin.gameObject);
			currentSkin = null;
		}

		Transform parent = (skinParent != null) ? skinParent : transform;

		Transform skinPrefab = skins.Find(n => n != null && n.name == skinName);
		if (skinPrefab != null) {
			currentSkin = Instantiate(skinPrefab);
		}
		else {
			// Missing art
			currentSkin = new GameObject(skinName).transform;
		}

		currentSkin.name = skinName;
		currentSkin.SetParent(parent);
		currentSkin.localPosition = Vector3.zero;
		currentSkin.localRotation = Quaternion.identity;
	}
}
