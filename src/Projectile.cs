/*
 * Pooled projectile whose life is counted each frame. UpdateVisual runs while lifePassed is below
 * life, and then Die raises DieEvent once, clears it and returns the object to the pool. OnSpawn
 * resets the timer and trails so a reused instance starts fresh. Subclasses can override
 * UpdateTime, UpdateVisual or Die.
 */
using UnityEngine;
using QuickPool;
using System;

public class Projectile : MonoBehaviour {
	public Action<Vector3> DieEvent;
	public float projectileSize = 1;

	[SerializeField] protected float speed = 10f;
	public float Speed {
		get {
			return speed;
		}
	}
	[SerializeField] protected float angularSpeed = 0;
	public float AngularSpeed {
		get {
			return angularSpeed;
		}
	}

	[NonSerialized] public float life;
	[NonSerialized] public Vector3 hitPosition;
	[NonSerialized] public Vector3 normalOfHit;
	[SerializeField] protected Transform HitEffectPrefab;

	protected float lifePassed;
	private CharacterInventory firingCharacter;
	public CharacterInventory FiringCharacter {
		get {
			return firingCharacter;
		}
		set {
			firingCharacter = value;
		}
	}

	/*
	=====================
	Unity methods
	=====================
	*/
	/*
	 * Update
	 */
	void Update() {
		UpdateTime();
	}

	/*
	 * OnSpawn
	 */
	void OnSpawn() {
		// Without this reset, a reused instance would still have lifePassed at or past life and
		// die on its first Update.
		lifePassed = 0;
		
		// Clear every TrailRenderer in object
		foreach (TrailRenderer trailRenderer in GetComponentsInChildren<TrailRenderer>()) {
			// Clearing the trails keeps a reused projectile from drawing a streak back to where it
			// last died.
			trailRenderer.Clear();
		}
	}

	/*
	=====================
	Methods
	=====================
	*/
	/*
	 * Activate Death
	 */
	protected virtual void Die() {
		if (DieEvent != null) {
			DieEvent(transform.position);
		}

		// For object pooling, event should be unregstered
		DieEvent = null;

		// Expire
		PoolsManager.Despawn(gameObject);
	}

	/*
	 * Update Time
	 */
	protected virtual void UpdateTime() {
		if (lifePassed < life) {
			// The visual update runs before time advances, so the last frame before Die still
			// draws.
			UpdateVisual();
			lifePassed += Time.deltaTime;
		}
		else {
			Die();
		}
	}

	/*
	 * Update Visual
	 */
	protected virtual void UpdateVisual() {
	}
}
