using UnityEngine;

/// <summary>
/// A melee weapon that ShooterSpecialMelee spawns: its model, swing timing, cooldown and sound.
/// Its children hold the special Shooters that deliver the hit.
/// </summary>
public class ShooterMelee : MonoBehaviour
{
    public GameObject meleeWeaponModel;
    public int animationIndex;
    public float maxActionTime = 1f;
    public float hitTime = 0.5f;
    public float meleeCooldownTime = 3f;
    public AudioClip whooshSound;
}
