using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the flying bullets: the first trigger it enters that is not its own team's or another
/// bullet stops it with a direct hit; then it goes back to the pool, after its trail has faded when
/// destroyWithDelay is set. Subclasses move it and switch start on.
/// </summary>
public class BulletSlow : Bullet
{
    public bool destroyWithDelay;

    protected bool start;
    protected bool collided;
    protected float travelledDistance;
    protected Vector3 relativePos;
    protected Renderer myRenderer;
    protected Collider myCollider;
    protected TrailRenderer myTrailRenderer;
    protected ParticleSystem myParticleSystem;
    protected ParticleSystem.EmissionModule emission;

    float waitBeforeDestroyTime;
    float maxWaitBeforeDestroyTime;

    private void OnTriggerEnter(Collider other)
    {
        if (!start || collided)
        {
            return;
        }

        networkAgent = other.transform.root.GetComponent<NetworkAgent>();
        if (networkAgent != null && networkAgent.TeamId == playerId)
        {
            return;
        }

        if (other.GetComponent<Bullet>() != null)
        {
            return;
        }

        collided = true;
        SetDamage(other, myTransform.position, 1f, true, false, false);
        DisableBullet();
    }

    private void OnDisable()
    {
        travelledDistance = 0;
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
        myRenderer = GetComponentInChildren<MeshRenderer>();
        myCollider = GetComponent<Collider>();
        myTrailRenderer = GetComponentInChildren<TrailRenderer>();
        myParticleSystem = GetComponentInChildren<ParticleSystem>();
        if (myParticleSystem != null)
        {
            emission = myParticleSystem.emission;
        }

        // Waits out the trail so it fades before the object is recycled.
        if (myTrailRenderer != null && myTrailRenderer.enabled)
        {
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
        if (myParticleSystem != null)
        {
            emission.enabled = false;
        }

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
