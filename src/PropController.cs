/*
 * Resolves pickups and explosions for medical kits, random item boxes and explosives through one
 * shared flow. Heal, AddItem or Detonate sends an RPC to the master client, and only the master
 * applies the result. The master finds the prop by scanning the scene for its identifier and sets
 * the prop's busy flag so that repeat requests are dropped. It then broadcasts a visual RPC to
 * every client, applies heal, ammo or damage, destroys the networked prop and asks SpawnController
 * to start that slot's respawn timer. Character ID 0 selects a player's own character through its
 * TagObject; any other ID selects CharacterState objects with that characterID.
 */
using ExitGames.Client.Photon;
using UnityEngine;
using System.Linq;

public class PropController : Photon.PunBehaviour
{
	/// <summary>
	/// Found once in Awake; the master calls it after destroying a prop so that the slot's room
	/// property gets a respawn timestamp.
	/// </summary>
	private SpawnController	spawnController;
    /// <summary>
    /// Sideways push applied to characters hit by an explosion, scaled along the flat direction
    /// from the explosive.
    /// </summary>
    [SerializeField]
    private float knockbackHorizontalPower = 5f;
    /// <summary>
    /// Upward push for explosion knockback; it replaces the vertical part of the direction
    /// outright, so height difference does not change it.
    /// </summary>
    [SerializeField]
    private float knockbackVerticalPower = 7f;

	private void Awake()
	{
		spawnController			= GameObject.FindObjectOfType<SpawnController>();
	}

	/// <summary>
	/// Linear scan of every MedicalKit in the scene; returns the first whose Identifier matches, or
	/// null when none does, for example after the kit was destroyed.
	/// </summary>
	public MedicalKit MedicalKitWithIdentifier(int identifier)
	{
		foreach (MedicalKit medicalKit in GameObject.FindObjectsOfType<MedicalKit>())
		{
			if (medicalKit.Identifier == identifier)
			{
				return medicalKit;
			}
		}
		return null;
	}

	/// <summary>
	/// Any client may request a heal; the request carries only IDs, and the master decides whether
	/// the kit is still available.
	/// </summary>
	public void Heal(int identifier, PhotonPlayer targetPlayer, int targetPlayerCharacterID)
	{
		this.photonView.RPC("RPCHeal", PhotonTargets.MasterClient, identifier, targetPlayer.ID, targetPlayerCharacterID);
	}

	private void HealVisual(int identifier, int targetPlayerID, int targetPlayerCharacterID)
	{
		this.photonView.RPC("RPCHealVisual", PhotonTargets.All, identifier, targetPlayerID, targetPlayerCharacterID);
	}

	[PunRPC]
	private void RPCHeal(int identifier, int targetPlayerID, int targetPlayerCharacterID)
	{
		if (PhotonNetwork.isMasterClient == false)
		{
			return;
		}

		MedicalKit medicalKit = MedicalKitWithIdentifier(identifier);
		if (medicalKit == null)
			return;

		// When two clients reach the same kit, the first RPC sets this flag and the second returns
		// here, so only one heal is applied.
		if (medicalKit.isHealing == true)
		{
			return;
		}

		medicalKit.isHealing = true;

		// Sent before the kit is destroyed so that receivers can still look the kit up by
		// identifier to read its effect prefab.
		HealVisual(identifier, targetPlayerID, targetPlayerCharacterID);

		foreach (PhotonPlayer player in PhotonNetwork.playerList)
		{
			if (player.ID == targetPlayerID)
			{
				if (targetPlayerCharacterID == 0)
				{
					((GameObject)player.TagObject).GetComponent<CharacterHealth> ().ReceiveHeal (medicalKit.healAmount);
				}
				else
				{
					// Every CharacterState with this characterID in the scene is healed, once the
					// player ID has matched a player in the room.
					foreach (CharacterState aiCharacter in GameObject.FindObjectsOfType<CharacterState>())
					{
						if (aiCharacter.characterID == targetPlayerCharacterID)
						{
							aiCharacter.GetComponent<CharacterHealth> ().ReceiveHeal (medicalKit.healAmount);
						}
					}
				}
			}
		}
		// Destroying the kit and then timestamping its slot lets SpawnController's periodic check
		// recreate it after the respawn period.
		PhotonNetwork.Destroy(medicalKit.gameObject);

		this.spawnController.LetMedicalKitWaitForRespawn(identifier);
	}

