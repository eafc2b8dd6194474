/*
 * Holds serialized references to a model's transforms, animator and drone helper, and hands each
 * back unchanged through a getter; it does no lookup of its own, so every field stays null until
 * set in the inspector or by code, as the menu demo does for the two camera anchors.
 */
using UnityEngine;

/// <summary>
/// Points at the parts of a character model that other components steer or read.
/// </summary>
public class ComponentFinder : MonoBehaviour
{
	public Transform weaponPlatform;
	public Transform battlePlatform;
	public Transform eyePoint;
	public Transform healthField;
	public Transform forceField;
	public Transform lookControlHorizontal;
	public Transform cameraPosThirdPerson;
	public Transform cameraPosTwinStick;
	public Animator humanAnimControl;
	public DroneFormationHelper droneFormationHelper;

	public Transform LookControlHorizontal { get { return lookControlHorizontal; } }

	public Transform WeaponPlatform() { return weaponPlatform; }

	public Transform BattlePlatform() { return battlePlatform; }

	public Transform EyePoint() { return eyePoint; }

	public Transform HealthField() { return healthField; }

	public Transform ForceField() { return forceField; }

	public Animator HumanAnimControl() { return humanAnimControl; }

	public DroneFormationHelper DroneFormationHelper() { return droneFormationHelper; }
}
