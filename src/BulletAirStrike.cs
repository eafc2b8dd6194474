/*
 * Moves a strike object forward along its own z axis for maxLifeTime seconds, running two
 * independent timers. One timer damages everything within explosionRadius of the current position
 * every maxTimeBetweenHits seconds. The other shows an impact effect and tracer at a randomly
 * chosen marker pair every maxTimeBetweenHitEffects seconds. The AirStrike coroutine, started on
 * enable and stopped on disable, drives both timers, and DisableBullet returns the object to its
 * pool. FindComponents must run first, since it caches the marker count and creates the tracer
 * pool.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

public class BulletAirStrike : Bullet
{
    [Space(10)]
    public Transform[] hitPositions;
    /// <summary>
    /// Indexed in step with hitPositions: entry i is the point above hitPositions[i] that the
    /// effect ray starts from, so it needs at least as many entries.
    /// </summary>
    public Transform[] upperHitPositions;

    public float maxTimeBetweenHits = 0.5f;
    public float maxTimeBetweenHitEffects = 0.5f;
    public float maxLifeTime;
    public float explosionRadius = 3f;

    public GameObject fakeBullet;

    private NavMeshHit nmHit;
    private RaycastHit rcHit;
    private Transform hitTransform;
    private Transform upperPointTransform;

    int hitPosCount;
    float timeDiff;
    float lifetime;
    float timeVetweenHits, timeBetweenHitEffects;

    Collider[] colliders;
    int hits;
    int maxHits;
    int posNum;
    float damageReduceDist;

    Vector3 hitPoint;
    private int hittableLayerMask = 6315008;

    private void OnEnable()
    {
        StartCoroutine(AirStrike());
    }

    IEnumerator AirStrike()
    {
        lifetime = 0f;
        timeVetweenHits = 0f;
        timeBetweenHitEffects = 0f;

        while (lifetime < maxLifeTime)
        {
            timeDiff = Time.deltaTime;

            lifetime += timeDiff;
            timeVetweenHits += timeDiff;
            timeBetweenHitEffects += timeDiff;

            myTransform.Translate(0, 0, bulletSpeed * timeDiff, Space.Self);

            // Timers are advanced before the yield and tested after it, so each action happens on
            // the frame after its accumulated time first exceeds its limit.
            yield return null;

            if (timeVetweenHits > maxTimeBetweenHits)
            {
                Explode(myTransform.position);
                timeVetweenHits = 0f;
            }

            if (timeBetweenHitEffects > maxTimeBetweenHitEffects)
            {
                // The integer overload of Random.Range excludes the upper bound, so posNum runs
                // from 0 to hitPosCount - 1.
                posNum = Random.Range(0, hitPosCount);
                hitTransform = hitPositions[posNum];
                hitPoint = hitTransform.position;
                upperPointTransform = upperHitPositions[posNum];

                // Prefers the real surface hit by a 100-unit ray along the upper point's forward.
                // If nothing on layerMask is hit, it falls back to the nearest NavMesh point
                // within 1 unit of the marker. If neither exists, no effect is shown, but the
                // timer still resets.
                if (Physics.Raycast(upperPointTransform.position, upperPointTransform.forward, out rcHit, 100f, layerMask))
                {
                    hitEffectPrefab.Spawn(rcHit.point, hitTransform.rotation);
                    fakeBullet.Spawn(upperPointTransform.position, upperPointTransform.rotation).GetComponent<FakeFastBullet>().SetDistance(Vector3.Distance(rcHit.point, upperPointTransform.position));
                }
                else if (NavMesh.SamplePosition(hitPoint, out nmHit, 1f, NavMesh.AllAreas))
                {
                    hitEffectPrefab.Spawn(nmHit.position, hitTransform.rotation);
                    fakeBullet.Spawn(upperPointTransform.position, upperPointTransform.rotation).GetComponent<FakeFastBullet>().SetDistance(Vector3.Distance(nmHit.position, upperPointTransform.position));
                }
                timeBetweenHitEffects = 0f;
            }
        }
        DisableBullet();
    }

    private void Explode(Vector3 explosionPos)
    {
        colliders = null;

        colliders = Physics.OverlapSphere(transform.position, explosionRadius, hittableLayerMask);

        maxHits = 3;
        hits = 0;

        foreach (Collider col in colliders)
        {
            // Every collider gets the full damage factor 1; unlike the artillery strike there is
            // no distance falloff.
            SetDamage(col, explosionPos, 1f, false, false, false);

            hits++;
            // Checked after each damage call, so with maxHits 3 up to four colliders are damaged
            // per explosion.
            if (hits > maxHits)
            {
                break;
            }
        }
    }

    protected override void DisableBullet()
    {
        base.DisableBullet();

        myTransform.rotation = Quaternion.identity;

        gameObject.Recycle();
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    protected override void FindComponents()
    {
        base.FindComponents();

        myTransform = GetComponent<Transform>();

        hitPosCount = hitPositions.Length;

        fakeBullet.CreatePool();
    }
}
