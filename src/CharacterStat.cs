using UnityEngine;
using System.Collections.Generic;
using Photon;

public class CharacterStat : PunBehaviour {
	public bool isInited;

	private CharacterHealth characterHealth;
	private CharacterInventory characterInventory;
	private CharacterMovement characterMovement;

	/*
	=====================
	Unity methods
	=====================
	*/
	/*
	 * Awake
	 */
	void Awake() {
		characterHealth = GetComponent<CharacterHealth>();
		characterInventory = GetComponent<CharacterInventory>();
		characterMovement = GetComponent<CharacterMovement>();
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
		// Set Bonus
		ApplyModel((Dictionary<string, int>) photonView.instantiationData[1]);
	}

	/*
	=====================
	Methods
	=====================
	*/

	/*
	 * Apply tag to character, called on instantiation
	 */
	private void ApplyModel(Dictionary<string, int> bonusList) {
		// This method should be called only once.
		if (isInited) {
			// Without this guard a second call would compound the bonuses, for example applying
			// the damage percentage twice.
			return;
		}

		isInited = true;

		foreach (KeyValuePair<string, int> pair in bonusList) {
			// Damage
			if (pair.Key == "bonus_attack") {
				foreach (Weapon weapon in characterInventory.weaponList) {
					// This is an integer percentage: damage 40 with bonus 25 gives 40*125/100 =
					// 50, and any fraction is truncated.
					weapon.Damage = weapon.Damage * (100 + pair.Value) / 100;
				}
			}
			// HP
			else if (pair.Key == "bonus_hp") {
				characterHealth.ApplyBonusHP(pair.Value);
			}
			// HP Heal
			else if (pair.Key == "bonus_heal") {
				characterHealth.ApplyBonusHeal(pair.Value);
			}
			// Mech mode time
			else if (pair.Key == "bonus_mech_time") {
				characterHealth.ApplyBonuAdditionalHPTime(pair.Value);
			}
			else if (pair.Key == "bonus_speed") {
				characterMovement.ApplyBonusSpeed(pair.Value);
			}
			// Starts with "bonus_ammo_"
			else {
				// Every other key is treated as "bonus_ammo_" (11 characters) plus an ammo name; a
				// key shorter than 11 characters throws here.
				string ammoName = pair.Key.Substring(11);

				foreach (Weapon weapon in characterInventory.weaponList) {
					if (weapon.AmmoItem.ToLower() == ammoName.ToLower()) {
						weapon.MaxAmmo = weapon.MaxAmmo + pair.Value;
					}

					// This runs for every mine weapon, matching ammo or not, so AllowedMineCount
					// always mirrors the current MaxAmmo.
					if (weapon is WeaponMine) {
						// Must also fix allowedMineCount
						(weapon as WeaponMine).AllowedMineCount = weapon.MaxAmmo;
					}
				}
			}
		}
	}
}
