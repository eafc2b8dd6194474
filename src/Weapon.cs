/// <summary>
/// Weapon ids, which are also the numbers of their unlock keys (ArmoryManager.wpUnl + id). The start
/// weapons are 0, 20 and 30 (MenuManager.UnlockStartContent, EquipmentSetManager's defaults).
/// </summary>
public class Weapon
{
    public enum WeaponType
    {
        FireRifle = 1,
        CutTheRopeWeapon = 31
    }
}
