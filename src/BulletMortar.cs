/*
 * Drives an artillery strike: a frame after enabling, a targeting ring tinted by team shrinks over
 * maxLifeTime, then the shell lands at hitPlace. Explode first settles the impact point with a
 * downward raycast or a nearby NavMesh sample, then spawns the falling and impact effects. It
 * gives any collider the ray hit directHitDamageCoeff damage and the rest inside explosionRadius a
 * distance-scaled share, and DisableBullet then recycles the object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class BulletMortar : Bullet
{
    public Transform hitPlace;
    public Transform targetingSystem;
    public GameObject fakeBullet;
    public float explosionRadius = 5;
    public float maxLifeTime = 3;
    public int maxHits = 4;
    public float directHitDamageCoeff = 1;

    int hittableLayerMask = 6315008;
    Color allyColor = new Color(0, 255, 0, 0.5f);
    Color enemyColor = new Color(255, 0, 0, 0.6f);

    private float lifetime;
    private Collider[] colliders;
    private int hits;
    private float scaleFactor;
    private float damageReduceDist;
    private NavMeshHit nmHit;
    private RaycastHit rcHit;
    private Vector3 upperPoint;
    private Collider directHitCollider;

    private void OnEnable()
    {
        // Zero scale hides the ring for the frame before ArtillaryStrike sets its size and color.
        targetingSystem.localScale = new Vector3(0, 0, 0);
        StartCoroutine(ArtillaryStrike());
    }

    private IEnumerator ArtillaryStrike()
    {
        yield return null;

        lifetime = 0;
        scaleFactor = 1;
        targetingSystem.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
        
        if (PlayerId == PlayerSpawner.TeamId)
        {
            targetingSystem.GetComponent<Image>().color = allyColor;
        }
        else
        {
            targetingSystem.GetComponent<Image>().color = enemyColor;
        }

        while (lifetime < maxLifeTime)
        {
            yield return null;
            lifetime += Time.deltaTime;
            // The ring shrinks linearly but never to zero; with maxLifeTime 3 the scale goes from
            // 4/4 = 1 at the start to 1/4 = 0.25 when the strike lands.
            scaleFactor = (maxLifeTime + 1 - lifetime) / (maxLifeTime + 1);
            targetingSystem.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
        }

        hitPlace.rotation = Quaternion.identity;
        Explode(hitPlace.position);
        DisableBullet();
    }

    private void Explode(Vector3 explosionPos)
    {
        upperPoint = new Vector3(explosionPos.x, explosionPos.y + 10, explosionPos.z);
        directHitCollider = null;
        // The ray starts 10 units above the point and runs 12, so it finds surfaces from 10 above
        // to 2 below; failing that, the point snaps to a NavMesh position within 1 unit, and
        // otherwise it stays put.
        if (Physics.Raycast(upperPoint, -transform.up, out rcHit, 12, layerMask))
        {
            directHitCollider = rcHit.collider;
            explosionPos = rcHit.point;
        }
        else if (NavMesh.SamplePosition(explosionPos, out nmHit, 1, NavMesh.AllAreas))
        {
            explosionPos = nmHit.position;
        }

        if (fakeBullet != null)
        {
            fakeBullet.Spawn(explosionPos + new Vector3(0, 20, 0), Quaternion.Euler(90, 0, 0)).GetComponent<FakeFastBullet>().SetDistance(20);
        }

        hitEffectPrefab.Spawn(explosionPos, Quaternion.identity);
        
        colliders = null;
        colliders = Physics.OverlapSphere(explosionPos, explosionRadius, hittableLayerMask);
        hits = 0;

        if (directHitCollider != null)
        {
            SetDamage(directHitCollider, explosionPos, directHitDamageCoeff, false, false, false);
        }

        foreach (var hitCollider in colliders)
        {
            // The directly hit collider already took its damage above, so it is skipped here and
            // does not count against maxHits.
            if (hitCollider == directHitCollider)
            {
                continue;
            }
            damageReduceDist = (1 - Vector3.Distance(hitCollider.transform.position, explosionPos) / explosionRadius);
            damageReduceDist = Mathf.Max(0, damageReduceDist);

            SetDamage(hitCollider, explosionPos, damageReduceDist, false, false, false);

            hits++;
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
