using UnityEngine;

/// <summary>
/// A gun: while it fires it spawns its bullet prefab from the pool at the muzzle once per
/// cooldownTime and hands the bullet its owner's team. StartFire shoots at once when the gun is
/// ready, so a start and stop in one frame give a single shot.
/// </summary>
public class Shooter : MonoBehaviour
{
    public GameObject bulletPrefab;
    public Transform muzzle;
    public float cooldownTime = 0.2f;
    public int maxAmmo; // 0 means unlimited
    public bool specialWeapon;

    private int ammo;
    private bool fire;
    private float cooldownTimePassed;
    private GameObject bulletGo;
    private Bullet bullet;
    private NetworkAgent networkAgent;

    private void Awake()
    {
        ReInitialize();
        ammo = maxAmmo;
        cooldownTimePassed = cooldownTime;
    }

    private void Update()
    {
        cooldownTimePassed += Time.deltaTime;
        if (fire)
        {
            Shoot();
        }
    }

    /// <summary>
    /// Finds the owner again, for a gun that was spawned into another character.
    /// </summary>
    public void ReInitialize()
    {
        networkAgent = transform.root.GetComponent<NetworkAgent>();
        if (muzzle == null)
        {
            muzzle = transform;
        }
    }

    public void StartFire()
    {
        fire = true;
        Shoot();
    }

    public void StopFire()
    {
        fire = false;
    }

    public void ResetWeaponCooldown()
    {
        cooldownTimePassed = cooldownTime;
    }

    /// <summary>
    /// 0 for hitscan bullets and for the old bullets, which have no Bullet component.
    /// </summary>
    public float getBulletSpeed()
    {
        bullet = bulletPrefab.GetComponent<Bullet>();
        return bullet != null ? bullet.bulletSpeed : 0f;
    }

    public void RecieveAmmo()
    {
        ammo = maxAmmo;
    }

    public void IncreaseMaxAmmo(float _coeff)
    {
        maxAmmo = (int)Mathf.Ceil(maxAmmo * (1f + _coeff));
        ammo = maxAmmo;
    }

    private void Shoot()
    {
        if (cooldownTimePassed < cooldownTime)
        {
            return;
        }
        if (maxAmmo > 0)
        {
            if (ammo <= 0)
            {
                return;
            }
            ammo--;
        }
        cooldownTimePassed = 0f;

        bulletGo = bulletPrefab.Spawn(muzzle.position, muzzle.rotation);
        bullet = bulletGo.GetComponent<Bullet>();
        // The team is the one the owner fights for (a hacked drone's is its hacker's); guns without
        // a NetworkAgent are the older enemies, team 777.
        if (bullet != null)
        {
            bullet.SetBullet(networkAgent != null ? networkAgent.TeamIdAi : 777, -999f);
        }
    }
}
