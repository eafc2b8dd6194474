using UnityEngine;

/// <summary>
/// Holds a character's guns by number (for the player the number of a WeaponType slot); one is
/// active and shown at a time and fires while fire is on. Special weapons are the ShooterSpecial
/// children, found by the number in their name.
/// </summary>
public class WeaponManager : MonoBehaviour
{
    public enum WeaponType
    {
        Primary,
        Energy,
        Explosive,
        Special,
        Drone
    }

    public Transform gunSocket;
    public Shooter[] weapons;
    public int primaryWeaponNum = 0;
    public int energyWeaponNum = 1;

    private int activeWeaponNum;
    private bool fire;

    public int ActiveWeaponNum { get { return activeWeaponNum; } }

    public float ShellSpeed { get { return weapons[activeWeaponNum].getBulletSpeed(); } }

    public void InitializePlayerWeaponManager(bool localControl, bool isPlayer, bool droneLocallyControlled)
    {
        WeaponChange(primaryWeaponNum);
    }

    /// <summary>
    /// A number without a gun leaves the active one.
    /// </summary>
    public void WeaponChange(int weaponNum)
    {
        if (weaponNum >= weapons.Length)
        {
            return;
        }

        weapons[activeWeaponNum].StopFire();
        for (int i = 0; i < weapons.Length; i++)
        {
            weapons[i].gameObject.SetActive(i == weaponNum);
        }
        activeWeaponNum = weaponNum;

        if (fire)
        {
            weapons[activeWeaponNum].StartFire();
        }
    }

    public void StartFire(bool _fire)
    {
        fire = _fire;
        if (fire)
        {
            weapons[activeWeaponNum].StartFire();
        }
        else
        {
            weapons[activeWeaponNum].StopFire();
        }
    }

    public void IncreaseAmmoCount(float _coeff)
    {
        for (int i = 0; i < weapons.Length; i++)
        {
            weapons[i].IncreaseMaxAmmo(_coeff);
        }
    }

    public void RecieveAmmoBonus(WeaponType weaponType, bool fromBonus)
    {
        weapons[(int)weaponType].RecieveAmmo();
    }

    public void RecieveSpecialBonusAmmo(int specialNum, bool fromBonus)
    {
        foreach (ShooterSpecial _special in GetComponentsInChildren<ShooterSpecial>(true))
        {
            if (_special.GetMyNum() == specialNum)
            {
                _special.RecieveBonusAmmo();
            }
        }
    }

    public void ChangeShooterSpecialCooldown(int specialNum, float _coeff)
    {
        foreach (ShooterSpecial _special in GetComponentsInChildren<ShooterSpecial>(true))
        {
            if (_special.GetMyNum() == specialNum)
            {
                _special.ChangeRegenCooldownTime(_coeff);
            }
        }
    }
}
