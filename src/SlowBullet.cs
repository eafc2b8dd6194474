using System.Collections;
using UnityEngine;

/// <summary>
/// Pooled projectile moved by position each frame until it enters a trigger or covers
/// shootDistance.
/// </summary>
public class SlowBullet : MonoBehaviour {

	public GameObject hitEffectPrefab;
	public GameObject hitEffectPrefabWall;
	public float shootDistance;
	public float shellSpeed;
	public float damage;
	public bool checkHitDistance;

	private GameObject hitEffect;
	private Vector3 hitPoint;
	private float travelledDistance;
	private Rigidbody rb;
	private int layerMaskFloor = (1 << 8) ;

	void Start (){
		// если не задан hitEffectPrefab, то менять ничего не нужно
		if (hitEffectPrefab!=null) {
			// создаем призраков эффекта при старте, каких-то 
			ObjectPoolExtensions.CreatePool(hitEffectPrefab, 15);
		}

		if (hitEffectPrefabWall!=null) {
			// создаем призраков эффекта при старте, каких-то 
			ObjectPoolExtensions.CreatePool(hitEffectPrefabWall, 10);
		}
	}

	void OnEnable(){
		StartCoroutine (PlasmaBallFly());
	}

	void OnDisable(){
		// если объект неактивен, то корутин не запускаем
		StopAllCoroutines ();
	}

	IEnumerator PlasmaBallFly(){
		yield return 0;


		StartCoroutine(CheckFlyDistance());

	}
		
	IEnumerator CheckFlyDistance(){
		// задача - полет до первой встречи или до предельной дистанции
		travelledDistance = 0f;
		while (travelledDistance < shootDistance)
		{
			// трэвэл дистанс - если он за maxFlysDistance, то возвращаемся в пулл
			travelledDistance+=shellSpeed*Time.deltaTime;

			// Moves 1.2 times faster than travelledDistance counts, so the real range is 1.2 ×
			// shootDistance, e.g. 12 for 10.
			transform.position += transform.forward * (1.2f * shellSpeed*Time.deltaTime);
			yield return 0;
		}

		ObjectPoolExtensions.Recycle (gameObject);
	}

	void OnTriggerEnter(Collider other) {
		// сразу же в бонус не залетаем
		if (!other.CompareTag ("Bonus") && !other.CompareTag ("Bullet") ) {

			if (((1 << other.transform.gameObject.layer) == layerMaskFloor) && hitEffectPrefabWall!=null) {
				hitEffect = hitEffectPrefabWall;
			} else {
				hitEffect = hitEffectPrefab;
			}

			// With checkHitDistance set, a hit before the first flight step (travelledDistance 0)
			// gives no effect and no damage, yet the ball is still recycled.
			if ((checkHitDistance && travelledDistance>0) || (!checkHitDistance)) {
				
				// создаем эффект в точке попадания, развернутый от цели к снаряду
				Vector3 point = new Vector3(other.transform.position.x, transform.position.y , other.transform.position.z);
				Vector3 directionToPoint = point - transform.position;
				Quaternion rot =  Quaternion.LookRotation(-directionToPoint);

				// Offset of 1.01 times the vector from that point to the ball places the effect
				// just past the ball, on the side away from the target.
				Vector3 scaledVector = Vector3.Scale((transform.position - point), new Vector3(1.01f,1.01f,1.01f));

				ObjectPoolExtensions.Spawn (hitEffect, point + scaledVector, rot);

				CharacterStats stats = other.transform.root.GetComponent<CharacterStats>();
				if (stats != null)
				{
					// если попали в форс-щит, то урон не наносим
					if (other.transform.tag != "ForceField") {
						stats.TakeDamage (damage, transform.position, Bullet.BulletType.Energy, 777);
					}

				}
			}
			
			// возвратили призрака в пулл
			ObjectPoolExtensions.Recycle (gameObject);

		}
	}
}
