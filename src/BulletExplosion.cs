/*
 * One frame after being enabled, damages up to six colliders on its layer mask within
 * explosionRadius. Each hit is scaled by linear falloff from the distance between that collider's
 * root and this object. FindComponents takes the CharacterStats for this object from its root.
 */
using UnityEngine;

public class BulletExplosion : Bullet
{
    public int maxHits;
    public float explosionRadius;

    protected Collider[] colliders;
    protected float damageReduceDist;
    protected int hits;
    protected int hittableLayerMask = 22528;

    protected override void FindComponents()
    {
        base.FindComponents();
        characterStats = transform.root.GetComponent<CharacterStats>();
        myTransform = GetComponent<Transform>();
    }

    private void OnEnable()
    {
        StartCoroutine(Hit());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    System.Collections.IEnumerator Hit()
    {
        yield return null;

        colliders = Physics.OverlapSphere(transform.position, explosionRadius, hittableLayerMask);

        // The cap is assigned on every burst, and hits is compared after each damage call, so six
        // colliders is the most that are hit.
        maxHits = 5;
        hits = 0;

        foreach (Collider col in colliders)
        {
            // Measured from the collider's root rather than the collider itself: with radius 4, a
            // root 1 unit away gives a factor of 0.75.
            damageReduceDist = 1f - Vector3.Distance(col.transform.root.position, myTransform.position) / explosionRadius;
            damageReduceDist = Mathf.Max(0f, damageReduceDist);
            SetDamage(col, myTransform.position, damageReduceDist, false, false, false);

            hits++;
            if (hits > maxHits)
            {
                break;
            }
        }
    }
}
