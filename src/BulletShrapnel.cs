/*
 * Moves a shrapnel piece straight ahead each frame, optionally at a random speed within 5% of
 * bulletSpeed, and disables it once it has travelled past shootDistance.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class BulletShrapnel : BulletSlow
{
    public bool chaoticSpeed;
    float tempBulletSpeed;
    ParticleSystem.EmissionModule em;
    private void OnEnable()
    {
        if (myTrailRenderer != null)
        {
            // Clearing the trail keeps it from streaking from where the object was last shown.
            myTrailRenderer.Clear();
        }

        start = true;
        collided = false;

        // Undoes the hiding done by a delayed destroy by turning the renderer, collider and
        // particle emission back on.
        if (destroyWithDelay)
        {
            if (myRenderer != null)
            {
                myRenderer.enabled = true;
            }

            myCollider.enabled = true;
            if (myParticleSystem != null)
            {
                em = myParticleSystem.emission;
                em.enabled = true;
            }
        }

        if (chaoticSpeed)
        {
            tempBulletSpeed = bulletSpeed * Random.Range(0.95f, 1.05f);
        }
        else
        {
            tempBulletSpeed = bulletSpeed;
        }
    }

    void Update()
    {
        if (!start)
        {
            return;
        }

        myTransform.Translate(0, 0, tempBulletSpeed * Time.deltaTime, Space.Self);
        travelledDistance += Time.deltaTime * tempBulletSpeed;

        if (travelledDistance > shootDistance)
        {
            DisableBullet();
        }
    }
}
