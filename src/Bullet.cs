using UnityEngine;

/// <summary>
/// Base of every bullet and field: the damage settings, the owner's team and the one rule by which
/// a hit damages a character or a force field.
/// </summary>
public class Bullet : MonoBehaviour
{
    public enum BulletType
    {
        Ballistic,
        Energy,
        Explosive,
        Laser,
        Melee
    }

    public enum BulletSpecialEffect
    {
        None,
        Frost,
        Fire,
        Healing
    }

    public delegate void BulletCameraShake(Vector3 position, float coeff);
    public static event BulletCameraShake OnCameraShake;

    public GameObject hitEffectPrefab;
    public GameObject hitEffectPrefabWall;
    public BulletType bulletType;
    public float damage;
    public float bulletSpeed;
    public float shootDistance;
    public bool reduceDamageWithDistance;

    [Space(10)]
    public BulletSpecialEffect specialEffect;
    public float specialEffectPower;
    public float specialEffectTime;

    protected Transform myTransform;
    protected GameObject hitEffect;
    protected int layerMask = 1 << 0 | 1 << 8 | 1 << 9 | 1 << 11 | 1 << 12 | 1 << 14 | 1 << 21 | 1 << 22;
    protected int layerMaskNoFF = 1 << 0 | 1 << 8 | 1 << 9 | 1 << 11 | 1 << 12 | 1 << 14;
    protected int layerMaskStone = 1 << 8;
    protected float distanceDamageReduceCoeff = 1f;
    protected ulong playerId;
    protected bool enemyHitted;
    protected bool isHittable;
    protected Bullet otherBullet;
    protected CharacterStats characterStats;
    protected NetworkAgent networkAgent;
    protected SpecialBulletEffectApplyer specialBulletEffectApplyer;

    private ForceField forceField;

    /// <summary>
    /// The owner's team, which the bullet never damages.
    /// </summary>
    public ulong PlayerId { get { return playerId; } }

    private void Awake()
    {
        FindComponents();
        CreatePool();
    }

    /// <summary>
    /// -999 keeps the prefab's range.
    /// </summary>
    public void SetBullet(ulong _playerId, float _shootDistance)
    {
        playerId = _playerId;
        if (_shootDistance != -999f)
        {
            shootDistance = _shootDistance;
        }
    }

    protected virtual void FindComponents()
    {
        myTransform = transform;
    }

    protected virtual void CreatePool()
    {
        if (hitEffectPrefab != null)
        {
            hitEffectPrefab.CreatePool(10);
        }
    }

    protected virtual void DisableBullet()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Deals damage times damageCoeff to the target's character, or to the force field the target
    /// is, unless it belongs to the owner's team (or hitAllies is set). Returns whether an enemy
    /// was hit; passForceFields makes shields neither stop nor count the hit.
    /// </summary>
    protected bool SetDamage(Collider target, Vector3 hitPoint, float damageCoeff, bool showHitEffect, bool hitAllies, bool passForceFields)
    {
        enemyHitted = false;
        forceField = target.GetComponent<ForceField>();
        if (passForceFields && forceField != null)
        {
            return false;
        }

        if (showHitEffect && hitEffectPrefab != null)
        {
            hitEffectPrefab.Spawn(hitPoint, myTransform.rotation);
        }

        networkAgent = target.transform.root.GetComponent<NetworkAgent>();
        if (!hitAllies && networkAgent != null && networkAgent.TeamId == playerId)
        {
            return false;
        }

        if (forceField != null)
        {
            forceField.RecieveDamage(damage * damageCoeff);
        }
        else
        {
            characterStats = target.transform.root.GetComponent<CharacterStats>();
            if (characterStats == null)
            {
                return false;
            }

            characterStats.TakeDamage(damage * damageCoeff, hitPoint, bulletType, playerId);

            if (specialEffect != BulletSpecialEffect.None)
            {
                specialBulletEffectApplyer = characterStats.GetComponent<SpecialBulletEffectApplyer>();
                if (specialBulletEffectApplyer != null)
                {
                    specialBulletEffectApplyer.ApplyEffect(specialEffect, specialEffectPower, specialEffectTime, playerId);
                }
            }
        }

        enemyHitted = true;
        return true;
    }
}
