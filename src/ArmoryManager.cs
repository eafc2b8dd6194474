using UnityEngine;

/// <summary>
/// The armory's PlayerPrefs keys: unlock flags (a prefix plus the item's id, 1 when unlocked) and the
/// live loadout (the unsuffixed keys; EquipmentSetManager keeps three sets under them).
/// </summary>
public class ArmoryManager : MonoBehaviour
{
    public static string plUnl = "plUnl";
    public static string drUnl = "drUnl";
    public static string wpUnl = "wpUnl";
    public static string mwUnl = "mwUnl";
    public static string mtUnl = "mtUnl";
    public static string peUnl = "peUnl";

    public static string actSetKey = "actSet";
    public static string primaryWeaponKey = "primaryWeapon";
    public static string explosiveWeaponKey = "explosiveWeapon";
    public static string energyWeaponKey = "energyWeapon";
    public static string meleeWeaponKey = "meleeWeapon";
    public static string droneKey = "drone";
    public static string playerKey = "player";
    public static string matSetKey = "matSet";
    public static string perkKey = "perk";

    public delegate void SelectWeaponEvent(int weaponNum);
    public static event SelectWeaponEvent OnSelectWeaponEvent;

    // Set once the armory screen has been shown.
    public bool initialized;

    /// <summary>
    /// Shows the menu tank's primary weapon again, once the armory has been opened.
    /// </summary>
    public void ReselectItem()
    {
        if (initialized && OnSelectWeaponEvent != null)
            OnSelectWeaponEvent((int)WeaponManager.WeaponType.Primary);
    }
}
