using System.Collections;
using UnityEngine;

/// <summary>
/// Pooled instant-hit shot: one raycast a frame after enabling, a short-lived line, then back to
/// the pool.
/// </summary>
public class RifleBullet : MonoBehaviour {

	public GameObject hitEffectPrefab;  
	public GameObject hitEffectPrefabWall;
	public float damage;  
	public float stopForce;
	public float maxHitDistance;
	private LineRenderer lr;

	private float maxLifeTime = 0.1f;
	private int layerMask = (1 << 8) | (1 << 0);
	private int layerMaskFloor = (1 << 8) ;
	private GameObject hitEffect; 

	void Start (){
		// если не задан hitEffectPrefab, то менять ничего не нужно
		if (hitEffectPrefab!=null) {
			// создаем призраков эффекта при старте, каких-то 
			ObjectPoolExtensions.CreatePool(hitEffectPrefab, 10);
		}

		if (hitEffectPrefabWall!=null) {
			// создаем призраков эффекта при старте, каких-то 
			ObjectPoolExtensions.CreatePool(hitEffectPrefabWall, 10);
		}
	}

	void OnEnable(){
		// The object is reused from the pool, so coroutines left from its previous life are
		// stopped before new ones start.
		StopAllCoroutines ();

		// задаем объект, который отрисовывает лазер
		lr = GetComponent<LineRenderer> ();

		StartCoroutine (wait());
	}

	void OnDisable(){
		// если объект неактивен, то корутин не запускаем
		StopAllCoroutines ();
	}
		
	IEnumerator Shoot(){
		// жизненный цикл старого time+maxTime < Time.time в Update

		float lifetime = 0;

		// With maxLifeTime 0.1 at 60 fps the line stays visible for about six frames.
		while (lifetime < maxLifeTime)
		{
			lifetime += Time.deltaTime;
			yield return 0;
		}

		ObjectPoolExtensions.Recycle (gameObject);

	}

	IEnumerator wait(){
		// Waiting one frame lets the spawner set position and rotation before the ray is cast from
		// them.
		yield return 0;
		// запускаем отсчет времени жизни снаряда, после которого он возвращается в пулл

		StartCoroutine (Shoot());
		// обработка попадания: эффект и урон тому, кого задели
		hit ();
	}

	void hit (){
		RaycastHit hit;

		// проверяем, если луч упирается в что то, то лазер стопаем и создаем эффект попадания, а задетому наносим урон
		if (Physics.Raycast (transform.position, transform.forward, out hit, Mathf.Infinity, layerMask)) {
			// Compares the single layer bit with layerMaskFloor; the wall effect is used only on
			// an exact match and only when that prefab is set.
			if (((1 << hit.transform.gameObject.layer) == layerMaskFloor) && hitEffectPrefabWall!=null) {
				hitEffect = hitEffectPrefabWall;
			} else {
				hitEffect = hitEffectPrefab;
			}
			
			
			// направляем лазерчик до этой точки
			lr.SetPosition(1, new Vector3(0, 0, hit.distance));  
			
			// создаем эффект - частицы сыпятся
			Quaternion rot =  Quaternion.LookRotation(hit.normal);
			ObjectPoolExtensions.Spawn (hitEffect, hit.point, rot);


			// Damage goes to the root object, so a hit on any child collider counts for the whole
			// character.
			CharacterStats stats = hit.collider.transform.root.GetComponent<CharacterStats>();
			if (stats != null)
			{
				// если попали в форс-щит, то урон не наносим
				if (hit.collider.transform.tag != "ForceField") {
					stats.TakeDamage (damage, hit.point, Bullet.BulletType.Ballistic, 777);
				}
			}

			// попал в ракету - подорвал
			HomingMissle homingMissle = hit.collider.transform.root.GetComponent<HomingMissle>();
			// A missile root takes damage on its own path, whether or not a CharacterStats was
			// found.
			if (homingMissle != null)
			{
				homingMissle.TakeDamage (damage, hit.point);

			}

		} else {
			// не попали ни в кого - луч на полную длину
			lr.SetPosition(1, new Vector3(0, 0, maxHitDistance));  
		}
	}

}
