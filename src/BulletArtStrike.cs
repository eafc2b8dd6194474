/*
 * Runs a timed barrage in which one shell lands on each entry of hitPositions, in array order,
 * timeBetweenHits seconds apart, after which the object returns to its pool. Each landing in
 * Explode finds the ground under the marker and spawns the impact effect and a falling tracer. It
 * then gives full damage to whatever the ray struck and linear-falloff damage to other colliders
 * within explosionRadius.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

public class BulletArtStrike : Bullet
{
    [Space(10)]
    public Transform[] hitPositions;
    public GameObject fakeBullet;

    public float timeBetweenHits = 1f;
    public float explosionRadius = 5f;

    float lifetime;

    Collider[] colliders;
    int hits;
    int maxHits;
    int hitCount;
    float damageReduceDist;

    NavMeshHit nmHit;
    RaycastHit rcHit;
    Vector3 upperPoint;
    private int hittableLayerMask = 6315008;

    Collider directHitCollider;

    private void OnEnable()
    {
        StartCoroutine(ArtillaryStrike());
    }

    IEnumerator ArtillaryStrike()
    {
        lifetime = 0f;
        hitCount = 0;

        while (hitCount < hitPositions.Length)
        {
            lifetime += Time.deltaTime;
            yield return null;
            if (lifetime > timeBetweenHits)
            {
                // With n markers and timeBetweenHits 1, the strike lasts a little over n seconds;
                // an empty array ends it at once.
                Explode(hitPositions[hitCount].position);
                hitCount++;
                lifetime = 0f;
            }
        }

        DisableBullet();
    }

    private void Explode(Vector3 explosionPos)
    {
        upperPoint = new Vector3(explosionPos.x, explosionPos.y + 20f, explosionPos.z);
        directHitCollider = null;

        // The ray starts 20 units above the marker and runs 25, so it reaches 5 units below it.
        // With the identity rotation that DisableBullet restores, -transform.up points straight
        // down.
        if (Physics.Raycast(upperPoint, -transform.up, out rcHit, 25f, layerMask))
        {
            directHitCollider = rcHit.collider;
            explosionPos = rcHit.point;

            hitEffectPrefab.Spawn(rcHit.point, Quaternion.identity);
            // Euler(90, 0, 0) turns the tracer's forward to point down, and its 20-unit distance
            // matches the height of upperPoint.
            fakeBullet.Spawn(upperPoint, Quaternion.Euler(90f, 0f, 0f)).GetComponent<FakeFastBullet>().SetDistance(20f);
        }
        else if (NavMesh.SamplePosition(explosionPos, out nmHit, 1f, NavMesh.AllAreas))
        {
            explosionPos = nmHit.position;
            upperPoint = new Vector3(explosionPos.x, explosionPos.y + 20f, explosionPos.z);

            hitEffectPrefab.Spawn(explosionPos, Quaternion.identity);
            fakeBullet.Spawn(upperPoint, Quaternion.Euler(90f, 0f, 0f)).GetComponent<FakeFastBullet>().SetDistance(20f);
        }

        colliders = null;

        colliders = Physics.OverlapSphere(explosionPos, explosionRadius, hittableLayerMask);

        maxHits = 4;
        hits = 0;

        if (directHitCollider != null)
        {
            SetDamage(directHitCollider, explosionPos, 1f, false, false, false);
        }

        foreach (Collider col in colliders)
        {
            // The directly struck collider already took full damage above and is not hit again by
            // the splash.
            if (col == directHitCollider)
            {
                continue;
            }

            // Falloff is linear in the distance to the collider's transform: with radius 5, a
            // collider 2 units away gets 1 - 2/5 = 0.6, and anything farther than 5 is clamped to
            // 0.
            damageReduceDist = 1f - Vector3.Distance(col.transform.position, explosionPos) / explosionRadius;
            damageReduceDist = Mathf.Max(0f, damageReduceDist);
            SetDamage(col, explosionPos, damageReduceDist, false, false, false);

            hits++;
            // Checked after each damage call, so with maxHits 4 up to five splash colliders are
            // hit, besides the direct hit.
            if (hits > maxHits)
            {
                break;
            }
        }
    }

    protected override void DisableBullet()
    {
        base.DisableBullet();
        transform.rotation = Quaternion.identity;
        gameObject.Recycle();
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }
}
