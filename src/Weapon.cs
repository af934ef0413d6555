using UnityEngine;
using QuickPool;
using System;

/// <summary>
/// One weapon of a character, listed in CharacterInventory.weaponList. The inventory decides when
/// it fires and keeps the ammo through RPCs; the weapon keeps its own numbers, shows its visual and
/// fires its projectile from the muzzle. Only the firing character's owner applies the hit.
/// </summary>
public class Weapon : MonoBehaviour {
	[SerializeField] protected int damage = 10;
	// -1 means unlimited ammo; the default weapon is the unlimited one.
	[SerializeField] protected int maxAmmo = -1;
	// The item name a random item box hands out for this weapon; the default weapon's is "Default".
	[SerializeField] protected string ammoItem = "Default";
	public bool isMechWeapon;
	[SerializeField] protected string animationName = "Pistol";
	// Lower case, it makes the HUD key "UI.Ingame.weapon_" + name.
	[SerializeField] protected string weaponShowName = "pistol";

	[SerializeField] protected float fireInterval = 0.3f;
	[SerializeField] protected float postDelay = 0.0f;
	[SerializeField] protected float range = 10.0f;

	[SerializeField] protected Transform muzzle;
	[SerializeField] protected Transform projectilePrefab;
	[SerializeField] protected Transform weaponVisual;
	[SerializeField] protected Transform handIKTarget;

	[SerializeField] protected float recoilDistance = 0.1f;
	[SerializeField] protected float recoilRecoverSpeed = 1.0f;

	// Nothing is loaded until the owner adds ammo.
	protected int ammo;
	protected float lastShotTime = float.NegativeInfinity;
	protected float recoilOffset;
	protected Vector3 visualRestPosition;

	private CharacterInventory characterInventory;
	private CharacterState characterState;

	// Found on first use, so a weapon under an inactive object works too.
	protected CharacterInventory FiringInventory {
		get {
			if (characterInventory == null) {
				characterInventory = GetComponentInParent<CharacterInventory>();
			}
			return characterInventory;
		}
	}

	protected int FiringCharacterID {
		get {
			if (characterState == null) {
				characterState = GetComponentInParent<CharacterState>();
			}
			return characterState.characterID;
		}
	}

	public int Damage {
		get {
			return damage;
		}
		set {
			damage = value;
		}
	}

	public int MaxAmmo {
		get {
			return maxAmmo;
		}
		set {
			maxAmmo = value;
		}
	}

	/// <summary>
	/// -1 for an unlimited weapon, else the shots left.
	/// </summary>
	public int Ammo {
		get {
			return (maxAmmo == -1) ? -1 : ammo;
		}
	}

	public string AmmoItem {
		get {
			return ammoItem;
		}
	}

	public string AnimationName {
		get {
			return animationName;
		}
	}

	public string WeaponShowName {
		get {
			return weaponShowName;
		}
	}

	/// <summary>
	/// How long the next weapon waits before it is shown when this one runs empty.
	/// </summary>
	public float PostDelay {
		get {
			return postDelay;
		}
	}

	/// <summary>
	/// Set by the inventory on a swap: the previous weapon's PostDelay, or 0 for a picked-up item.
	/// </summary>
	[NonSerialized] public float PreDelayByPreviousWeapon;

