/*
 * Menu variant of the follow camera that reuses the inherited player search and mode setup but
 * places itself differently. Armory mode pins the camera to a fixed transform. Otherwise, third
 * person eases toward the follow point, and twin-stick mode puts the camera at a fixed offset and
 * rotation from the player.
 */
using UnityEngine;

public class CameraMenu : CameraFollow
{
    public Transform armoryCameraPosition;
    public Vector3 menuCamOffset;
    public Vector3 menuCamRotationAngles;
    private Quaternion menuCamRotation;
    private bool armoryMode;
    protected override void SetOffsets()
    {
        base.SetOffsets();
        // Replaces the -12 twin-stick distance with -8 before SetCameraMode uses it;
        // twinStickOffsetStart and twinStickOffsetTemp keep the values OnEnable computed from -12.
        twinStickOffset = offsetPlatform + new Vector3(0, 0, -8);
        menuCamRotation = Quaternion.Euler(menuCamRotationAngles);
    }
    void Update()
    {
        if (armoryMode)
        {
            myTransform.position = armoryCameraPosition.position;
            myTransform.rotation = armoryCameraPosition.rotation;
        }
        else if (target != null)
        {
            if (SettingsManager.enableThirdPersonMode)
            {
				// Uses a fixed rate of 10 instead of the inherited follow speeds, and applies no
				// shake or joystick offset.
				myTransform.position = Vector3.Slerp(myTransform.position, target.position, Time.deltaTime * 10);
				myTransform.rotation = Quaternion.Slerp(myTransform.rotation, target.rotation, Time.deltaTime * 10);
			}
            else
            {
				// In twin-stick mode the camera tracks the player exactly each frame, without
				// smoothing.
				myTransform.position = targetPlayer.position + menuCamOffset;
				myTransform.rotation = menuCamRotation;
			}
			
        }
        else if (!cooldown)
        {
            StartCoroutine(FindPlayer());
        }
    }
    /// <summary>
    /// Applies the same placement as Update once, at once and without smoothing, so changing mode
    /// shows no lag.
    /// </summary>
    public void ActivateArmoryCameraMode(bool activate)
    {
        armoryMode = activate;
        if (armoryMode)
        {
            myTransform.position = armoryCameraPosition.position;
            myTransform.rotation = armoryCameraPosition.rotation;
        }
        else if (target != null)
        {
            if (SettingsManager.enableThirdPersonMode)
            {
                myTransform.position = target.position;
                myTransform.rotation = target.rotation;
            }
            else
            {
                myTransform.position = targetPlayer.position + menuCamOffset;
                myTransform.rotation = menuCamRotation;
            }
        }
        else if (!cooldown)
        {
            StartCoroutine(FindPlayer());
        }
    }
}