	/// <summary>
	/// Runs on every client and only plays the pooled heal effect at the target's position; health
	/// is never changed here.
	/// </summary>
	[PunRPC]
	private void RPCHealVisual(int identifier, int targetPlayerID, int targetPlayerCharacterID)
	{
		MedicalKit medicalKit = MedicalKitWithIdentifier(identifier);

		foreach (PhotonPlayer player in PhotonNetwork.playerList)
		{
			if (player.ID == targetPlayerID)
			{
				if (targetPlayerCharacterID == 0)
				{
					QuickPool.PoolsManager.Spawn(medicalKit.HPAddEffectPrefab.gameObject, ((GameObject)player.TagObject).transform.position, Quaternion.Euler(0, 0, 0));
				}
				else 
				{
					foreach (CharacterState aiCharacter in GameObject.FindObjectsOfType<CharacterState>())
					{
						if (aiCharacter.characterID == targetPlayerCharacterID)
						{
							QuickPool.PoolsManager.Spawn(medicalKit.HPAddEffectPrefab.gameObject, aiCharacter.transform.position, Quaternion.Euler(0, 0, 0));
						}
					}
				}
			}
		}
	}

	public RandomItem RandomItemWithIdentifier(int identifier)
	{
		foreach (RandomItem randomItem in GameObject.FindObjectsOfType<RandomItem>())
		{
			if (randomItem.Identifier == identifier)
			{
				return randomItem;
			}
		}
		return null;
	}

	public void AddItem(int identifier, PhotonPlayer photonPlayerToUse, int characterID, string itemToAdd)
	{
		this.photonView.RPC("RPCAddItem", PhotonTargets.MasterClient, identifier, photonPlayerToUse.ID, characterID, itemToAdd);
	}

	private void AddItemVisual(int identifier, int playerIdToUse, int characterID, string itemToAdd)
	{
		this.photonView.RPC("RPCAddItemVisual", PhotonTargets.All, identifier, playerIdToUse, characterID, itemToAdd);
	}

	/// <summary>
	/// Same guard, flag and order as RPCHeal, but the itemToAdd string sent by the caller is handed
	/// to the target's CharacterInventory.AddAmmo.
	/// </summary>
	[PunRPC]
	private void RPCAddItem(int identifier, int playerIdToUse, int characterID, string itemToAdd)
	{
		if (PhotonNetwork.isMasterClient == false)
		{
			return;
		}

		RandomItem randomItem = RandomItemWithIdentifier(identifier);
		if (randomItem == null)
			return;

		if (randomItem.isAdding == true)
		{
			return;
		}

		randomItem.isAdding = true;

		AddItemVisual(identifier, playerIdToUse, characterID, itemToAdd);

		foreach (PhotonPlayer player in PhotonNetwork.playerList)
		{
			if (player.ID == playerIdToUse)
			{
				if (characterID == 0)
				{
					((GameObject)player.TagObject).GetComponent<CharacterInventory>().AddAmmo (itemToAdd);
				}
				else
				{
					foreach (CharacterState aiCharacter in GameObject.FindObjectsOfType<CharacterState>())
					{
						if (aiCharacter.characterID == characterID)
						{
							aiCharacter.GetComponent<CharacterInventory>().AddAmmo (itemToAdd);
						}
					}
				}
			}
		}
		PhotonNetwork.Destroy(randomItem.gameObject);

		this.spawnController.LetRandomItemBoxWaitForRespawn(identifier);
	}