	/// <summary>
	/// Where the grip of this weapon is; the character's hand follows it.
	/// </summary>
	public Transform HandIKTarget {
		get {
			return handIKTarget != null ? handIKTarget : transform;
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
	protected virtual void Awake() {
		if (weaponVisual != null) {
			visualRestPosition = weaponVisual.localPosition;
		}
	}

	/*
	 * Update
	 */
	protected virtual void Update() {
		// The visual slides back to its rest position after a recoil.
		if (recoilOffset > 0.0f) {
			recoilOffset = Mathf.Max(recoilOffset - recoilRecoverSpeed * Time.deltaTime, 0.0f);
			UpdateRecoilVisual();
		}
	}

	/*
	=====================
	Methods
	=====================
	*/
	/*
	 * Try to shoot: true when loaded and the fire interval has passed since the last shot
	 */
	public bool TryShoot(bool ignoreFireInterval) {
		if (Ammo != -1 && Ammo < 1) {
			return false;
		}

		if (!ignoreFireInterval && Time.time - lastShotTime < fireInterval) {
			return false;
		}

		lastShotTime = Time.time;
		return true;
	}

	/*
	 * Use one ammo; an unlimited weapon never runs out
	 */
	public void UseAmmo() {
		if (maxAmmo != -1 && ammo > 0) {
			ammo -= 1;
		}
	}

	/*
	 * Fill up
	 */
	public void ResetAmmo() {
		ammo = maxAmmo;
	}

	/*
	 * Empty, except an unlimited weapon, which keeps its -1
	 */
	public void EmptyAmmo() {
		ammo = 0;
	}

	public void ShowWeaponVisual() {
		if (weaponVisual != null) {
			weaponVisual.gameObject.SetActive(true);
		}
	}

	public void HideWeaponVisual() {
		if (weaponVisual != null) {
			weaponVisual.gameObject.SetActive(false);
		}
	}

	/*
	 * Kick the visual back; Update brings it back
	 */
	public void ApplyRecoil() {
		recoilOffset = recoilDistance;
		UpdateRecoilVisual();
	}

	protected void UpdateRecoilVisual() {
		if (weaponVisual != null) {
			weaponVisual.localPosition = visualRestPosition + Vector3.back * recoilOffset;
		}
	}

	protected Transform Muzzle {
		get {
			return muzzle != null ? muzzle : transform;
		}
	}

	/*
	 * Fire the projectile from the muzzle; every client shows it, the owner's copy applies the hit
	 */
	public virtual void GenerateProjectile(bool isMine) {
		Vector3 origin = Muzzle.position;
		Vector3 direction = Muzzle.forward;

		Vector3 hitPosition;
		Vector3 normalOfHit;
		Collider hitCollider = FindHit(origin, direction, out hitPosition, out normalOfHit);

		Projectile projectile = PoolsManager.Spawn(projectilePrefab.gameObject, origin, Muzzle.rotation).GetComponent<Projectile>();
		projectile.FiringCharacter = FiringInventory;
		projectile.hitPosition = hitPosition;
		projectile.normalOfHit = normalOfHit;
		// The projectile lives as long as it takes to reach the hit.
		projectile.life = (projectile.Speed > 0.0f) ? Vector3.Distance(origin, hitPosition) / projectile.Speed : 0.0f;

		if (isMine) {
			// The damage is taken now, so the shot keeps the value it was fired with.
			int damageOfShot = damage;
			projectile.DieEvent += (position) => ApplyHit(hitCollider, damageOfShot);
		}
	}

	/*
	 * The first solid collider on the ray within range, skipping the firing character itself
	 */
	protected Collider FindHit(Vector3 origin, Vector3 direction, out Vector3 hitPosition, out Vector3 normalOfHit) {
		hitPosition = origin + direction * range;
		normalOfHit = -direction;

		Collider nearest = null;
		float nearestDistance = float.MaxValue;

		foreach (RaycastHit hit in Physics.RaycastAll(origin, direction, range)) {
			if (hit.collider == null || hit.collider.isTrigger || !hit.collider.enabled) {
				continue;
			}

			if (FiringInventory != null && hit.collider.GetComponentInParent<CharacterInventory>() == FiringInventory) {
				continue;
			}

			if (hit.distance < nearestDistance) {
				nearest = hit.collider;
				nearestDistance = hit.distance;
				hitPosition = hit.point;
				normalOfHit = hit.normal;
			}
		}

		return nearest;
	}

	/*
	 * Damage the character and detonate the explosive the shot hit
	 */
	protected void ApplyHit(Collider hitCollider, int damageOfShot) {
		// The target may be gone while the projectile was flying.
		if (hitCollider == null) {
			return;
		}

		CharacterHealth characterHealth = hitCollider.GetComponentInParent<CharacterHealth>();
		if (characterHealth != null) {
			characterHealth.ReceiveAttack(FiringInventory.OwnerPlayer, FiringCharacterID, damageOfShot, AttackMethod.DEFAULT, Vector3.zero);
		}

		Explosive explosive = hitCollider.GetComponentInParent<Explosive>();
		if (explosive != null) {
			explosive.Detonate(FiringCharacterID);
		}
	}
}
