/*
 * Slow projectile that can home in on an enemy character. Shortly after being enabled it picks one
 * target; each Update then steers toward a predicted intercept point while flying forward. It
 * explodes on contact or after travelling shootDistance. Targets come from the shared
 * CharacterStats.searhableCharacters list, chosen plainly by distance, or, when lockAngle is
 * positive, by a distance-and-angle score among visible candidates. Explode deals full damage to a
 * directly struck collider and falloff damage to others, reduced further on long flights, then
 * disables the projectile.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletHomingMissile : BulletSlow
{
    public float homingSensitivity;
    public float explosionRadius;
    public bool heightCorrected;

    public float lockAngle;

    protected float maxTimeBeforeLock = 0.05f;

    protected bool changeDirectionCooldown;
    protected Transform LockOnTarget;
    protected Transform target;
    protected Transform hittedTarget;

    protected Quaternion rotation;
    private Vector3 closestPoint;
    protected Vector3 oneFrameAgo;
    protected Vector3 targetPositionCorrected;
    protected Vector3 targetSpeed;
    protected Vector3 rayDirection;

    protected float coolDownTime;
    protected float timeBeforeLock;
    protected float distanceToTarget;
    protected float shellTimeToTarget;
    protected float distance;
    protected float damageReduceDist;
    protected float targetDistance;
    protected float targetAngle;
    protected float targetPriorityCoeff;
    protected float targetPriorityCoeffMax;
    protected float angle;

    protected Collider[] colliders;
    protected int maxHits;
    protected int hits;

    protected RaycastHit hit;
    protected int hittableLayerMask = 4216832;

    protected List<SearchableCharacter> scTemp = new List<SearchableCharacter>();

    protected void OnEnable()
    {
        if (myTrailRenderer != null)
        {
            myTrailRenderer.Clear();
        }

        start = true;
        LockOnTarget = null;
        travelledDistance = 0f;

        // With homingSensitivity 0 no target is chosen, so the missile flies straight.
        if (homingSensitivity != 0)
        {
            StartCoroutine(WaitForLock());
        }

        if (destroyWithDelay)
        {
            if (myRenderer != null)
            {
                myRenderer.enabled = true;
            }
            myCollider.enabled = true;
            if (myParticleSystem != null)
            {
                emission.enabled = true;
            }
        }
    }

    protected System.Collections.IEnumerator WaitForLock()
    {
        timeBeforeLock = 0f;

        while (timeBeforeLock < maxTimeBeforeLock)
        {
            timeBeforeLock += Time.deltaTime;
            yield return null;
        }

        // The target is chosen once per enable, after maxTimeBeforeLock seconds have passed.
        LockOnTarget = lockAngle > 0f ? FindNewTargetAdvanced() : FindNewTarget();
    }

    protected void Update()
    {
        if (!start)
        {
            return;
        }

        if (LockOnTarget != null)
        {
            // targetSpeed is the target's displacement over the last frame, not a per-second
            // velocity.
            targetSpeed = LockOnTarget.position - oneFrameAgo;
            oneFrameAgo = LockOnTarget.position;

            distanceToTarget = Vector3.Distance(LockOnTarget.position, myTransform.position);
            shellTimeToTarget = distanceToTarget / bulletSpeed;

            // Dividing flight time by deltaTime turns it into a frame count. A target 30 units
            // away with bulletSpeed 60 takes 0.5 s, which at deltaTime 0.02 is 25 frames, so a
            // target moving 0.1 units per frame is led by 2.5 units.
            targetPositionCorrected = LockOnTarget.position + (targetSpeed * (shellTimeToTarget / Time.deltaTime));

            if (heightCorrected)
            {
                // Aims at 3 times the target's height minus twice the missile's, pushing the aim
                // point past the target away from the missile. A target at y 1 and a missile at y
                // 4 give an aim height of -5, so the missile dives.
                targetPositionCorrected.y = 3f * LockOnTarget.position.y - 2f * myTransform.position.y;
            }

            relativePos = targetPositionCorrected - myTransform.position;
            rotation = Quaternion.LookRotation(relativePos);
            // A slerp factor of homingSensitivity times deltaTime turns only part of the way each
            // frame; higher sensitivity turns faster.
            myTransform.rotation = Quaternion.Slerp(myTransform.rotation, rotation, homingSensitivity * Time.deltaTime);

        }
        myTransform.Translate(0, 0, bulletSpeed * Time.deltaTime, Space.Self);

        travelledDistance += Time.deltaTime * bulletSpeed;

        if (travelledDistance > shootDistance)
        {
            Explode(null);
        }
    }

    protected Transform FindNewTarget()
    {
        targetDistance = shootDistance;
        target = null;

        foreach (SearchableCharacter SC in CharacterStats.searhableCharacters)
        {
            // Skips this object itself, characters whose team id equals playerId, and invisible
            // ones.
            if (SC.scTransform == transform) continue;
            if (SC.scTeamId == playerId) continue;
            if (SC.IsInvisible) continue;

            distance = Vector3.Distance(SC.scTransform.position, myTransform.position);
            if (distance < targetDistance)
            {
                targetDistance = distance;
                target = SC.scTransform;
            }
        }

        // targetDistance starts at shootDistance, so only characters strictly closer than that can
        // be returned.
        return targetDistance < shootDistance ? target : null;
    }

    protected Transform FindNewTargetAdvanced()
    {
        targetDistance = shootDistance;
        targetAngle = lockAngle;
        targetPriorityCoeffMax = 99f;
        target = null;
        scTemp.Clear();

        foreach (SearchableCharacter SC in CharacterStats.searhableCharacters)
        {
            if (SC.scTransform == transform) continue;
            if (SC.scTeamId == playerId) continue;
            if (SC.IsInvisible) continue;
            if (Vector3.Distance(SC.scTransform.position, myTransform.position) > shootDistance) continue;
            // Candidates must lie within lockAngle degrees of the missile's nose and pass the
            // line-of-sight ray before they are scored.
            if (Mathf.Abs(Vector3.Angle(myTransform.forward, SC.scTransform.position - myTransform.position)) > lockAngle) continue;
            if (CanSeeTarget(SC.scTransform))
            {
                scTemp.Add(SC);
            }
        }

        if (scTemp.Count == 0) return null;

        foreach (SearchableCharacter SC in scTemp)
        {
            distance = Vector3.Distance(SC.scTransform.position, myTransform.position);
            angle = Vector3.Angle(myTransform.forward, SC.scTransform.position - myTransform.position);
            // Lower scores win, favouring close targets near the nose. With shootDistance 50 and
            // lockAngle 30, one at 10 units and 15 degrees scores 0.2 × 0.5 = 0.1. One at 40 units
            // and 3 degrees scores 0.8 × 0.1 = 0.08 and is chosen.
            targetPriorityCoeff = (distance / shootDistance) * (angle / lockAngle);

            if (targetPriorityCoeff < targetPriorityCoeffMax)
            {
                targetPriorityCoeffMax = targetPriorityCoeff;
                target = SC.scTransform;
            }
        }

        return target;
    }
    protected bool CanSeeTarget(Transform targetTransform)
    {
        rayDirection = targetTransform.position - myTransform.position;
        if (Physics.Raycast(myTransform.position, rayDirection, out hit, shootDistance, layerMaskNoFF))
        {
            // True only when the first thing the ray hits is the target itself, so anything in
            // between blocks the lock.
            if (hit.transform == targetTransform)
            {
                return true;
            }
        }

        return false;
    }
    protected float AngleBetweenVectors(Vector3 vec1, Vector3 vec2)
    {
        // Returns the angle between world forward and the direction from vec1 to vec2.
        return Mathf.Abs(Vector3.Angle(Vector3.forward, vec2 - vec1));
    }

    protected virtual void Explode(Collider otherCol)
    {
        hitEffectPrefab.Spawn(myTransform.position, myTransform.rotation);

        colliders = null;

        colliders = Physics.OverlapSphere(transform.position, explosionRadius, hittableLayerMask);

        maxHits = 5;
        hits = 0;

        if (otherCol != null)
        {
            SetDamage(otherCol, myTransform.position, 1f, false, false, false);
        }

        if (shootDistance >= 15f && reduceDamageWithDistance)
        {
            // Full damage until 60% of shootDistance, then a linear drop floored at 0.1. At 80%
            // travelled the factor is 0.2 / 0.4 = 0.5; at 98% it would be 0.05 and becomes 0.1.
            // Flights with shootDistance under 15 are never reduced.
            if (travelledDistance / shootDistance < 0.6f)
            {
                distanceDamageReduceCoeff = 1f;
            }
            else
            {
                distanceDamageReduceCoeff = (1f - travelledDistance / shootDistance) / 0.4f;
                distanceDamageReduceCoeff = distanceDamageReduceCoeff < 0.1f ? 0.1f : distanceDamageReduceCoeff;
            }
        }
        else
        {
            distanceDamageReduceCoeff = 1f;
        }

        foreach (Collider col in colliders)
        {
            // The directly struck collider already took full damage above and is not hit again.
            if (col == otherCol) continue;

            closestPoint = col.ClosestPointOnBounds(myTransform.position);
            // Uses the nearest point of the collider's bounds, so large colliders touching the
            // blast get close to full damage.
            damageReduceDist = 1f - Vector3.Distance(closestPoint, myTransform.position) / explosionRadius;
            damageReduceDist *= distanceDamageReduceCoeff;
            damageReduceDist = Mathf.Max(0f, damageReduceDist);

            SetDamage(col, myTransform.position, damageReduceDist, false, false, false);

            hits++;
            // Compared after each damage call, so up to six splash colliders are hit.
            if (hits > maxHits) break;
        }

        DisableBullet();
    }

    protected void OnCollisionEnter(Collision collision)
    {
        // Solid collisions within the first 2 units of flight are ignored; triggers use a 1-unit
        // threshold instead.
        if (travelledDistance < 2f)
        {
            return;
        }

        Explode(null);
    }

    protected void OnTriggerEnter(Collider other)
    {
        if (travelledDistance < 1f)
        {
            return;
        }


        otherBullet = other.GetComponent<Bullet>();
        if (otherBullet != null && otherBullet.PlayerId == PlayerId)
        {
            return;
        }

        // A force field stops the missile only when its root NetworkAgent has a TeamId different
        // from this missile's PlayerId; otherwise the missile passes through.
        if (other.GetComponent<ForceField>() != null)
        {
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
        }

        Explode(other);
    }

    protected void OnDisable()
    {
        start = false;
        StopAllCoroutines();
    }
}
