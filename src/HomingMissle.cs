/*
 * Runs a pooled homing missile. One frame after enable it flies forward at shellSpeed. After
 * timeBeforeLock seconds it locks onto the nearest object tagged targetTag within 30 units and
 * steers toward that object's predicted position. It explodes on any collision or trigger contact,
 * when TakeDamage drains its health, or when maxLifeTime passes. explode deals falloff damage and
 * recycles the object.
 */
using UnityEngine;
using System.Collections;

public class HomingMissle : MonoBehaviour {
    public string targetTag = "Player";
    public GameObject explosionEffect;
    public float maxLifeTime, timeBeforeLock, homingSensitivity, shellSpeed, damage, explosionPower, explosionRadius, startHealth;

    private Vector3 hitPoint;
    private Transform LockOnTarget;
    private bool start, changeDirectionCooldown;
    private float scanRadius = 1000, maxCoolDownTime=0.1f;
    private GameObject target;
    private Vector3 oneFrameAgo, targetPositionCorrected, relativePos;
    private float lifetime, currentHealth, coolDownTime;
    
    void Start () {
        explosionEffect.CreatePool(5);
    }

    void OnEnable () {
        // All flight state is reset here because the object is reused from a pool.
        start = false;
        StartCoroutine(wait());
        StartCoroutine(waitForLock());
        currentHealth = startHealth;
        lifetime = 0;
        changeDirectionCooldown = false;
        LockOnTarget =null;
    }

    void OnDisable(){
        StopAllCoroutines();
    }

    IEnumerator wait(){
        yield return 0;
        start = true;
        StartCoroutine(( missleFlight()));

    }
    IEnumerator waitForLock() {
        float lt = 0;
        while (lt<timeBeforeLock)
        {
            lt += Time.deltaTime;
            yield return 0;
        }
        LockOnTarget=findNewTarget();
        if (LockOnTarget != null)
        {
            // Seeding the last position here makes the first movement estimate start from the lock
            // position.
            oneFrameAgo = LockOnTarget.position;
        }
    }

    public void TakeDamage(float damage, Vector3 hitPoint){
        currentHealth -= damage;
        if (currentHealth <= 0){
            explode();
        }
    }

    void Update () {
        if (start) {
            if (LockOnTarget != null & !changeDirectionCooldown) {


                if (!changeDirectionCooldown) {
                    // The lead is per-frame displacement times the flight time counted in frames.
                    // relativePos is kept between recalculations and still used for steering.
                    Vector3 targetSpeed = LockOnTarget.position - oneFrameAgo;
                    oneFrameAgo = LockOnTarget.position;
                    float distanceToTarget = Vector3.Distance(LockOnTarget.position, transform.position);
                    float shellTimeToTarget = distanceToTarget / shellSpeed;
                    targetPositionCorrected = LockOnTarget.position + targetSpeed * (shellTimeToTarget / Time.deltaTime);
                    relativePos = targetPositionCorrected - transform.position;
                    StartCoroutine(coolDown());
                }

                Quaternion rotation = Quaternion.LookRotation(relativePos);
                // The slerp fraction is homingSensitivity times the frame time, so higher values
                // turn the missile harder.
                transform.rotation = Quaternion.Slerp(transform.rotation, rotation, homingSensitivity * Time.deltaTime);
            }
            transform.Translate(0, 0, shellSpeed * Time.deltaTime,Space.Self);
        }
    }

    IEnumerator coolDown(){
        changeDirectionCooldown = true;
        float coolDownTime = 0.3f;
        while (coolDownTime < maxCoolDownTime)
        {
            coolDownTime += Time.deltaTime;
            yield return 0;
        }
        changeDirectionCooldown = false;
    }

    IEnumerator missleFlight(){
        lifetime = 0;
        while (lifetime < maxLifeTime)
        {
            lifetime += Time.deltaTime;
            yield return 0;
        }
        explode();
    }

    Transform findNewTarget()
    {
        // scanRadius is 1000, so this 30-unit limit decides the result. With nothing closer than
        // 30, null comes back and the missile flies straight.
        float targetDistance = 30f;
        GameObject[] gameObjects = GameObject.FindGameObjectsWithTag(targetTag);
        for (int i = 0; i < gameObjects.Length; i++)
        {
            if (Vector3.Distance(gameObjects[i].transform.position, transform.position) < scanRadius)
            {
                float dist = Vector3.Distance(gameObjects[i].transform.position, transform.position);
                if (dist<targetDistance){
                    targetDistance = dist;
                    target = gameObjects[i];
                }
            }
        }   
        if (targetDistance < 30f)
        {
            return target.gameObject.transform;
        }
        else
        {
            return null;
        }
    }
    void explode(){
        // A missile that blows up within its first 0.1 s shows no effect and deals no damage; it
        // is only recycled.
        if (lifetime>0.1f){
            explosionEffect.Spawn(transform.position, transform.rotation);
            Collider[] hitColliders = Physics.OverlapSphere(transform.position, explosionRadius);
            int maxHitCount = 5;
            int hitcount = 0;
            foreach (Collider hit in hitColliders) {
                if (hit.transform.root.GetComponent<Transform>().tag == targetTag & hitcount < maxHitCount) {
                    // Damage falls off linearly with the root's distance. Radius 10 and distance 4
                    // give 1 − 0.4 = 0.6 of the damage; at or beyond the radius it is 0.
                    float damageRate = 1f - (Vector3.Distance(hit.transform.root.position, transform.position) / explosionRadius);
                    damageRate = Mathf.Max(0f, damageRate);
                    CharacterStats characterStats = hit.transform.root.GetComponent<CharacterStats>();
                    if (characterStats != null && hit.GetComponent<Collider>().tag != "ForceField") {
                        characterStats.TakeDamage(damage * damageRate, transform.position, Bullet.BulletType.Explosive, 777);
                    }
                    // The cap counts tagged colliders, so one target with several colliders uses
                    // several of the five slots. A ForceField collider takes a slot but deals no
                    // damage.
                    hitcount += 1;
                }
            }
        }   
        gameObject.Recycle();
    }
    void OnCollisionEnter(Collision collision)
    {
        explode();
    }
    void OnTriggerEnter(Collider other){
        explode();
    }
}
