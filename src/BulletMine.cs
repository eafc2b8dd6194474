/*
 * Runs a mine: enabling it starts two coroutines. One arms the mine after half a second. The other
 * waits a frame, picks a material based on the owner's team, turns on the NavMeshAgent and
 * detonates the mine once ten seconds pass. While the mine is armed, trigger contact with a root
 * NetworkAgent whose TeamId differs from PlayerId also starts the detonation. The detonation lifts
 * the body, damages nearby colliders with distance falloff and hands the object to DisableBullet.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using Object = UnityEngine.Object;


public class BulletMine : Bullet
{
    public float explosionRadius;
    public Transform mineBody;
    public GameObject jumpEffect;
    public AudioSource jumpSuound;
    public Renderer myRenderer;
    public Material allyMaterial;
    public Material enemyMaterial;
    public Material hiddenMaterial;

    private float maxLifeTime = 10;
    private float maxTimeBeforeArm = 0.5f;

    int hittableLayerMask = 22528;

    private Vector3 mineStartPos;
    private Vector3 mineEndPos;
    private NavMeshAgent navMeshAgent;
    private float lifeTime;
    private float timeBeforeArm;
    private float damageReduceDist;
    private Collider[] colliders;
    private bool armed;
    private bool isAlly;

    private int maxHits;
    private int hits;

    protected override void FindComponents()
    {
        base.FindComponents();
        navMeshAgent = GetComponent<NavMeshAgent>();
        // Kept off until LifeTime turns it on a frame after enabling, and switched off again in
        // OnDisable.
        navMeshAgent.enabled = false;
    }

    private void OnEnable()
    {
        myTransform = transform;
        armed = false;
        jumpEffect.SetActive(false);
        StartCoroutine(WaitForArming());
        StartCoroutine(LifeTime());
        mineStartPos = Vector3.zero;
        // Top of the jump is 1.5 units above the local rest point, though the lerp in Detonation
        // stops short of it.
        mineEndPos = new Vector3(mineStartPos.x, mineStartPos.y + 1.5f, mineStartPos.z);
        mineBody.localPosition = mineStartPos;
    }

    private IEnumerator WaitForArming()
    {
        timeBeforeArm = 0;
        while (timeBeforeArm < maxTimeBeforeArm)
        {
            timeBeforeArm += Time.deltaTime;
            yield return null;
        }

        armed = true;
    }

    private IEnumerator LifeTime()
    {
        lifeTime = 0;

        // Waiting one frame means PlayerId is read after any value assigned to it right after
        // enabling, within that same frame.
        yield return null;
        isAlly = PlayerId == PlayerSpawner.TeamId;
        ChangeMaterial(false);
        navMeshAgent.enabled = true;

        while (lifeTime < maxLifeTime)
        {
            lifeTime += Time.deltaTime;
            yield return null;
        }

        StartCoroutine(Detonation());
    }

    private void ChangeMaterial(bool detonated)
    {
        if (myRenderer == null)
        {
            return;
        }
        
        // Enemy mines stay in hiddenMaterial until they detonate, then switch to enemyMaterial;
        // allied mines always show allyMaterial.
        if (!isAlly)
        {
            myRenderer.material = detonated ? enemyMaterial : hiddenMaterial;
            return;
        }

        myRenderer.material = allyMaterial;
    }

    private IEnumerator Detonation()
    {
        // Clearing armed before the first yield makes later trigger calls return early, so further
        // contacts cannot start a second detonation.
        armed = false;
        ChangeMaterial(true);

        jumpEffect.SetActive(true);
        if (SettingsManager.enableSounds)
        {
            jumpSuound.Play();
        }

        timeBeforeArm = 0;
        while (timeBeforeArm < maxTimeBeforeArm)
        {
            timeBeforeArm += Time.deltaTime;
            // t is cube-rooted and then passed to sine, so the body rises fast early and ends near
            // sin(1), about 0.84 of the way; at t = 0.125 the cube root is 0.5 and the body sits
            // near 0.48 × 1.5 ≈ 0.72 units up.
            mineBody.localPosition = Vector3.Lerp(mineStartPos, mineEndPos, Mathf.Sin(Mathf.Pow(timeBeforeArm / maxTimeBeforeArm, 1.0f / 3)));
            yield return null;
        }

        jumpEffect.SetActive(false);
        Explode();
    }

    private void Explode()
    {
        hitEffectPrefab.Spawn(mineBody.position, mineBody.rotation);

        colliders = null;
        colliders = Physics.OverlapSphere(transform.position, explosionRadius, hittableLayerMask);
        maxHits = 5;
        hits = 0;

        foreach (var hitCollider in colliders)
        {
            // Falloff is linear from the hit object's root; with explosionRadius 4, a root 1 unit
            // away gives 1 − 1/4 = 0.75, and anything at or past the radius is clamped to 0.
            damageReduceDist = (1 - Vector3.Distance(hitCollider.transform.root.position, myTransform.position) / explosionRadius);
            damageReduceDist = Mathf.Max(0, damageReduceDist);

            SetDamage(hitCollider, myTransform.position, damageReduceDist, false, false, false);

            hits++;
            // The check runs after the increment, so the loop stops once six colliders have been
            // damaged.
            if (hits > maxHits)
            {
                break;
            }
        }

        DisableBullet();
    }

    protected override void DisableBullet()
    {
        base.DisableBullet();
        gameObject.Recycle();
    }

    private void OnTriggerStay(Collider other)
    {
        if (!armed)
        {
            return;
        }

        // Only a NetworkAgent of another team on the contact's root sets the mine off; allies and
        // objects without one are ignored.
        networkAgent = other.transform.root.GetComponent<NetworkAgent>();
        if (networkAgent != null && networkAgent.TeamId != PlayerId)
        {
            isHittable = true;
        }
        else
        {
            isHittable = false;
        }

        if (!isHittable)
        {
            return;
        }

        StartCoroutine(Detonation());
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!armed)
        {
            return;
        }

        networkAgent = other.transform.root.GetComponent<NetworkAgent>();
        if (networkAgent != null && networkAgent.TeamId != PlayerId)
        {
            isHittable = true;
        }
        else
        {
            isHittable = false;
        }

        if (!isHittable)
        {
            return;
        }

        StartCoroutine(Detonation());
    }

    private void OnDisable()
    {
        armed = false;
        StopAllCoroutines();
        navMeshAgent.enabled = false;
    }
}
