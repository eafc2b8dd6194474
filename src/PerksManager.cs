/*
 * Applies one perk to this character, taken from the index stored in PlayerPrefs under
 * ArmoryManager.perkKey. The perk goes through the shield, the weapon manager or the character
 * stats. Initialize reads the shield from the NetworkAgent, which ForceFieldNetworked fills in its
 * Awake, so the shield must be registered by then.
 */
using UnityEngine;

public class PerksManager : MonoBehaviour
{
    /// <summary>
    /// Stored perks are saved as these enum positions, so reordering the entries changes what each
    /// saved value means.
    /// </summary>
    public enum PerkType
    {
        None,
        ForceFieldTimeBonus,
        ExtraAmmo, 
        LaserProtection,
        ExplosiveProtection,
        HeavyArmor,
        DroneCooldown,
        AbilityCooldown
    }

    [SerializeField]
    private PerkType perkType;

    [Space(10)]
    private NetworkAgent networkAgent;
    private ForceFieldNetworked forceFieldNetworked;
    private CharacterStats characterStats;
    private WeaponManager weaponManager;
    private bool perksApplyed;


    public void Initialize()
    {
        int perkTypeInt = PlayerPrefs.GetInt(ArmoryManager.perkKey, 0);
        // An int matching no entry falls to the default case and applies nothing.
        perkType = (PerkType)perkTypeInt;

        networkAgent = GetComponent<NetworkAgent>();
        forceFieldNetworked = networkAgent.ForceFieldNetworked;
        characterStats = GetComponent<CharacterStats>();
        weaponManager = GetComponent<WeaponManager>();

        ApplyPerk();
    }

    private void ApplyPerk()
    {
        // Guards against applying the perk twice if Initialize runs again.
        if (perksApplyed)
        {
            return;
        }

        switch (perkType)
        {
            case PerkType.None:
                break;

            case PerkType.ForceFieldTimeBonus:
                forceFieldNetworked.IncreaseMaxLifetime(0.5f);
                break;

            case PerkType.ExtraAmmo:
                weaponManager.IncreaseAmmoCount(0.25f);
                break;

            case PerkType.LaserProtection:
                characterStats.SetArmorCoeff(Bullet.BulletType.Laser, 0.3f);
                break;

            case PerkType.ExplosiveProtection:
                characterStats.SetArmorCoeff(Bullet.BulletType.Explosive, 0.3f);
                break;

            case PerkType.HeavyArmor:
                // This overload takes no bullet type, unlike the two protection perks above.
                characterStats.SetArmorCoeff(0.1f);
                break;

            case PerkType.DroneCooldown:
                // Both cooldown perks lower a shooter slot's special cooldown by 0.2, slot 1 here
                // and slot 2 below.
                weaponManager.ChangeShooterSpecialCooldown(1, -0.2f);
                break;

            case PerkType.AbilityCooldown:
                weaponManager.ChangeShooterSpecialCooldown(2, -0.2f);
                break;

            default:
                break;
        }

        perksApplyed = true;
    }
}
