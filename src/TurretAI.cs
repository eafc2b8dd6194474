/*
 * Drives a turret that either searches for the nearest tagged target in range or turns toward its
 * current one and fires within angelToShoot degrees, while a NavMeshAgent follows the object named
 * Player. Searching, line-of-sight tests and agent destinations are throttled by coroutines
 * guarded by bool flags, so starting them every frame is harmless: a call made while its flag is
 * set returns at once.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;

public class TurretAI : MonoBehaviour {

	private Transform targetTransform;
	private float targetDistance;
	private Vector3 directionToTarget;

	private GameObject target;

	private GameObject forceField;

	private bool lookingForTarget;
	private bool canSeeCoolDown;
	private bool canSeeTarget;
	private bool setTargetPosCoolDown;


	private NavMeshAgent navMeshAgent;

	private Transform weaponPlatform;
	private ArrayList shooters = new ArrayList();

	public float thinkCooldownTime = 0.3f;
	public string targetTag;
	public string playerTag = "Player";
	public float scanRadius;
	public float rotationSpeed;

	// угол наводки на который начинается стрельба по цели
	private float angelToShoot = 20;

	private Transform playerTransform;

	private int weaponNum = 1;
	private int layerMask = (1 << 8) | (1 << 0);

	void OnEnable(){
		// ссылка на игрока
		playerTransform = GameObject.Find ("Player").transform;
		
		// получаем платформу с оружием
		weaponPlatform = transform.FindChild ("WeaponPlatform");
		Transform forceFieldTransform = transform.FindChild ("ForceField");
		forceField = forceFieldTransform != null ? forceFieldTransform.gameObject : null;

		if (forceField != null) {
			// Turning the shield off and on again makes Unity run its scripts' OnDisable and
			// OnEnable, restarting it for a reused turret.
			forceField.gameObject.SetActive (false);
			forceField.gameObject.SetActive (true);
		}

		// навигацией пользуемся только чтобы следовать за игроком
		navMeshAgent = gameObject.GetComponent<NavMeshAgent>();
		// The agent stays off until setTargetPosCour turns it on after its first wait.
		if (navMeshAgent.enabled) {
			navMeshAgent.enabled = false ; 
		}

		// АКТИВИРУЕМ РОДНУ ПУШКУ
		activateWeapon (weaponNum);
		// Flags are cleared here because StopAllCoroutines on disable can end a cooldown coroutine
		// before it resets its flag, which would otherwise block that coroutine for good.
		targetTransform = null;
		lookingForTarget = false;
		canSeeCoolDown = false;
		canSeeTarget = false;
		setTargetPosCoolDown = false;
	}

	void OnDisable(){
		// если в активном состоянии
		if (navMeshAgent.enabled) {
			navMeshAgent.enabled = false ; 
		}
		targetTransform = null;
		lookingForTarget = false;
		canSeeTarget = false;
		setTargetPosCoolDown = false;

		// останавливаем все корутины
		StopAllCoroutines ();
	}

	void Update()
	{	

		// при запуске цель отсутствует - then retargeting.
		// cоздаем кулдаун на переназначение цели - в это время цель продолжает преследоваться и отрабатываться сценарий - поворотами и расчетами дистанции.
		if (targetTransform == null || ((!targetTransform.gameObject.activeSelf) || (!canSee(targetTransform.position)))){
			// в этом случае стрельбу прекратить
			startFire (false);
			StartCoroutine (lookForNewTarget());

			// пока цели нет - медленно вращаемся
			transform.RotateAround (transform.position, transform.up, Time.deltaTime * rotationSpeed/5);

		} else {

			// поворачиваемся к цели
			Vector3 direction = (targetTransform.position - transform.position).normalized;
			Quaternion lookRotation = Quaternion.LookRotation(direction);

			float angel = Quaternion.Angle(transform.rotation, lookRotation);

			// Sets the turn so the full angle would take angle/rotationSpeed seconds: at 60
			// degrees and rotationSpeed 120 that is 0.5 s, so a 0.02 s frame slerps 0.04 of the
			// way; at 0 degrees the division gives infinity and the step clamps to 1.
			float time = angel / rotationSpeed;
			float rotationStep = Mathf.Min(1,Time.deltaTime/time);
			
			transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, rotationStep);

			if (Mathf.Abs(angel)<angelToShoot) {
				startFire (true);
			} else {
				startFire (false);
			}
		}


		if (playerTransform!=null) {
			StartCoroutine (setTargetPosCour(playerTransform.position));
		}

	}

	private IEnumerator setTargetPosCour(Vector3 destination){
		if (!setTargetPosCoolDown) {
			setTargetPosCoolDown = true;

			float stwaitTime;

			if (!navMeshAgent.enabled) {
				// Starting at 0.1 shortens the first wait while the agent is off: with
				// thinkCooldownTime 0.3 it waits about 0.2 s instead of 0.3 s.
				stwaitTime = 0.1f;
			} else {
				stwaitTime = 0.0f;
			}

			while (stwaitTime < thinkCooldownTime)
			{
				stwaitTime += Time.deltaTime;
				yield return 0;
			}

			if (!navMeshAgent.enabled) {
				navMeshAgent.enabled = true ; 
			}

			navMeshAgent.SetDestination (destination);
			setTargetPosCoolDown = false;
		}
	}

	private IEnumerator lookForNewTarget()
	{

		if (!lookingForTarget) {
			lookingForTarget = true;

			float waitTime = 0;
			while (waitTime < thinkCooldownTime)
			{
				waitTime += Time.deltaTime;
				yield return 0;
			}
			
			targetTransform = findNewTarget ();

			lookingForTarget = false;
		}

	}

	private Transform findNewTarget()
	{

		// находим все объекты с тегом цели
		targetDistance = 100;
		GameObject[] objects = GameObject.FindGameObjectsWithTag (targetTag);

		// перебираем до цели
		foreach (GameObject obj in objects)
		{
			if (Vector3.Distance (obj.transform.position, transform.position) < scanRadius) {
				float d = Vector3.Distance (obj.transform.position, transform.position);
				if (d < targetDistance) {
					targetDistance = d;
					target = obj;
				}
			}
		}

		// 100 doubles as the no-hit sentinel, so objects 100 units away or farther are never
		// picked even if scanRadius is larger; the nearest match's root is returned.
		return targetDistance < 100 ? target.transform.root.transform : null;

	}

	private IEnumerator canSeeCour(){
		if (!canSeeCoolDown) {
			canSeeCoolDown = true;

			float stwaitTime = 0;
			while (stwaitTime < thinkCooldownTime)
			{
				stwaitTime += Time.deltaTime;
				yield return 0;
			}

			canSeeCoolDown = false;
		}
	}

	private bool canSee(Vector3 targetPosition){

		// While the cooldown runs the last result is returned, so visibility is re-tested at most
		// once per thinkCooldownTime.
		if (!canSeeCoolDown) {
			RaycastHit hit;
			Vector3 direction = targetPosition - transform.position;

			if (Physics.Raycast (transform.position, direction, out hit, 100, layerMask)) {

				// The target counts as seen only if the first hit on layers 0 or 8 within 100
				// units has a root sitting exactly at the target position.
				if (hit.transform.root.transform.position == targetPosition)
				{
					canSeeTarget = true;
				} else {
					canSeeTarget = false;
				}

			} else 
			{
				canSeeTarget = false;
			}

			StartCoroutine (canSeeCour()); 
		}

		return canSeeTarget;
	}

	// включаем стрельбу у всех пушек
	private void startFire(bool fire){

		foreach(Shooter shooter in shooters){

			if (fire) {
				shooter.StartFire();
			} else {
				shooter.StopFire();
			}
		}
	}

	// активируем одно из определенных выше орудий
	private void activateWeapon(int weaponNum){

		shooters.Clear ();

		foreach  (Transform t in weaponPlatform) {

			// Every Weapon_ child is turned off before the exact-name check, so only the chosen
			// one ends active and shooters holds just its Shooter.
			if (t.name.StartsWith("Weapon_")) {
				t.gameObject.SetActive (false);
			}
			if (t.name == "Weapon_"+weaponNum) {

				t.gameObject.SetActive (true);

				shooters.Add(t.gameObject.GetComponent<Shooter>());
			}
		}
	}
}
