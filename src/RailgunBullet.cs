/*
 * Fires a pooled railgun shot. One frame after enable it starts hit, which damages objects pierced
 * along a forward ray, and Shoot, which recycles the object after 0.1 s. The line renderer shows
 * how far the shot reaches.
 */
using System.Collections;
using UnityEngine;



public class RailgunBullet : MonoBehaviour
{
    public GameObject hitEffectPrefab;

	CharacterStats characterStats;
	HomingMissle homingMissle;
    Vector3 hitPosition;

    public float damage;
    public float maxHitCount;
    public float stopForce, maxHitDistance;

    float maxLifeTime = 0.1f;
    LineRenderer lr;

    void Start ()
    {
        hitEffectPrefab.CreatePool(10);
    }

    void OnEnable ()
    {
        StopAllCoroutines ();
        lr = GetComponent<LineRenderer>();
        StartCoroutine(wait());
    }

    void OnDisable ()
    {
        StopAllCoroutines ();
    }


    IEnumerator wait(){
        yield return 0;
        StartCoroutine(hit());
        StartCoroutine(Shoot());
    }

    IEnumerator Shoot()
    {
        float lifetime = 0;
        while (lifetime < maxLifeTime)
        {
            lifetime += Time.deltaTime;
            yield return 0;
        }
        gameObject.Recycle();
    }

    /// <summary>
    /// Hits are processed one per frame, at most maxHitCount-1 of them; a hit whose lookup fails
    /// damages no one.
    /// </summary>
    IEnumerator hit()
    {
        
        RaycastHit[] hits = Physics.RaycastAll(transform.position, transform.forward, 1000f);
        // RaycastAll gives the hits in no set order; nearest first, the nearest are damaged.
        System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
        RaycastHit rcHit = new RaycastHit();
        int i =0;
        if (hits.Length > 0) {
            // After sorting, the last element is the farthest hit, and it sets where the line
            // ends.
            rcHit = hits[hits.Length-1];
        }
        
        // With maxHitCount 4, two hits are fewer than 3, so the line runs the full maxHitDistance.
        // Three or more hits stop it at the farthest hit.
        if (hits.Length<=0 || hits.Length < (maxHitCount - 1)) {
            lr.SetPosition(1, new Vector3(0, 0, maxHitDistance));
        } else {
            lr.SetPosition(1, new Vector3(0, 0, rcHit.distance));
        }

        while (i<=hits.Length-1){
            if (i==(maxHitCount-1)){break;}
            // Cleared on each pass so a failed lookup cannot reuse the previous hit's
            // CharacterStats.
            characterStats = null;
            try {
                rcHit =hits[i];
                Quaternion rotation = Quaternion.LookRotation(rcHit.normal);
                hitEffectPrefab.Spawn(rcHit.point, rotation);
                hitPosition = rcHit.point;
                characterStats = rcHit.collider.transform.root.GetComponent<CharacterStats>();
            } catch{}
            // ForceField tags are not checked here, unlike in the beam weapons.
            if (characterStats != null) {
                characterStats.TakeDamage(damage, hitPosition, Bullet.BulletType.Laser, 777);
            }
            yield return 0;
            i++;
        }
    }
}
