using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pooled projectile moved forward each physics step; it explodes on contact or after maxLifeTime,
/// damaging each root within explosionRadius once.
/// </summary>
public class Rocket : MonoBehaviour {
	public GameObject explosionEffect;
	public float shellSpeed;
	public float damage;
	public float explosionPower;
	public float explosionRadius;

	private Vector3 hitPoint;
	private float travelledDistance;
	private bool start;	
	private int layerMask = (1 << 9) | (1 << 8) | (1 << 0);
	private float lifetime;

	public float maxLifeTime = 3;

	void Start (){
		// создаем призраков эффекта при старте, пять
		ObjectPoolExtensions.CreatePool(explosionEffect, 5);
	}

	void OnEnable(){
		start = false;
		StartCoroutine (wait());
	}

	void OnDisable(){
		// если объект неактивен, то корутин не запускаем
		StopAllCoroutines ();
	}

	IEnumerator wait(){
		// One frame delay so the spawn position and rotation are applied before movement begins.
		yield return 0;

		// разрешаем движение и запускаем отсчет времени полета
		start=true;
		StartCoroutine (missleFlight());
	}

	IEnumerator missleFlight(){
		// жизненный цикл старого time+maxTime < Time.time в Update

		lifetime = 0;

		while (lifetime < maxLifeTime)
		{
			lifetime += Time.deltaTime;
			yield return 0;
		}

		ObjectPoolExtensions.Spawn (explosionEffect, transform.position, transform.rotation);
		explode ();
	}
	/// <summary>
	/// Contact defers the explosion by a frame; every contact in that frame starts its own copy of
	/// this coroutine.
	/// </summary>
	IEnumerator processExplosion(){
		yield return 0;

		// побежали к взрыву
		ObjectPoolExtensions.Spawn (explosionEffect, transform.position, transform.rotation);

		explode ();
	}

	void FixedUpdate () {
		
		if (start) {
			travelledDistance+=shellSpeed*Time.deltaTime;

			// мы двигаемся с заданной скоростью вперед - shellSpeed
			transform.position += transform.forward * (shellSpeed*Time.deltaTime);
		}
	}

	private void explode(){
		

		Collider[] hitColliders = Physics.OverlapSphere(transform.position, explosionRadius);

		// Instance IDs of roots already handled, so a character with several colliders takes
		// damage only once.
		List<int> handledRootIds = new List<int>();

		foreach (Collider closeCollider in hitColliders) {
			int rootId;

			rootId=0;
			bool wasIn = false;

			try {
				rootId = closeCollider.transform.root.GetInstanceID();
			} catch {
				// ничего
				rootId = 0;
			}
				
			if (closeCollider!=null && handledRootIds.Contains(rootId)) {
				// повторные не нужны
				wasIn = true;
			}

			if (closeCollider!=null && wasIn==false) {
				handledRootIds.Add(rootId);

				// Calculate distance from the projectile to the explosion position
				var distance = Vector3.Distance(closeCollider.transform.root.position, transform.position);

				// Normalize damage - the closer the collider is - the more damage is dealt
				var damageFactor = Mathf.Max (0f, (1f - (distance/explosionRadius)));

				// Damage falls off linearly: with radius 10, a root 4 away gets 0.6 of damage, one
				// at 10 or beyond gets 0.
				Vector3 rootPosition = closeCollider.transform.root.position;
				Vector3 relativePos = closeCollider.transform.position-transform.position;

				// обработка вывода урона
				RaycastHit hit;
				// Damage is dealt only when the ray's first hit has a root at the same position as
				// this collider's root, so anything in between on layers 0, 8 or 9 shields it.
				if (Physics.Raycast (transform.position, relativePos, out hit, Mathf.Infinity, layerMask)) {
					// попадание
					if (hit.transform.root.position==rootPosition) {
						CharacterStats stats = closeCollider.transform.root.GetComponent<CharacterStats>();
						if (stats != null)
						{
							stats.TakeDamage (damage * damageFactor, hit.point, Bullet.BulletType.Explosive, 777);
						}
					}
				}
			}
		}

		handledRootIds.Clear ();

		ObjectPoolExtensions.Recycle (gameObject);
	}

	void OnCollisionEnter(Collision collision) {
		StartCoroutine (processExplosion ());
	}

	void OnTriggerEnter(Collider other) {
		StartCoroutine (processExplosion ());
	}
}
