/*
 * Flies a projectile straight ahead and, when homingSensitivity is nonzero, locks onto one enemy
 * one frame after being enabled, then steers toward a predicted lead point on it. Candidates come
 * from the shared CharacterStats.searhableCharacters list, skipping this transform and anything on
 * the playerId team. A positive lockAngle adds a forward-cone test and a line-of-sight test to the
 * search. The lock is picked once per enable, and the bullet is disabled after travelling
 * shootDistance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BulletSmart : BulletSlow
{

    public float homingSensitivity;
    public bool heightCorrected;
    public float lockAngle;
    bool changeDirectionCooldown;
    Transform LockOnTarget;
    Transform target;

    Quaternion rotation;
    Vector3 oneFrameAgo;
    Vector3 targetPositionCorrected;
    Vector3 targetSpeed;
    Vector3 rayDirection;

    float distanceToTarget, shellTimeToTarget, distance, damageReduceDist, targetDistance;

    int hittableLayerMask = 22528;

    List<SearchableCharacter> visibleCharacters = new List<SearchableCharacter>();

    Collider[] colliders;
    int maxHits, hits;
    RaycastHit hit;

    ParticleSystem.EmissionModule em;

    /// <summary>
    /// Resets per-shot state on each enable, including dropping any old lock. With
    /// destroyWithDelay, the renderer, collider and particle emission are switched back on.
    /// </summary>
    void OnEnable()
    {
        if (myTrailRenderer != null)
        {
            myTrailRenderer.Clear();
        }

        LockOnTarget = null;
        start = true;
        collided = false;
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
        if (homingSensitivity != 0f)
        {
            StartCoroutine(WaitForLock());
        }
    }

    /// <summary>
    /// Waits one frame before searching, so the lock is taken one frame later than OnEnable.
    /// </summary>
    IEnumerator WaitForLock() {
        yield return 0;
        LockOnTarget = (lockAngle > 0f)? FindNewTargetAdvanced():FindNewTarget();
    }

    void Update()
    {
        if (!start)
        {
            return;
        }

        // Lead prediction: targetSpeed is the target's movement over the last frame, and
        // shellTimeToTarget divided by deltaTime turns flight time into frames; the offset is then
        // tripled. E.g. 20 units away at bulletSpeed 40 is 0.5 s, which at deltaTime 0.02 is 25
        // frames, so a target moving 0.1 per frame is led by 0.1 × 25 × 3 = 7.5 units.
        if (LockOnTarget != null)
        {
            targetSpeed = LockOnTarget.position - oneFrameAgo;
            oneFrameAgo = LockOnTarget.position;
            distanceToTarget = Vector3.Distance(LockOnTarget.position, myTransform.position);
            shellTimeToTarget = distanceToTarget / bulletSpeed;
            targetPositionCorrected = LockOnTarget.position + targetSpeed * (shellTimeToTarget / Time.deltaTime) * 3f;
            if (heightCorrected)
            {
                // Replaces the predicted height with the target's height pushed away from the
                // bullet's by twice the difference: target y 1 and bullet y 2 give 3 − 4 = −1.
                targetPositionCorrected.y = 3 * LockOnTarget.position.y - 2 * myTransform.position.y;
            }
            
            relativePos = targetPositionCorrected - myTransform.position;
            rotation = Quaternion.LookRotation(relativePos);
            // Turns only part of the way each frame, by homingSensitivity × deltaTime, so a higher
            // sensitivity gives tighter turns.
            myTransform.rotation = Quaternion.Slerp(myTransform.rotation, rotation, homingSensitivity * Time.deltaTime);


        }

        myTransform.Translate(0, 0, bulletSpeed * Time.deltaTime, Space.Self);
        travelledDistance += Time.deltaTime * bulletSpeed;
        if (travelledDistance > shootDistance)
        {
            DisableBullet();
        }

    }


	/// <summary>
	/// Returns the nearest enemy strictly closer than shootDistance, or null when there is none.
	/// </summary>
	Transform FindNewTarget() {
        targetDistance = shootDistance;
		target = null;
		foreach (SearchableCharacter sc in CharacterStats.searhableCharacters) {
            if (sc.scTransform == transform) {
                continue;
            }
            if (sc.scTeamId == playerId) {
                continue;
            }
            distance = Vector3.Distance(sc.scTransform.position, myTransform.position);
            if (distance < targetDistance) {
				targetDistance = distance;
                target = sc.scTransform;
			}
		}

        return (targetDistance < shootDistance)?target:null;

	}

    /// <summary>
    /// Collects enemies within shootDistance, within lockAngle degrees of the bullet's forward
    /// direction and visible by raycast, then returns the nearest of them. Returns null when none
    /// pass. The list is reused across calls, hence the Clear.
    /// </summary>
    Transform FindNewTargetAdvanced()
    {
        targetDistance = shootDistance;
        target = null;

        visibleCharacters.Clear();

        foreach (SearchableCharacter sc in CharacterStats.searhableCharacters)
        {
            if (sc.scTransform == transform)
            {
                continue;
            }
            if (sc.scTeamId == playerId)
            {
                continue;
            }

            if (Vector3.Distance(sc.scTransform.position, myTransform.position) > shootDistance)
            {
                continue;
            }

            if (Mathf.Abs(Vector3.Angle(myTransform.forward, sc.scTransform.position - myTransform.position)) > lockAngle)
            {
                continue;
            }

            if (CanSeeTarget(sc.scTransform))
            {
                visibleCharacters.Add(sc);
            }
        }

        if (visibleCharacters.Count == 0)
        {
            return null;
        }

        foreach (SearchableCharacter sc in visibleCharacters)
        {
            distance = Vector3.Distance(sc.scTransform.position, myTransform.position);
            if (distance < targetDistance)
            {
                targetDistance = distance;
                target = sc.scTransform;
            }
        }


        return target;

    }

    /// <summary>
    /// Returns true only when the first collider hit by a ray of at most 50 units on
    /// hittableLayerMask is the target's own transform. Anything in between, or a target beyond 50
    /// units, gives false.
    /// </summary>
    bool CanSeeTarget(Transform targetTransform)
    {
        rayDirection = targetTransform.position - myTransform.position;
        if (Physics.Raycast(myTransform.position, rayDirection, out hit, 50f, hittableLayerMask))
        {
            if (hit.transform == targetTransform)
            {
                return true;
            }
        }

        return false;
    }

    float AngleBetweenVectors(Vector3 vec1, Vector3 vec2) {

        return Mathf.Abs(Vector3.Angle(Vector3.forward, vec2-vec1));

    }

}
