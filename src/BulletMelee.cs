/*
 * Melee swing that, one frame after enabling, damages colliders inside a capsule between two
 * marker points. It plays a hit sound if any enemy was struck and returns to the pool a second
 * later. Only colliders with a clear line of sight from this object within 4 units are damaged.
 * The per-swing damage halves once the running total passes damage times maxHitCount.
 */
using UnityEngine;
using System.Collections;

public class BulletMelee : Bullet
{
    [Space(10)]
    public int maxHitCount = 3;
    public Transform hitCapsulePoint1;
    public Transform hitCapsulePoint2;
    public float hitCapsuleRadius;

    public AudioSource hitSound;

    float maxDamage;
    float damageDone;
    float startDamage;
    float startPitch = 1f;

    Collider[] hittedColliders;
    Collider hittedCol;
    bool hittedSomebody;
    Transform hittedTarget;
    Vector3 rayDirection;

    protected RaycastHit hit;
    protected int hittableLayerMask = 4216832;

    private void OnEnable()
    {
        // damage is halved in place after the cap, so each use starts again from the prefab's.
        damage = startDamage;
        // With damage 20 and maxHitCount 3, the total allowed before halving is 60.
        maxDamage = damage * maxHitCount;
        StartCoroutine(Hit());
    }

    IEnumerator Hit()
    {
        float lifetime = 0f;
        yield return null;
        ProcessHit();

        while (lifetime < 1f)
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        DisableBullet();
    }

    void ProcessHit()
    {
        damageDone = 0f;
        int hittedNumber = 0;


        hittedColliders = Physics.OverlapCapsule(hitCapsulePoint1.position, hitCapsulePoint2.position, hitCapsuleRadius, hittableLayerMask);
        for (int i = 0; i < hittedColliders.Length; i++)
        {
            hittedCol = hittedColliders[i];

            if (hittedCol != null)
            {
                hittedTarget = hittedCol.transform;

                rayDirection = hittedTarget.position - myTransform.position;

                if (Physics.Raycast(myTransform.position, rayDirection, out hit, 4f, layerMask))
                {
                    // Only a collider whose own transform is the first thing the ray hits counts,
                    // so targets behind other geometry are skipped.
                    if (hit.transform == hittedTarget)
                    {
                        SetDamage(hittedCol, hit.point, 1f, true, false, false);

                        damageDone += damage;
                        // damageDone also counts non-enemy hits. Once it exceeds maxDamage, every
                        // further hit halves damage again, so it can keep falling within one
                        // swing.
                        if (damageDone > maxDamage)
                        {
                            damage *= 0.5f;
                        }

                        if (enemyHitted) hittedNumber++;
                    }
                }
            }

            // Stops at maxHitCount enemy hits.
            if (hittedNumber >= maxHitCount)
            {
                break;
            }
        }

        if (hittedNumber > 0 && hitSound != null && SettingsManager.enableSounds)
        {
            // Pitch varies randomly within 10% either way of the pitch captured in FindComponents.
            hitSound.pitch = startPitch * UnityEngine.Random.Range(0.9f, 1.1f);
            hitSound.Play();
        }
    }

    protected override void DisableBullet()
    {
        base.DisableBullet();
        gameObject.Recycle();
    }

    protected override void FindComponents()
    {
        base.FindComponents();
        myTransform = GetComponent<Transform>();
        startDamage = damage;

        if (hitSound != null)
        {
            startPitch = hitSound.pitch;
        }
    }
}
