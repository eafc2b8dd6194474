/*
 * Turns a homing missile into an incendiary: on impact it spawns the hit effect and damages
 * colliders in explosionRadius once. When destroyWithDelay is set, the now hidden missile repeats
 * that area damage every burnEverySec until maxBurnTime has passed, then recycles itself.
 */
using System.Collections;
using UnityEngine;

public class BulletNapalmMissile : BulletHomingMissile
{
    public float maxBurnTime;
    public float burnEverySec;

    private float totalBurnTime;
    private float burnTime;

    protected override void Explode(Collider otherCol)
    {
        hitEffectPrefab.Spawn(myTransform.position, myTransform.rotation);
        Burn();
        DisableBullet();
    }

    void Burn()
    {
        colliders = null;
        colliders = Physics.OverlapSphere(transform.position, explosionRadius, hittableLayerMask);

        // With maxHits 5 and the check after the increment, each burst reaches at most six
        // colliders, each scaled by linear root-distance falloff.
        maxHits = 5;
        hits = 0;

        foreach (var hitCollider in colliders)
        {
            damageReduceDist = (1 - Vector3.Distance(hitCollider.transform.root.position, myTransform.position) / explosionRadius);
            damageReduceDist = Mathf.Max(0, damageReduceDist);

            SetDamage(hitCollider, myTransform.position, damageReduceDist, false, false, false);

            hits++;
            if (hits > maxHits)
            {
                break;
            }
        }
    }

    protected override void DisableBullet()
    {
        start = false;
        if (destroyWithDelay)
        {
            StartCoroutine(BurnBeforeDestroy());
        }
        else
        {
            myTransform.rotation = Quaternion.identity;
            gameObject.Recycle();
        }
    }

    protected IEnumerator BurnBeforeDestroy()
    {
        if (myRenderer != null)
        {
            myRenderer.enabled = false;
        }

        myCollider.enabled = false;
        if (myParticleSystem != null)
        {
            emission.enabled = false;
        }

        totalBurnTime = 0;
        burnTime = 0;

        while (totalBurnTime < maxBurnTime)
        {
            // The comparison is strict and the counters advance after it, so with burnEverySec 1
            // and maxBurnTime 3, bursts fire on the first frames after about 1 s and 2 s.
            if (burnTime > burnEverySec)
            {
                Burn();
                burnTime = 0;
            }
            burnTime += Time.deltaTime;
            totalBurnTime += Time.deltaTime;

            yield return null;
        }

        myTransform.rotation = Quaternion.identity;
        gameObject.Recycle();
    }
}
