using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A weapon that lays a networked Mine at its muzzle instead of firing a projectile. At most
/// AllowedMineCount of one character's mines stay in the field; a mine that goes off damages the
/// characters around it, sparing its owner and the owner's team.
/// </summary>
public class WeaponMine : Weapon {
	[SerializeField] private string minePrefabName = "Mine";
	[SerializeField] private int allowedMineCount = 3;
	// How long a touched mine waits before it explodes.
	[SerializeField] private float mineLife = 0.5f;
	[SerializeField] private float explosionRange = 3.0f;

	public int AllowedMineCount {
		get {
			return allowedMineCount;
		}
		set {
			allowedMineCount = value;
		}
	}

	/*
	=====================
	Methods
	=====================
	*/
	/*
	 * Lay a mine; only the owner does, the others see it through the network
	 */
	public override void GenerateProjectile(bool isMine) {
		if (!isMine) {
			return;
		}

		int characterID = FiringCharacterID;
		CharacterTeamType team = GetComponentInParent<CharacterTeam>().Team;

		// Mine reads slot 0 as the owner's character ID and slot 1 as the owner's team.
		GameObject mineObject = PhotonNetwork.Instantiate(minePrefabName, Muzzle.position, Quaternion.identity, 0, new object[] { characterID, (int) team });
		Mine mine = mineObject.GetComponent<Mine>();
		mine.life = mineLife;

		PhotonPlayer ownerPlayer = FiringInventory.OwnerPlayer;
		int damageOfMine = damage;
		mine.DieEvent += (position) => Explode(position, ownerPlayer, characterID, team, damageOfMine);

		// Older mines over the limit explode.
		mine.CheckCount(characterID, allowedMineCount);
	}

	/*
	 * Area damage of a mine that went off
	 */
	private void Explode(Vector3 position, PhotonPlayer ownerPlayer, int characterID, CharacterTeamType team, int damageOfMine) {
		List<CharacterHealth> damaged = new List<CharacterHealth>();

		foreach (Collider hitObject in Physics.OverlapSphere(position, explosionRange)) {
			CharacterHealth characterHealth = hitObject.GetComponentInParent<CharacterHealth>();
			if (characterHealth == null || damaged.Contains(characterHealth)) {
				continue;
			}

			// The owner's team is spared; the owner itself is refused by ReceiveAttack.
			CharacterTeam characterTeam = characterHealth.GetComponent<CharacterTeam>();
			if (team != CharacterTeamType.NONE && characterTeam != null && characterTeam.Team == team) {
				continue;
			}

			damaged.Add(characterHealth);
			characterHealth.ReceiveAttack(ownerPlayer, characterID, damageOfMine, AttackMethod.MINE, Vector3.zero);
		}
	}
}
