/*
 * Fires a pooled continuous beam. One frame after enable, Shoot raycasts forward every frame for
 * maxLifeTime seconds and stretches the line to the hit or to maxHitDistance, then deactivates the
 * object. Damage goes to a CharacterStats or HomingMissle on the hit collider's root, at most once
 * every hetEverySeconds.
 */
using System.Collections;
using UnityEngine;

public class LaserBeam : MonoBehaviour
{
    public GameObject hitEffectPrefab;
	public float damage, stopForce, maxHitDistance;
    public float maxLifeTime=1f;
    public float hetEverySeconds=0.2f;

    RaycastHit rcHit;
    LineRenderer lr;
    GameObject hitEffect;
    bool hitCooldown = false;

    void Start ()
    {
        hitEffectPrefab.CreatePool(10);
        // Spawn is called on the prefab itself, drawing from the pool created just above.
        hitEffect = hitEffectPrefab;
    }

    void OnEnable ()
    {
        StopAllCoroutines ();
        lr = GetComponent<LineRenderer>();
        // Stopping coroutines can end hitCooldownCour before it resets the flag, and a stuck flag
        // would block every later hit.
        hitCooldown = false;
        StartCoroutine(wait());
    }

    void OnDisable ()
    {
        StopAllCoroutines ();
    }

    IEnumerator Shoot ()
    {
        float lifetime = 0;
        while (lifetime<maxLifeTime){
            if (Physics.Raycast(transform.position, transform.forward, out rcHit))
            {
                lr.SetPosition(1, new Vector3(0, 0, rcHit.distance));
                if (!hitCooldown) {
                    hitEffect.Spawn(rcHit.point, Quaternion.LookRotation(rcHit.normal));
                    CharacterStats characterStats = rcHit.collider.transform.root.GetComponent<CharacterStats>();
                    // A collider tagged ForceField still shows the effect but takes no
                    // CharacterStats damage; a missile root is damaged regardless.
                    if (characterStats != null && rcHit.collider.transform.tag != "ForceField") {
                        characterStats.TakeDamage(damage, rcHit.point, Bullet.BulletType.Laser, 777);
                    }
                    HomingMissle homingMissle = rcHit.collider.transform.root.GetComponent<HomingMissle>();
                    if (homingMissle != null)
                    {
                        homingMissle.TakeDamage(damage, rcHit.point);
                    }
                    StartCoroutine(hitCooldownCour());
                }
            }else{
                lr.SetPosition(1, new Vector3(0, 0, maxHitDistance));
            }
            lifetime += Time.deltaTime;
            yield return 0;
        }
        transform.gameObject.SetActive(false);
    }

    IEnumerator wait(){
        yield return 0;
        StartCoroutine(Shoot());
    }
    
    IEnumerator hitCooldownCour(){
            hitCooldown = true;
            float waitTime = 0;
            while (waitTime < hetEverySeconds) {
                waitTime += Time.deltaTime;
                yield return 0;
            }
            hitCooldown = false;
    }

    void Update (){
            
    }
    
}