	[PunRPC]
	private void RPCAddItemVisual(int identifier, int playerIdToUse, int characterID, string itemToAdd)
	{
		RandomItem randomItem = RandomItemWithIdentifier(identifier);

		foreach (PhotonPlayer player in PhotonNetwork.playerList)
		{
			if (player.ID == playerIdToUse)
			{
				if (characterID == 0)
				{
					QuickPool.PoolsManager.Spawn(randomItem.WeaponAddEffectPrefab.gameObject, ((GameObject)player.TagObject).transform.position, Quaternion.Euler(0, 0, 0));
				}
				else 
				{
					foreach (CharacterState aiCharacter in GameObject.FindObjectsOfType<CharacterState>())
					{
						if (aiCharacter.characterID == characterID)
						{
							QuickPool.PoolsManager.Spawn(randomItem.WeaponAddEffectPrefab.gameObject, aiCharacter.transform.position, Quaternion.Euler(0, 0, 0));
						}
					}
				}
			}
		}
	}

	public Explosive ExplosiveWithIdentifier(int identifier)
	{
		foreach (Explosive explosive in GameObject.FindObjectsOfType<Explosive>())
		{
			if (explosive.Identifier == identifier)
			{
				return explosive;
			}
		}
		return null;
	}

	public void Detonate(PhotonPlayer attacker, int attackerCharacterID, int identifier)
	{
		this.photonView.RPC("RPCDetonate", PhotonTargets.MasterClient, attacker, attackerCharacterID, identifier);
	}

	private void DetonateVisual(int identifier)
	{
		this.photonView.RPC("RPCDetonateVisual", PhotonTargets.All, identifier);
	}

	[PunRPC]
	private void RPCDetonate(PhotonPlayer attacker, int attackerCharacterID, int identifier)
	{
		if (PhotonNetwork.isMasterClient == false)
		{
			return;
		}

		Explosive explosive = ExplosiveWithIdentifier(identifier);
		if (explosive == null)
			return;

		if (explosive.isExploding == true)
		{
			return;
		}

		// Set before the overlap scan, so an explosion chained back to this explosive finds it
		// already exploding and stops.
		explosive.isExploding = true;

		DetonateVisual(identifier);

        Collider[] colliders = Physics.OverlapSphere(explosive.transform.position, explosive.range);
        foreach (Collider hitObject in colliders)
        {
            if (hitObject.transform == explosive.transform)
                continue;
            
            Explosive otherExplosive = hitObject.GetComponent<Explosive>();
            if (otherExplosive != null && otherExplosive.DetonatableByExplosion == true)
            {
                // Other explosives in range that allow it are detonated with the original attacker
                // and character ID, so chained damage reaches ReceiveAttack with the same
                // attacker.
                Detonate(attacker, attackerCharacterID, otherExplosive.Identifier);
            }

            CharacterHealth characterHealth = hitObject.GetComponent<CharacterHealth>();
            if (characterHealth != null)
            {
                // apply knockback force on the attacked character
                Vector3 normForce = Vector3.Normalize(hitObject.transform.position - explosive.transform.position) * knockbackHorizontalPower;
                // Example: a character at offset (3, 0, 4) from the blast gives direction (0.6, 0,
                // 0.8), times 5 is (3, 0, 4), so with the default powers the force is (3, 7, 4).
                Vector3 force = new Vector3(normForce.x, knockbackVerticalPower, normForce.z);
                characterHealth.ReceiveAttack(attacker, attackerCharacterID, explosive.damage, AttackMethod.EXPLOSION, force);
            }
        }
        PhotonNetwork.Destroy(explosive.gameObject);

        this.spawnController.LetExplosiveBoxWaitForRespawn(identifier);
    }

	[PunRPC]
	private void RPCDetonateVisual(int identifier)
	{
		Explosive explosive = ExplosiveWithIdentifier(identifier);
		QuickPool.PoolsManager.Spawn(explosive.ExplosionEffectPrefab.gameObject, explosive.transform.position, Quaternion.identity);
	}
}
