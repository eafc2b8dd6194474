/*
 * Fires an instant hitscan shot: one frame after enabling, it raycasts along the forward axis and
 * stretches a LineRenderer to the hit or to shootDistance. On a hit it spawns a wall or default
 * impact effect and damages a CharacterStats on the hit root. A separate 0.1-second timer recycles
 * the object.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;


public class BulletRifle : Bullet
{
    private LineRenderer lr;
    private RaycastHit rcHit;
    private float lifetime;
    private Quaternion rotation;
    private float maxLifeTime = 0.1f;

    protected override void FindComponents()
    {
        base.FindComponents();
        myTransform = GetComponent<Transform>();
    }

    private void OnEnable()
    {
        // Stops any coroutines still running before starting the new shot.
        StopAllCoroutines();
        lr = GetComponent<LineRenderer>();
        StartCoroutine(wait());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private IEnumerator Shoot()
    {
        lifetime = 0;

        while (lifetime < maxLifeTime)
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        gameObject.Recycle();
    }

    private IEnumerator wait()
    {
        yield return null;
        StartCoroutine(Shoot());
        hit();
    }

    private void hit()
    {
        if (Physics.Raycast(transform.position, myTransform.forward, out rcHit, shootDistance,
            layerMask))
        {
            // The wall effect is used only when the hit layer's single bit equals layerMaskStone
            // exactly and a wall prefab is assigned.
            if ((1 << rcHit.transform.gameObject.layer) == layerMaskStone && hitEffectPrefabWall != null)
            {
                hitEffect = hitEffectPrefabWall;
            }
            else
            {
                hitEffect = hitEffectPrefab;
            }

            lr.SetPosition(1, new Vector3(0, 0, rcHit.distance));
            rotation = Quaternion.LookRotation(rcHit.normal);
            hitEffect.Spawn(rcHit.point,
                rotation);

            characterStats = null;
            characterStats = rcHit.collider.transform.root.GetComponent<CharacterStats>();
            // Hits on a collider tagged ForceField still spawn the effect but deal no damage.
            if (characterStats != null && rcHit.collider.transform.tag != "ForceField")
            {
                characterStats.TakeDamage(damage, rcHit.point, bulletType, playerId);
            }
        }
        else
        {
            lr.SetPosition(1, new Vector3(0, 0, shootDistance));
        }
    }
}
