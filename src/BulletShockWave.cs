/*
 * Moves a widening wave forward each frame, damaging whatever its trigger touches with a per-hit
 * value that falls from maxDamage at launch to minDamage at shootDistance. Each successful hit
 * spends that value from a totalDamage budget. The wave stops when it passes shootDistance or the
 * budget goes negative, then either recycles at once or hides itself and waits out its trail's
 * time first.
 */
using System.Collections;
using UnityEngine;

public class BulletShockWave : Bullet
{
    public float maxDamage = 200;
    public float minDamage = 50;
    public float totalDamage = 800;
    public bool destroyWithDelay;
    public float expansionCoeff;

    float totalDamageTemp;
    float damageDiff;
    float scale;
    bool start;
    bool collided;

    float travelledDistance;
    float waitBeforeDestroyTime;
    float maxWaitBeforeDestroyTime;
    Renderer myRenderer;
    Collider myCollider;
    TrailRenderer myTrailRenderer;


    private void OnEnable()
    {
        start = true;
        damageDiff = maxDamage - minDamage;
        // The budget copy is restored on each enable, so totalDamage itself stays unchanged.
        totalDamageTemp = totalDamage;

        if (destroyWithDelay)
        {
            if (myRenderer != null)
            {
                myRenderer.enabled = true;
            }

            myCollider.enabled = true;
        }
    }

    private void OnDisable()
    {
        // Reset here because OnEnable does not clear it, so the next use starts from zero
        // distance.
        travelledDistance = 0;
        StopAllCoroutines();
    }

    void Update()
    {
        if (!start)
        {
            return;
        }

        myTransform.Translate(0, 0, bulletSpeed * Time.deltaTime, Space.Self);
        travelledDistance += Time.deltaTime * bulletSpeed;
        scale = 1 + travelledDistance / shootDistance * expansionCoeff;

        // Linear falloff: with maxDamage 200, minDamage 50 and shootDistance 20, a wave 10 units
        // out deals 50 + 150 × 0.5 = 125 per hit.
        damage = minDamage + damageDiff * ((shootDistance - travelledDistance) / shootDistance);
        myTransform.localScale = new Vector3(scale, 1, scale / 3);

        if (travelledDistance > shootDistance)
        {
            DisableBullet();
        }

        // The test is strictly below zero: an 800 budget at 200 per hit reaches exactly 0 after
        // four hits, so a fifth hit is needed before the wave stops.
        if (totalDamageTemp < 0)
        {
            DisableBullet();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!start)
        {
            return;
        }

        ProcessCollision(other);
    }

    protected void ProcessCollision(Collider other)
    {
        // Contacts before the wave has moved, such as overlaps at its spawn point, are ignored,
        // and so are contacts with other bullets.
        if (travelledDistance < 0.01f)
        {
            return;
        }

        otherBullet = other.GetComponent<Bullet>();
        if (otherBullet != null)
        {
            return;
        }
        collided = SetDamage(other, other.transform.position, 1, true, false, true);

        if (collided)
        {
            totalDamageTemp -= damage;
        }
    }

    protected override void DisableBullet()
    {
        base.DisableBullet();
        start = false;
        if (destroyWithDelay)
        {
            StartCoroutine(WaitBeforeDestroy());
        }
        else
        {
            myTransform.rotation = Quaternion.identity;
            gameObject.Recycle();
        }
    }

    protected override void FindComponents()
    {
        base.FindComponents();
        myTransform = GetComponent<Transform>();
        myRenderer = myTransform.GetComponent<MeshRenderer>();
        if (myRenderer == null)
        {
            myRenderer = GetComponentInChildren<MeshRenderer>();
        }

        myCollider = myTransform.GetComponent<Collider>();
        myTrailRenderer = myTransform.GetComponent<TrailRenderer>();
        if (myTrailRenderer == null)
        {
            myTrailRenderer = GetComponentInChildren<TrailRenderer>();
        }
        
        if (myTrailRenderer != null && myTrailRenderer.enabled)
        {
            // The trail's time becomes the hide-and-wait duration, so the trail can finish fading
            // before the object is recycled; with no enabled trail the wait is zero.
            maxWaitBeforeDestroyTime = myTrailRenderer.time;
        }
        else
        {
            maxWaitBeforeDestroyTime = 0;
        }
    }

    protected IEnumerator WaitBeforeDestroy()
    {
        if (myRenderer != null)
        {
            myRenderer.enabled = false;
        }

        myCollider.enabled = false;
        waitBeforeDestroyTime = 0;

        while (waitBeforeDestroyTime < maxWaitBeforeDestroyTime)
        {
            waitBeforeDestroyTime += Time.deltaTime;
            yield return null;
        }

        myTransform.rotation = Quaternion.identity;
        gameObject.Recycle();
    }
}
