/*
 * Drives an enemy with a rotating weapon platform on a NavMesh. It takes the nearest tagged object
 * as its target, aims and fires when the target is within shootRadius and seen, and otherwise
 * walks toward it. FixedUpdate turns the target's per-step movement into shooting and walking lead
 * positions, which Update reads. Scanning, moving and sight checks run in coroutines, each guarded
 * by a flag, so starting them every frame keeps at most one copy running.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;


public class EnemyAi : MonoBehaviour {
    public string targetTag;
    public float scanRadius;
    public float shootRadius;
    public float thinkCooldownTime=0.3f;
    public float angelToShoot=5;
    public float rotationSpeed;
    public float rescanCooldownTime;

    private Transform targetTransform;
    private Vector3 targetSpeed, targetPositionCorrected, targetPositionCorrectedWalk;
    private float mySpeed;
    private float targetDistance, distanceToTarget, walkTimeToTarget, shellTimeToTarget, rs;
    private Shooter shooter;
    private Hover hover;
    private NavMeshAgent navMeshAgent;
    private GameObject target;

    private bool lookingForTarget, rescanCooldown, setTargetPosCoolDown, canSeeCoolDown, canSeeTarget;
    private bool calculateDirection=false;

    private int weaponNum=1;
    private float shellSpeed=0;
    private ArrayList shooters= new ArrayList();
    private Vector3 directionToTarget, oneFrameAgo=Vector3.zero;
    private Quaternion rotationToTarget;
    private int layerMask = 1 << 0 | 1 << 8;

    private static Dictionary<string, int> cm;


    void OnEnable () {
        targetTransform = null;
        lookingForTarget = false;

        // Agent speed is read once for the walk lead. The agent stays off until setTargetPosCour
        // enables it, after the body is snapped onto the NavMesh within 500 units.
        navMeshAgent = gameObject.GetComponent<NavMeshAgent>();
        mySpeed = navMeshAgent.speed;
        navMeshAgent.enabled = false;
        NavMeshHit closestHit;
        if (NavMesh.SamplePosition(gameObject.transform.position, out closestHit, 500f, NavMesh.AllAreas))
            gameObject.transform.position = closestHit.position;
        else
            Debug.LogError("Could not find position on NavMesh!");

        // This searches every descendant of the root, inactive ones included. WeaponPlatform must
        // be found, since it is used right after.
        foreach (Transform t in transform.root.GetComponentsInChildren<Transform>(true)) {
            switch (t.name) {
                case "WeaponPlatform": weaponPlatform = t; break;
                case "Eye": eyePoint = t; break;
            }
        }
        startRotation = weaponPlatform.transform.localRotation;
        activateWeapon(weaponNum);
    }

    void OnDisable(){
        if (navMeshAgent.enabled){
            navMeshAgent.enabled=false;
        }
        targetTransform = null;

        // A coroutine stopped mid-wait never clears its own flag. Without this reset, the guarded
        // coroutines would never start again after re-enabling.
        rescanCooldown = false;
        lookingForTarget = false;
        setTargetPosCoolDown = false;
        canSeeCoolDown = false;

        StopAllCoroutines();

    }

    IEnumerator rescan(){
        // Update starts this every frame. The flag lets one copy run, so a new search begins every
        // rescanCooldownTime seconds even while a target is held.
        if (!rescanCooldown) {
            rescanCooldown = true;
            float waitTime = 0;
            while (waitTime < rescanCooldownTime)
            {
                waitTime += Time.deltaTime;
                yield return 0;
            }

            StartCoroutine(lookForNewTarget());
            rescanCooldown = false;
        }
    }

    IEnumerator lookForNewTarget(){
        if (!lookingForTarget) {
            lookingForTarget = true;
            float waitTime = 0;
            while (waitTime<thinkCooldownTime*2)
            {
                waitTime += Time.deltaTime;
                yield return 0;
            }
            targetTransform = findNewTarget();
            lookingForTarget = false;
        }
    }
    Quaternion startRotation;

    void FixedUpdate () {
        if (targetTransform != null) {
            // targetSpeed is the target's displacement since the previous physics step, not a
            // speed per second.
            targetSpeed = targetTransform.position-oneFrameAgo;
            oneFrameAgo = targetTransform.position;
            distanceToTarget = Vector3.Distance(targetTransform.position, transform.position);
            if (calculateDirection){
                if (shellSpeed==0) {
                    targetPositionCorrected = targetTransform.position;
                }else {
                    shellTimeToTarget = distanceToTarget / shellSpeed;
                    // In FixedUpdate, Time.deltaTime is the fixed step, so flight time divided by
                    // it counts steps. At distance 20, shellSpeed 40 and a 0.02 step, that is 25
                    // steps, so a target moving 0.1 per step is led by 2.5 units.
                    targetPositionCorrected = targetTransform.position + targetSpeed * (shellTimeToTarget / Time.deltaTime);
                    targetPositionCorrected = new Vector3(targetPositionCorrected.x, targetTransform.position.y, targetPositionCorrected.z);
                }
            }
                // Walk time is also counted in steps. The walk goal leads the target by half its
                // expected movement, at the target's height.
                walkTimeToTarget = distanceToTarget / mySpeed / Time.deltaTime;
                targetPositionCorrectedWalk = targetTransform.position + 0.5f * targetSpeed * walkTimeToTarget;
                targetPositionCorrectedWalk = new Vector3(targetPositionCorrectedWalk.x, targetTransform.position.y, targetPositionCorrectedWalk.z);
            } 
        }
        Vector3 targetPosFrameAgo;
        Vector3 myPosFrameAgo;

    void Update () {
        StartCoroutine(rescan());

        if (targetTransform == null || !targetTransform.gameObject.activeSelf){
            startFire(false);
            StartCoroutine(lookForNewTarget());
        } else if (Vector3.Distance(targetTransform.position, transform.position) <= shootRadius && canSee(targetTransform.position)) {
            calculateDirection=true;
            directionToTarget = (targetPositionCorrected -weaponPlatform.position).normalized;
            rotationToTarget = Quaternion.LookRotation(directionToTarget);
            float angle = Quaternion.Angle(weaponPlatform.rotation, rotationToTarget);
            // Turn time grows slower than the angle. At 32 degrees and rotationSpeed 100, 32^0.7 ≈
            // 11.3 gives 0.113 s, so a 0.016 s frame covers about 14%. At 0 degrees the division
            // gives infinity and Min caps t at 1.
            float turnTime = Mathf.Pow(angle, 0.7f) / rotationSpeed;
            float t = Mathf.Min(1f, Time.deltaTime / turnTime);
            weaponPlatform.rotation = Quaternion.Slerp(weaponPlatform.rotation, rotationToTarget, t);
            if (Mathf.Abs(angle) < angelToShoot){
                startFire(true);
            }else{
                startFire(false);
            }
        } else {
            calculateDirection=false;
            startFire(false);
            StartCoroutine(setTargetPosCour(targetPositionCorrectedWalk));
            weaponPlatform.transform.localRotation = Quaternion.Slerp(weaponPlatform.transform.localRotation,startRotation,Time.deltaTime);
        }
    }

    IEnumerator setTargetPosCour(Vector3 targetPosition) {
        if (!setTargetPosCoolDown) {
			setTargetPosCoolDown = true;
            float stwaitTime;
            // With the agent off, the wait starts at 0.1, so the first move comes 0.1 s sooner
            // before the agent is switched on.
            if (!navMeshAgent.enabled){
                stwaitTime=0.1f;
            }else{
                stwaitTime=0;
            }
            while (stwaitTime<thinkCooldownTime)
            {
                stwaitTime += Time.deltaTime;
                yield return 0;
            }
            if (!navMeshAgent.enabled){
                navMeshAgent.enabled = true;
            }
            if (targetTransform != null && navMeshAgent!=null && navMeshAgent.enabled){
                navMeshAgent.SetDestination(targetPosition);
            }
            setTargetPosCoolDown = false;
        }
    }

    Transform findNewTarget(){
		// Picks the nearest tagged object within scanRadius and under 1000 units, or returns null
		// when none qualify.
		targetDistance = 1000f;
        GameObject[] gameObjects = GameObject.FindGameObjectsWithTag(targetTag);
        for (int i = 0; i < gameObjects.Length; i++) {
            if (Vector3.Distance(gameObjects[i].transform.position, transform.position) < scanRadius) {
                float dist = Vector3.Distance(gameObjects[i].transform.position, transform.position);
                if (dist<targetDistance){
                    targetDistance = dist;
                    target = gameObjects[i];
                }
            }
        }
        if (targetDistance < 1000f) {
            return target.gameObject.transform;
        } else {
            return null;
        }
    }

    IEnumerator canSeeCour() {
        if (!canSeeCoolDown) {
			canSeeCoolDown = true;
            float stwaitTime = 0;
            while (stwaitTime<thinkCooldownTime)
            {
                stwaitTime += Time.deltaTime;
                yield return 0;
            }
            canSeeCoolDown = false;  
        }
    }

    bool canSee(Vector3 targetPosition){
        if (!canSeeCoolDown) {
            RaycastHit hit;
            // A ray is cast only when no cooldown runs; in between, the last result is returned.
            // Only layers 0 and 8 are hit, and the target counts as seen only when the hit
            // object's position exactly equals targetPosition.
            Vector3 ray = targetPosition - eyePoint.position;
            if ((Physics.Raycast(eyePoint.position, ray, out hit, 1000.0f, layerMask))) {
                if (hit.transform.position == targetPosition){
                    canSeeTarget = true;
                } else {
                    canSeeTarget = false;
                }
            } else {
                canSeeTarget = false;
            }
            StartCoroutine(canSeeCour());   
        }
        return canSeeTarget;
    }

    void startFire(bool fire){
        foreach (Shooter s in shooters){
            if (fire==true){
                s.StartFire();
            }else{
                s.StopFire();
            }
        }
    }

    Transform weaponPlatform, eyePoint;
    void activateWeapon(int weaponNum){
        shooters.Clear();
        foreach (Transform t in weaponPlatform) {
            // Every direct child named Weapon_ is switched off, and only Weapon_<n> is switched
            // back on. Its bullet speed feeds the shooting lead. With no match, shooters stays
            // empty and shellSpeed keeps its old value.
            if (t.name.StartsWith("Weapon_")){
                t.gameObject.SetActive(false);    
            }
            if (t.name=="Weapon_"+weaponNum) {
                t.gameObject.SetActive(true);
                Shooter s = t.gameObject.GetComponent<Shooter>();
                shellSpeed=s.getBulletSpeed();
                shooters.Add(s);
            }
        }
    }
}
