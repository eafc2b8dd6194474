using UnityEngine;

/// <summary>
/// The owner of a character's abilities, as handed to ShooterSpecial.Initialize.
/// </summary>
public class AbilitiesManager : MonoBehaviour
{
}
