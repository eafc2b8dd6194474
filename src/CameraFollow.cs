/*
 * Moves the camera each frame toward a follow point on the player's character, adding a random
 * shake offset and, in twin-stick mode, a joystick offset. Spawn events hand the player over
 * through SetTarget. When no target exists, Update starts FindPlayer, which waits briefly and then
 * picks the owner's player or the first usable player character. SetCameraMode chooses the
 * third-person or twin-stick follow point and sets shake strength, shadow distance and listener
 * position. Static events drive shakes, the wave zoom and mode switches; they are subscribed in
 * OnEnable and removed in OnDisable.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CameraFollow : MonoBehaviour
{
    private Transform audioListenerTransform;

    protected Vector3 offsetPlatform = new Vector3(0, 0, 0);
    public Vector3 joystickPosition;
    protected float joystickMaxOffset;
    protected float cameraFollowSpeed;
    protected float distanceTemp = 8;
    protected float multiplier;
    /// <summary>
    /// Follow speeds used by Update: 25 for third-person or distant follow, and 5 as the value the
    /// speed eases toward when the twin-stick camera is within 5 units of its target.
    /// </summary>
    protected float cameraFollowSpeedTP = 25;
    protected float cameraFollowSpeedTS = 5;
    protected float angle = 30;
    protected float distance = 12.5f;
    protected float angleTemp = 45;
    protected float startY;
    protected Transform target;
    [SerializeField]
    private bool thirdPersonMode = true;
    protected Transform playerSpawnerTransform;
    protected float maxShakeForce = 100;
    protected Vector3 curPos;
    protected Vector3 newPos;
    protected Vector3 offset, offsetStart, offsetTemp;
    protected Vector3 twinStickOffset;
    protected Vector3 twinStickOffsetStart;
    protected Vector3 twinStickOffsetTemp;
    protected Vector3 offsetJoystick;
    protected float elapsedTime;
    /// <summary>
    /// Set while FindPlayer runs, so Update starts at most one search at a time.
    /// </summary>
    protected bool cooldown;
    protected Vector3 offsetShake = Vector3.zero;
    /// <summary>
    /// Set while a shake runs; shakes requested meanwhile are dropped, not queued.
    /// </summary>
    protected bool isShaking;
    protected float shakeForce;
    protected int shakeCount;
    protected ulong myOwnerId;
    protected float shakeTime = 0.14f;
    protected float shakeElapsedTime;
    /// <summary>
    /// Shake force falls linearly from maxShakeForce at the epicenter to zero at this many units
    /// away.
    /// </summary>
    protected float maxShakeDistance = 25;
    protected float shakeDistance;
    protected Quaternion startRotation;
    protected Transform myTransform;
    protected Transform etalonYTransform;
    /// <summary>
    /// True while CameraIn animates offset, so FindPlayer leaves offset alone.
    /// </summary>
    private bool closeCorRunning;
    private Transform targetTemp;
    private PlayerSpawner playerSpawner;
    private Collider col;
    protected Coroutine cameraInCor;
    protected Coroutine findPlayerCor;
    protected Transform targetPlayer;
    private float shakePower;
    private float camDistance;

    private void OnEnable()
    {
        playerSpawnerTransform = ObjectFinder.GetPlayerSpawner().transform;
        playerSpawner = ObjectFinder.GetPlayerSpawner();
        joystickMaxOffset = 2.5f;
        audioListenerTransform = GetComponentInChildren<AudioListener>().transform;

        // Screens narrower than 3:2 outside the menu scene push the twin-stick offset 2 units
        // further back and reduce joystick look-ahead; for example, 4:3 gives 1.33, which is below
        // 1.5.
        if ((float)Screen.width / (float)Screen.height < 1.5f)
        {
            if (SceneManager.GetActiveScene().name != "menu")
            {
                offsetPlatform = new Vector3(0, 0, -2);
                joystickMaxOffset = 2f;
            }
        }
        // With offsetPlatform at zero this gives (0,0,-12) for the offset and its start value and
        // (0,0,-7) for the temp value; on a narrow screen the offset is (0,0,-14) and the temp
        // value (0,0,-9).
        twinStickOffset = offsetPlatform + new Vector3(0, 0, -12);
        twinStickOffsetStart = twinStickOffset;
        twinStickOffsetTemp = twinStickOffset + new Vector3(0, 0, 5);

        offsetShake = Vector3.zero;
        myTransform = GetComponent<Transform>();
        PlayerSpawner.OnDisplayNewWawe += NewWaweHandler;
        HitEffect.OnExplosionCameraShake += CameraShake;
        CharacterStats.OnHitCameraShake += CameraShake;
        Bullet.OnCameraShake += CameraShake;
        PlayerSpawner.OnPlayerSpawnedCam += SetTarget;
        SettingsManager.OnThirdPersonModeChange += SetThirdPersonMode;
        thirdPersonMode = SettingsManager.enableThirdPersonMode;
        // Called last so that a subclass override can replace the offsets computed above.
        SetOffsets();
    }
    protected virtual void SetOffsets()
    {
    }

    protected IEnumerator FindStartY()
    {
        yield return null;
        startY = etalonYTransform.position.y;
    }

    void Update()
    {
        if (target != null)
        {
            camDistance = Vector3.Distance(target.position, myTransform.position);
            // Within 5 units in twin-stick mode the speed eases toward 5 at a rate scaled by frame
            // time; otherwise it snaps back to 25.
            if (!thirdPersonMode && camDistance < 5)
            {
                cameraFollowSpeed = Mathf.Lerp(cameraFollowSpeed, cameraFollowSpeedTS, Time.deltaTime);
            }
            else
            {
                cameraFollowSpeed = cameraFollowSpeedTP;
            }
            if (!thirdPersonMode)
            {
                // Full deflection (1,0,0) with a maximum of 2.5 shifts the camera 2.5 units. In
                // third person, offsetJoystick stays at the zero that SetCameraMode gave it.
                offsetJoystick = joystickPosition * joystickMaxOffset;
            }
            newPos = target.position + offsetShake + offsetJoystick;
            // The interpolation factor is frame time times speed, so at speed 25 and 0.02 s per
            // frame the camera covers half the remaining gap each frame; Slerp clamps factors
            // above 1.
            myTransform.position = Vector3.Slerp(myTransform.position, newPos, Time.deltaTime * cameraFollowSpeed);
            myTransform.rotation = Quaternion.Slerp(myTransform.rotation, target.rotation, Time.deltaTime * cameraFollowSpeed);
        }
        else if (!cooldown)
        {
            // With no target, any running wave zoom is cancelled and its offset cleared before a
            // search starts.
            if (cameraInCor != null)
            {
                StopCoroutine(cameraInCor);
                offset = Vector3.zero;
            }
            findPlayerCor = StartCoroutine(FindPlayer());
        }
    }

    /// <summary>
    /// Handles the spawn event by taking the new player directly, clearing cooldown and cancelling
    /// any pending search so that the search cannot overwrite this target.
    /// </summary>
    void SetTarget(Transform newTarget,ulong ownerId)
    {
        targetPlayer = newTarget;
        myOwnerId = ownerId;
        cooldown = false;
        SetCameraMode();
        if (findPlayerCor != null)
        {
            StopCoroutine(findPlayerCor);
        }
    }

    protected IEnumerator FindPlayer()
    {
        cooldown = true;
        // Real time is used so the 0.3 s pause still ends when Time.timeScale is zero.
        float pauseEndTime = Time.realtimeSinceStartup + 0.3f;
        while (Time.realtimeSinceStartup < pauseEndTime)
        {
            yield return null;
        }
        // Any exception, such as a found object lacking ComponentFinder, is swallowed. Cooldown is
        // still cleared, so Update retries on the next frame while target stays null.
        try
        {
            if (playerSpawner.OwnerPlayer != null)
            {
                targetPlayer = playerSpawner.OwnerPlayer.transform;
                if (!closeCorRunning)
                {
                    offset = offsetStart;
                }
            }
            else
            {
                targetPlayer = FindProtectableTarget();
                if (!closeCorRunning)
                {
                    offset = offsetStart;
                }
            }
            SetCameraMode();
        }
        catch
        {
        }
        cooldown = false;
    }

    void SetCameraMode()
    {
        // Does nothing when no player was found, which leaves target null so that Update keeps
        // searching.
        if (targetPlayer != null)
        {
            if (SettingsManager.enableThirdPersonMode) //third person cam
            {

                target = targetPlayer.GetComponent<ComponentFinder>().cameraPosThirdPerson;
                offset = Vector3.zero;
                offsetJoystick = Vector3.zero;
                // Third person uses half the shake amplitude of twin-stick mode and cancels the
                // wave zoom.
                shakePower = 0.5f;
                if (cameraInCor != null)
                {
                    StopCoroutine(cameraInCor);
                }
                QualitySettings.shadowDistance = 15; //optimization
                audioListenerTransform.localPosition = new Vector3(0, 5f, 2f);
            }
            else //twin stick cam
            {
                target = targetPlayer.GetComponent<ComponentFinder>().cameraPosTwinStick;
                offset = twinStickOffset;
                // The follow point sits at the offset inside its parent, and the parent is pitched
                // 60 degrees. A (0,0,-12) offset therefore ends about 10.4 units up and 6 units
                // back, looking down at the player.
                target.localPosition = offset;
                target.parent.rotation = Quaternion.Euler(60, 0, 0);
                shakePower = 1;
                QualitySettings.shadowDistance = 25;
                audioListenerTransform.localPosition = new Vector3(0, 3f, 5.5f);
            }
        }
    }

    /// <summary>
    /// Returns the first player-flagged searchable character whose capsule collider is enabled, or
    /// whose sphere collider is enabled when it has no capsule. A character with neither collider
    /// also qualifies, and null is returned when nothing matches.
    /// </summary>
    private Transform FindProtectableTarget()
    {
        targetTemp = null;
        foreach (SearchableCharacter item in CharacterStats.searhableCharacters)
        {
            if (!item.scIsPlayer)
            {
                continue;
            }
            col = item.GetComponent<CapsuleCollider>();
            if (col == null)
            {
                col = item.GetComponent<SphereCollider>();
            }
            if (col != null)
            {
                if (!col.enabled)
                {
                    continue;
                }
            }


            targetTemp = item.scTransform;
            break;
        }
        return targetTemp;
    }

    private void NewWaweHandler(float pauseTime, int waveNum, int maxWaweNum, bool bossWave)
    {
        // The zoom spans the wave's pause time, and the handle is kept so that a later search or
        // mode change can stop it.
        cameraInCor = StartCoroutine(CameraIn(pauseTime));
    }


    private void SetThirdPersonMode(bool _activate)
    {
        thirdPersonMode = _activate;
        // Only a switch to third person cancels a running zoom, and it resets offset to the
        // twin-stick start value.
        if (cameraInCor != null)
        {
            if (thirdPersonMode)
            {
                StopCoroutine(cameraInCor);
                offset = twinStickOffsetStart;
            }
        }
        SetCameraMode();
    }

    private void CameraShake(Vector3 shakeEpicenter, float shakePowerCoeff)
    {
        if (target == null)
        {
            return;
        }

        // An epicenter 10 units away gives 100 × (1 − 10/25) = 60 before the coefficient is
        // applied; at 25 units or more the force is zero.
        shakeDistance = (shakeEpicenter - target.transform.position).magnitude;
        shakeForce = shakeDistance > maxShakeDistance ? 0 : maxShakeForce * (1 - shakeDistance / maxShakeDistance);
        shakeForce = shakeForce * shakePowerCoeff;
        CameraShake(shakeForce);
    }

    private void CameraShake(float shakeForce)
    {
        // The 0.75 factor turns a force of 60 into 45.
        StartCoroutine(CameraShakeCour(shakeForce * 0.75f));
    }

    private IEnumerator CameraShakeCour(float shakeForceCalculated)
    {
        if (!isShaking)
        {
            isShaking = true;

            // The step count is force/10 truncated and clamped to 2–7, and the loop runs one time
            // fewer; a force of 45 gives 4, so three steps. Each step holds a random direction for
            // about 0.14 s with a size of shakePower × force / (25 × step), which is 1.8, 0.9 and
            // 0.6 at power 1.
            shakeCount = (int)(shakeForceCalculated / 10);
            shakeCount = shakeCount < 2 ? 2 : shakeCount;
            shakeCount = shakeCount > 7 ? 7 : shakeCount;
            for (int i = 1; i < shakeCount; i++)
            {
                shakeElapsedTime = 0;
                offsetShake = shakePower * UnityEngine.Random.onUnitSphere * (shakeForceCalculated / (25 * i));
                while (shakeElapsedTime < shakeTime)
                {
                    shakeElapsedTime += Time.deltaTime;
                    yield return null;
                }
            }
            offsetShake = Vector3.zero;
            isShaking = false;
        }
    }

    private IEnumerator CameraIn(float cameraInTime)
    {
        closeCorRunning = true;
        // The pause is split into three equal parts: zoom from offsetStart to offsetTemp, hold,
        // then zoom back. A 3 s pause gives 1 s for each part.
        float partTime = cameraInTime / 3;
        elapsedTime = 0;
        while (elapsedTime < partTime)
        {
            offset = Vector3.Lerp(offsetStart, offsetTemp, elapsedTime / partTime);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        elapsedTime = 0;
        while (elapsedTime < partTime)
        {
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        elapsedTime = 0;
        while (elapsedTime < partTime)
        {
            offset = Vector3.Lerp(offsetTemp, offsetStart, elapsedTime / partTime);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        closeCorRunning = false;
    }

    private void OnDisable()
    {
        // Stops any running shake, zoom and search so none of them continues while the camera is
        // disabled, and clears their flags so they can run again once it is enabled.
        StopAllCoroutines();
        isShaking = false;
        cooldown = false;
        closeCorRunning = false;

        // Removes exactly the handlers that OnEnable added. Without this, the static events would
        // keep calling a disabled camera, and re-enabling would register each handler twice.
        PlayerSpawner.OnDisplayNewWawe -= NewWaweHandler;
        HitEffect.OnExplosionCameraShake -= CameraShake;
        CharacterStats.OnHitCameraShake -= CameraShake;
        Bullet.OnCameraShake -= CameraShake;
        PlayerSpawner.OnPlayerSpawnedCam -= SetTarget;
        SettingsManager.OnThirdPersonModeChange -= SetThirdPersonMode;
    }
}
