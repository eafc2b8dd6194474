/*
 * Drives a combat or healer drone, choosing a target, steering it with a NavMeshAgent, aiming its
 * weapon platform with lead and deciding when to fire. OnEnable caches components and speeds, then
 * findNetworkAgent decides local or remote control and starts the ThinkCooldown and AimCooldown
 * coroutines. ThinkCooldown picks targets and NavMesh destinations on a timed cycle. AimCooldown
 * runs every frame: on the local side it predicts positions, rotates, fires and writes rotations
 * to the NetworkAgent; on the remote side it only copies the received rotations and weapon. The
 * two coroutines share state through fields such as targetTransform, distanceToTarget,
 * canSeeTarget and calculateDirection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Ai : MonoBehaviour {

    /// <summary>
    /// Base length in seconds of each wait in ThinkCooldown; it is stretched to 1.5x or 2x when the
    /// target is far away.
    /// </summary>
    public float thinkCooldownTime = 0.3f;
    public bool alwaysMove;
    public bool healer;

    /// <summary>
    /// Angle in degrees between the weapon platform and the aim rotation below which AimCooldown
    /// starts firing.
    /// </summary>
    public float angelToShoot = 15;
    public float scanRadius, shootRadius, stopRadius, rotationSpeed;
    public bool manualMovement;
    public bool autoWeaponChange;
    public bool rotateOnlyHorizontal;

    /// <summary>
    /// When true, LookForNewTarget also searches for the owner or formation slot, and
    /// SetTargetPosition follows it instead of chasing the enemy.
    /// </summary>
    [SerializeField]private bool protector;
    [SerializeField]private int activeVeaponNum;
    private int lastActiveVeaponNum;
    private float originalMovingSpeed;
    private float regularMovingSpeed;
    /// <summary>
    /// Rotation speed used by the aiming maths; AutoWeaponChange swaps it between rotationSpeedFar
    /// and rotationSpeedClose (twice as fast).
    /// </summary>
    private float rotationSpeedCorrect;
    private float rotationSpeedFar;
    private float rotationSpeedClose;

    private NetworkAgent networkAgent;
    private WeaponManager weaponManager;
    /// <summary>
    /// True when this instance moves, aims and sends rotations; false means it only mirrors
    /// rotations and weapon choice from its NetworkAgent.
    /// </summary>
    private bool localControl = true;

    private Quaternion weaponPlatformRotation;
    private Quaternion battlePlatformRotation;

    private float linearMovingSpeed;

    /// <summary>
    /// Last fire state sent to the WeaponManager, so that StartFire only forwards changes.
    /// </summary>
    private bool shooting;
    private bool shootingFrameAgo;

    /// <summary>
    /// Guards SlowDownProtector so repeated calls with the same value do nothing.
    /// </summary>
    private bool slownedDown;

    private bool rotateToTargetNotInRange;

    private bool haveLookControl;

    private bool startRotationInitialized;

    private DroneFormationHelper droneFormationHelper;
    private SearchableCharacter searchableCharacter;
    //for healers
    private List<SearchableCharacter> searchableCharacters = new List<SearchableCharacter>();
    Transform targetTransform;
    Vector3 targetOneFrameAgoPosition = Vector3.zero;
    Vector3 myOneFrameAgoPosition = Vector3.zero;
    Transform lookControl;
    Transform lookControlTwinstick;
    Vector3 targetSpeed;
    Vector3 targetPositionCorrected;
    Vector3 targetPositionCorrectedWalk;
    ComponentFinder cf;
    /// <summary>
    /// Counts LookForNewTarget passes that kept the current target; once it passes
    /// maxFindNewTargetIterations, a fresh search is forced.
    /// </summary>
    int findNewTagretIterations;
    int maxFindNewTargetIterations;
    float myMaxSpeed;
    float targetDistance;
    float distanceToTarget;
    float distanceToTargetFrameAgo;
    float walkTimeToTarget;
    float shellTimeToTarget;
    float rs, randomRot, angleToTarget;
    float timeToComplete, donePercentage;
    /// <summary>
    /// Sets bits 0, 8, 9, 11, 12 and 14, so the line-of-sight ray only tests colliders on those
    /// layers.
    /// </summary>
    int layerMask = 1 << 0 | 1 << 8 | 1 << 9 | 1 << 11 | 1 << 12 | 1 << 14;
    float distance;
    ulong myTeamId, myPlayerId;
    float maxCdTime, curCdTime;
    bool canSeeTarget, calculateDirection;
    /// <summary>
    /// Speed of the current weapon's shell; zero switches UpdateFuturePositions to aiming straight
    /// at the target with no lead.
    /// </summary>
    float shellSpeed;
    Quaternion rotationToTarget, lookControlTwinstickStartRot;
    Vector3 directionToTarget, rayDirection, randomPos, dir, destination;
    Transform myTransform, weaponPlatform, battlePlatform, targetBattlePlatform, eyePoint;
    Transform target, protectableObjectTransform;
    Quaternion startRotation;
    UnityEngine.AI.NavMeshAgent navMeshAgent;
    RaycastHit hit;
    Vector3 targetPosFrameAgo;
    Vector3 myPosFrameAgo;

    //weapon speed
    Shooter shooterScript;

    //drone formation
    Shooter shooter;
    Hover hover;

    public bool Protector { get { return protector; } set { protector = value; } }

    /// <summary>
    /// Current speed cap after slowdowns, also used to estimate how long the drone needs to walk to
    /// its target.
    /// </summary>
    public float MaxSpeed { get { return myMaxSpeed; } }

    /// <summary>
    /// Predicted aim point with shell lead, only refreshed while calculateDirection is true.
    /// </summary>
    public Vector3 TargetPositionCorrected { get { return targetPositionCorrected; } }

    /// <summary>
    /// Caps speed at 60% of regularMovingSpeed, or restores it, and pushes the value to the agent.
    /// With a base speed of 10 this gives 6.
    /// </summary>
    public void SlowDown(bool slowDown)
    {
        if (slowDown)
        {
            myMaxSpeed = regularMovingSpeed * 0.6f;
        }
        else
        {
            myMaxSpeed = regularMovingSpeed;
        }
        if (navMeshAgent != null)
        {
            navMeshAgent.speed = myMaxSpeed;
        }
    }

    /// <summary>
    /// Halves or restores the speed relative to the original NavMeshAgent speed. Because it also
    /// overwrites regularMovingSpeed, a later SlowDown(true) stacks on top: 10 becomes 5, then 3.
    /// </summary>
    private void SlowDownProtector(bool slowDown)
    {
        if (slownedDown == slowDown)
        {
            return;
        }
        if (slowDown)
        {
            myMaxSpeed = originalMovingSpeed * 0.5f;
            slownedDown = true;
        }
        else
        {
            myMaxSpeed = originalMovingSpeed;
            slownedDown = false;
        }
        regularMovingSpeed = myMaxSpeed;
        if (navMeshAgent != null)
        {
            navMeshAgent.speed = myMaxSpeed;
        }
    }

    void Awake()
    {
        myTransform = GetComponent<Transform>();
    }

    /// <summary>
    /// Only the locally controlled drone of the local owner can switch mode, and asking for the
    /// mode it already has is a no-op. Entering defence only sets the flag; LookForNewTarget then
    /// finds the owner on its next pass.
    /// </summary>
    public void SetDroneMode(bool defenciveMode)
    {
        if (!localControl)
        {
            return;
        }
        if (networkAgent.PlayerId != ObjectFinder.GetPlayerSpawner().MyOwnerId)
        {
            return;
        }
        if (protector == defenciveMode)
        {
            return;
        }
        if (defenciveMode)
        {
            protector = true;
        }
        else
        {
            protector = false;
            protectableObjectTransform = null;
            // Leaving defence mode drops the owner and lifts the half-speed protector slowdown.
            SlowDownProtector(false);
        }
    }

    /// <summary>
    /// Main thinking loop with two waits per cycle. Distance and visibility are refreshed once per
    /// cycle, then the drone repaths, waits, searches for targets, repaths again and waits. Drones
    /// with alwaysMove skip the first repath, so they get one new destination per cycle instead of
    /// two.
    /// </summary>
    IEnumerator ThinkCooldown()
    {
        while (true)
        {
            yield return null;
            if (targetTransform != null)
            {
                distance = Vector3.Distance(targetTransform.position, myTransform.position);
                canSeeTarget = CanSeeTarget(targetTransform.position);
                //if the target is far away, we don't need to check it so often
                if (distance > 40)
                {
                    maxCdTime = thinkCooldownTime * 2;
                }
                else if (distance > 30)
                {
                    maxCdTime = thinkCooldownTime * 1.5f;
                }
                else
                {
                    maxCdTime = thinkCooldownTime;
                }
            }
            if (!alwaysMove)
            {
                SetTargetPosition();
            }
            curCdTime = 0;
            // Time is summed frame by frame, so a wait ends on the first frame at or past
            // maxCdTime.
            while (curCdTime < maxCdTime)
            {
                yield return null;
                curCdTime += Time.deltaTime;
            }
            LookForNewTarget();
            SetTargetPosition();
            curCdTime = 0;
            while (curCdTime < maxCdTime)
            {
                yield return null;
                curCdTime += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Keeps the current target for several passes before searching again. With
    /// maxFindNewTargetIterations 3, the counter must reach 4, so a target is re-checked on the
    /// fifth pass and then every fourth pass after the reset.
    /// </summary>
    private void LookForNewTarget()
    {
        if (targetTransform == null)
        {
            targetTransform = findNewTarget();
        }
        else
        {
            if (findNewTagretIterations > maxFindNewTargetIterations)
            {
                targetTransform = findNewTarget();
                findNewTagretIterations = 0;
            }
            findNewTagretIterations += 1;
        }
        // A protector without an owner moves at half speed while it searches, and goes back to
        // full speed once one is found.
        if (protector)
        {
            if (protectableObjectTransform == null)
            {
                SlowDownProtector(true);
                protectableObjectTransform = findProtectableTarget();
            }
            else
            {
                SlowDownProtector(false);
            }
        }
    }

    public bool CalculateDirection { get { return calculateDirection; } }

    /// <summary>
    /// Runs every local frame from AimCooldown. It measures the drone's own speed and the target's
    /// velocity from one-frame displacements, then derives two predicted points: one for aiming,
    /// using shell travel time, and one for walking, using the drone's travel time.
    /// </summary>
    private void UpdateFuturePositions()
    {
        //calculate linearMovingSpeed
        linearMovingSpeed = (myTransform.position - myOneFrameAgoPosition).magnitude / Time.deltaTime;
        myOneFrameAgoPosition = myTransform.position;
        if (targetTransform == null)
        {
            return;
        }
        // The previous distance must be saved before distanceToTarget is overwritten, because the
        // shell-time formula uses the ratio of the two.
        distanceToTargetFrameAgo = distanceToTarget;
        targetSpeed = (targetTransform.position - targetOneFrameAgoPosition) / Time.deltaTime;
        targetOneFrameAgoPosition = targetTransform.position;
        distanceToTarget = Vector3.Distance(targetTransform.position, myTransform.position);
        // to estimate the target future position, we calculate the shell speed + shell travel time
        if (calculateDirection)
        {
            if (shellSpeed == 0)
            {
                targetPositionCorrected = targetTransform.position; // for melee
            }
            else
            {
                // The flight time is scaled by the cube of how fast the distance is changing.
                // Example: d 20, previous 18, shellSpeed 50 gives 20 * 1.372 / 50 ≈ 0.55 s, so a
                // target moving at 10 u/s is led by about 5.5 units.
                shellTimeToTarget = distanceToTarget * Mathf.Pow(distanceToTarget / distanceToTargetFrameAgo, 3) / shellSpeed;
                targetPositionCorrected = targetTransform.position + targetSpeed * shellTimeToTarget;
                // Height is pinned to the target's current y, so only horizontal motion is led.
                targetPositionCorrected = new Vector3(targetPositionCorrected.x, targetTransform.position.y, targetPositionCorrected.z);
            }
        }
        // The walk lead uses half the target's velocity. Example: d 20 and myMaxSpeed 5 give 4 s,
        // so a target moving at 3 u/s is led by 6 units.
        walkTimeToTarget = distanceToTarget / myMaxSpeed;
        //the target future position also depends on my walking speed
        targetPositionCorrectedWalk = targetTransform.position + 0.5f * targetSpeed * walkTimeToTarget;
        targetPositionCorrectedWalk = new Vector3(targetPositionCorrectedWalk.x, targetTransform.position.y, targetPositionCorrectedWalk.z);
    }

    /// <summary>
    /// Per-frame aiming loop, started for both local and remote instances.
    /// </summary>
    IEnumerator AimCooldown()
    {
        while (true)
        {
            yield return null;
            if (!localControl)
            {
                //receive rotations
                battlePlatformRotation = networkAgent.BattlePlatformRotation;
                weaponPlatformRotation = networkAgent.WeaponPlatformRotation;
                if (battlePlatform != null)
                {
                    // Lerp factor deltaTime * 25 is about 0.42 at 60 fps, so received rotations
                    // are approached over a few frames instead of snapping.
                    battlePlatform.rotation = Quaternion.Lerp(battlePlatform.rotation, battlePlatformRotation, Time.deltaTime * 25);
                }
                if (weaponPlatform != null)
                {
                    weaponPlatform.rotation = Quaternion.Lerp(weaponPlatform.rotation, weaponPlatformRotation, Time.deltaTime * 25);
                }
                activeVeaponNum = networkAgent.ActiveVeaponNum;
                // WeaponChange is called only when the received weapon index differs from the last
                // one applied.
                if (lastActiveVeaponNum != activeVeaponNum)
                {
                    WeaponChange(activeVeaponNum);
                    lastActiveVeaponNum = activeVeaponNum;
                }
            }

            else
            {
                //but I control the rotations, so those lines doesnt execute if local player is me
                UpdateFuturePositions(); //not only target, but mine as well
                if (targetTransform == null || !targetTransform.gameObject.activeSelf)
                {
                    calculateDirection = false;
                    StartFire(false);
                    // With no live target the platform idles by spinning around the drone's up
                    // axis at a third of the aim speed, in degrees per second.
                    weaponPlatform.RotateAround(weaponPlatform.position, myTransform.up, Time.deltaTime * rotationSpeedCorrect / 3);
                }
                else if (distanceToTarget <= shootRadius && canSeeTarget)
                {
                    // Setting this lets UpdateFuturePositions compute the shell lead from the next
                    // frame on; while it is false, targetPositionCorrected keeps its last value.
                    calculateDirection = true;
                    AutoWeaponChange();
                    if (rotateOnlyHorizontal)
                    {
                        // Flattening the aim point to the platform's height keeps the turret from
                        // pitching; this overwrite lasts until UpdateFuturePositions recomputes
                        // the point.
                        targetPositionCorrected = new Vector3(targetPositionCorrected.x, weaponPlatform.position.y, targetPositionCorrected.z);
                    }
                    //if enemy is in range, calculate and aim (platform rotation)
                    directionToTarget = (targetPositionCorrected - weaponPlatform.position).normalized;
                    rotationToTarget = Quaternion.LookRotation(directionToTarget);
                    angleToTarget = Quaternion.Angle(weaponPlatform.rotation, rotationToTarget);
                    // Example: a 90 degree error gives 90^0.7 ≈ 23.3, so with rotationSpeedCorrect
                    // 10 the turn is spread over about 2.3 s, and small errors close relatively
                    // faster.
                    timeToComplete = Mathf.Pow(angleToTarget, 0.7f) / rotationSpeedCorrect; // raising to the power of 0.7, so the rotation is non-linear, more smooth (we dont want to aim instantly)
                    // Capped at 1 so a large frame time cannot overshoot the target rotation.
                    donePercentage = Mathf.Min(1, Time.deltaTime / timeToComplete);
                    weaponPlatform.rotation = Quaternion.Slerp(weaponPlatform.rotation, rotationToTarget, donePercentage);
                    //if angle to rotate is below angelToShoot, fire!
                    if (Mathf.Abs(angleToTarget) < angelToShoot)
                    {
                        StartFire(true);
                    }
                    else
                    {
                        StartFire(false);
                    }
                }
                else
                {
                    calculateDirection = false;
                    StartFire(false);
                    // Out of range or out of sight: a protector matches its owner's or slot's
                    // rotation; otherwise the platform either tracks the raw target position or
                    // eases back to its starting local rotation.
                    if (protectableObjectTransform == null)
                    {
                        if (rotateToTargetNotInRange)
                        {
                            weaponPlatform.rotation = Quaternion.Slerp(weaponPlatform.rotation, Quaternion.LookRotation((targetTransform.position - weaponPlatform.position).normalized), Time.deltaTime);
                        }
                        else
                        {
                            weaponPlatform.localRotation = Quaternion.Slerp(weaponPlatform.localRotation, startRotation, Time.deltaTime);
                        }
                    }
                    else
                    {
                        weaponPlatform.rotation = Quaternion.Slerp(weaponPlatform.rotation, protectableObjectTransform.rotation, Time.deltaTime);
                    }
                }

                //if drone pilot is a player, lets rotate its camera
                if (haveLookControl)
                {
                    // The player's camera follows the turret, while the twin-stick camera parent
                    // is held at the rotation captured in findNetworkAgent.
                    lookControl.rotation = weaponPlatform.rotation;

                    //twin stick case
                    if (startRotationInitialized)
                    {
                        lookControlTwinstick.rotation = lookControlTwinstickStartRot;
                    }
                }

                //send rotations
                if (networkAgent != null)
                {
                    if (battlePlatform != null)
                    {
                        networkAgent.BattlePlatformRotation = battlePlatform.rotation;
                    }
                    if(weaponPlatform != null)
                    {
                        networkAgent.WeaponPlatformRotation = weaponPlatform.rotation;
                    }
                    // Rotations and measured speed are written every local frame so that remote
                    // copies can mirror them in the branch above.
                    networkAgent.LinearMovingSpeed = linearMovingSpeed;
                }
            }
        }
    }

    /// <summary>
    /// Below a third of shootRadius (under 10 units when shootRadius is 30) the energy weapon is
    /// used and turning is doubled; otherwise the primary weapon is used at normal turn speed.
    /// </summary>
    void AutoWeaponChange()
    {
        if (!autoWeaponChange)
        {
            return;
        }
        if (distanceToTarget < shootRadius / 3)
        {
            rotationSpeedCorrect = rotationSpeedClose;
            if (activeVeaponNum != weaponManager.energyWeaponNum) //if close, use energy weapon
            {
                WeaponChange(weaponManager.energyWeaponNum);
            }
            // Reads the index back from the NetworkAgent when there is one, so this field follows
            // the networked value.
            if (networkAgent != null)
                activeVeaponNum = networkAgent.ActiveVeaponNum;
        }
        else
        {
            rotationSpeedCorrect = rotationSpeedFar;
            if (activeVeaponNum != weaponManager.primaryWeaponNum) //if far, use primary weapon
            {
                WeaponChange(weaponManager.primaryWeaponNum);
            }

            if (networkAgent != null)
                activeVeaponNum = networkAgent.ActiveVeaponNum;
        }
    }

    /// <summary>
    /// Chooses the next NavMesh destination. Manual movement or a missing agent skips it, and a
    /// disabled agent is re-enabled first.
    /// </summary>
    void SetTargetPosition()
    {
        if (manualMovement || navMeshAgent == null)
        {
            return;
        }
        if (!navMeshAgent.enabled)
        {
            navMeshAgent.enabled = true;
        }
        if (protectableObjectTransform == null)
        {
            if (targetTransform == null)
            {   //if we dont have enemy, just go forward
                // Picks a point 20 units ahead and turns it about the drone by a random angle.
                randomPos = myTransform.forward * 20;
                randomRot = UnityEngine.Random.Range(0f, 360f);
                // Example: a random angle of 90 puts the destination 20 units to the drone's
                // right.
                randomPos = myTransform.position + Quaternion.Euler(0, randomRot, 0) * randomPos; //globalRotation
                destination = randomPos;
            }
            else
            {
                //if we have enemy, set target position to compensate his movement. The further away he is, the more we try to compensate
                destination = targetPositionCorrectedWalk;

                // Always-moving drones aim for a point offset away from the predicted target by 50
                // to 90 percent of shootRadius (10 to 18 units for a radius of 20), turned 30
                // degrees left or right.
                if (alwaysMove)
                {
                    randomPos = (myTransform.position - targetPositionCorrectedWalk).normalized;
                    randomPos = randomPos * shootRadius * UnityEngine.Random.Range(0.5f, 0.9f);
                    // Random.Range(0, 2) returns 0 or 1, so the sign term is -1 or +1.
                    randomRot = 30 * (UnityEngine.Random.Range(0, 2) * 2 - 1);
                    randomPos = Quaternion.Euler(0, randomRot, 0) * randomPos; //globalRotation
                    destination += randomPos;
                }
                else
                {
                    // Inside 80 percent of stopRadius with a clear line of sight the agent halts
                    // and no new destination is set.
                    if (distanceToTarget < stopRadius * 0.8f && canSeeTarget) //if we're close to enemy, just stay there (and shoot)
                    {
                        navMeshAgent.isStopped = true;
                        return;
                    }
                    else
                    {
                        navMeshAgent.isStopped = false;
                        // Within 20 units, half the vector to the predicted target is turned by
                        // 135 degrees either way and added, which makes the drone circle instead
                        // of closing straight in.
                        if (distanceToTarget < 20) //circle
                        {
                            randomPos = targetPositionCorrectedWalk - myTransform.position;
                            randomRot = 135 * (UnityEngine.Random.Range(0, 2) * 2 - 1);
                            randomPos = Quaternion.Euler(0, randomRot, 0) * randomPos; //globalRotation
                            destination += randomPos / 2;
                        }
                    }
                }
            }
        }
        else
        {
            // A protector ignores the enemy for movement and heads to the owner or its formation
            // slot.
            destination = protectableObjectTransform.position;
        }
        // A NaN destination is dropped, so the agent keeps its previous path.
        if (float.IsNaN(destination.x))
        {
            return;
        }
        navMeshAgent.SetDestination(destination);
    }

    /// <summary>
    /// Scans the shared CharacterStats list. Non-healers return the nearest visible enemy of
    /// another team strictly inside scanRadius, or null. Healers return the same-team ally with the
    /// lowest distance-weighted health rate.
    /// </summary>
    Transform findNewTarget()
    {
        target = null;
        // Without a NetworkAgent the drone fights as team 777, as its guns' shells do.
        myTeamId = networkAgent != null ? networkAgent.TeamIdAi : 777;
		searchableCharacters = CharacterStats.searhableCharacters;
        if (healer)
        {
            //these variables are related to targetRate
            float targetRate = 0;
            float maxTargetRate = 1;   //100%
            float distanceMultiplier = 0;
            // A protecting healer only considers allies within shootRadius; a free one uses
            // scanRadius.
            if(protectableObjectTransform != null) //if we are protecting our owner, we only heal in shoot radius
            {
                distanceMultiplier = shootRadius; 
            }
            else //else we heal any char in scan radius range
            {
                distanceMultiplier = scanRadius;
            }

            for (int i = 0; i < searchableCharacters.Count; i++)
            {
                searchableCharacter = searchableCharacters[i];
                if (searchableCharacter.scTransform == myTransform)
                {
                    continue;
                }
                //if we're comparing anyone with other teamIds besides ours, skip this loop
                if (searchableCharacter.scTeamId != myTeamId)
                {
                    continue;
                }
                // Health ratio in the range 0 to 1; allies at or above full health are skipped.
                targetRate = searchableCharacter.csCharacterStats.currentHealth / searchableCharacter.csCharacterStats.maxHealth;

                //if he is fully healed we dont need to heal him
                if (targetRate >= 1)//100%)
                {
                    continue;
                }
                distance = Vector3.Distance(searchableCharacter.scTransform.position, myTransform.position);
                //skip if distance is higher than distanceMultiplier
                if (distance > distanceMultiplier)
                {
                    continue;
                }
                //we always want to heal player if his targetRate is below 95%
                if (searchableCharacter.scIsPlayer || searchableCharacter.scIsBase)
                {
                    // Cubing makes the 0.95 check trigger below about 98.3 percent health, and an
                    // own player or base matching myPlayerId is taken at once. myPlayerId is the
                    // value stored by findProtectableTarget.
                    targetRate = Mathf.Pow(targetRate, 3);
                    if (searchableCharacter.scPlayerId == myPlayerId && targetRate < 0.95f)//95%)
                    {
                        target = searchableCharacter.scTransform;
                        break;
                    }
                }
                //targetRate calculation
                targetRate /= 1 + Mathf.Tan(0.5f * Mathf.PI * (1 - distance / distanceMultiplier));
                if (targetRate < maxTargetRate)
                {
                    maxTargetRate = targetRate;
                    target = searchableCharacter.scTransform;
                }
            }
            return target;
        }
        else
        {
            targetDistance = scanRadius;
            for (int i = 0; i < searchableCharacters.Count; i++)
            {
                searchableCharacter = searchableCharacters[i];
                if (searchableCharacter.scTransform == myTransform)
                {
                    continue;
                }
                //if we're comparing anyone with the same teamId as us, skip this loop
                if (searchableCharacter.scTeamId == myTeamId)
                {
                    continue;
                }
                if (searchableCharacter.IsInvisible)
                {
                    continue;
                }
                distance = Vector3.Distance(searchableCharacter.scTransform.position, myTransform.position);
                if (distance < targetDistance)
                {
                    targetDistance = distance;
                    target = searchableCharacter.scTransform;
                }
            }
            // If nothing was closer than scanRadius, target is still null, or refers to nothing
            // valid, and null is returned.
            return targetDistance < scanRadius ? target : null;
        }
    }

    /// <summary>
    /// Ignored on remote copies; only the controlling instance runs the hack timer.
    /// </summary>
    public void Hack(ulong hackerId, float hackDuration)
    {
        if (!localControl)
        {
            return;
        }
        StartCoroutine(HackCor(hackerId, hackDuration));
    }

    IEnumerator HackCor(ulong hackerId, float hackDuration)
    {
        // Moves the drone into the hacker's team. At the end the override is cleared (1000 means
        // none), so the drone is back on its own team.
        networkAgent.TeamIdAi = hackerId;
        // Protector mode is switched off for the hack and restored afterwards; the owner reference
        // is cleared, so LookForNewTarget searches for it again.
        bool isProtectorTemp = protector;
        if (isProtectorTemp)
        {
            protector = false;
            protectableObjectTransform = null;
        }
        float hackTime = 0;
        while (hackTime < hackDuration)
        {
            hackTime += Time.deltaTime;
            yield return null;
        }
        protector = isProtectorTemp;
		networkAgent.TeamIdAi = 1000ul;
    }

    /// <summary>
    /// Finds the first player in the list that has this drone's PlayerId and asks its
    /// DroneFormationHelper for a slot transform. It falls back to the player's own transform if no
    /// slot is returned or the lookup throws. Returns null with no NetworkAgent or no matching
    /// player.
    /// </summary>
    Transform findProtectableTarget()
    {

        target = null;
        if (networkAgent == null)
        {
            return null;
        }
        myPlayerId = networkAgent.PlayerId;


        searchableCharacters = CharacterStats.searhableCharacters;
        for (int i = 0; i < searchableCharacters.Count; i++)
        {
            searchableCharacter = searchableCharacters[i];
            if (searchableCharacter.scTransform == myTransform)
            {
                continue;
            }
            //is isPlayer, get his position
            if (!searchableCharacter.scIsPlayer)
            {
                continue;
            }
            if (searchableCharacter.scPlayerId == myPlayerId)
            {
                try
                {
                    droneFormationHelper = searchableCharacter.GetComponent<ComponentFinder>().DroneFormationHelper();
                    target = droneFormationHelper.getFormationPosition(myTransform, healer);

                    //if we didnt find the target do not protect, go towards the player
                    if (target == null)
                    {
                        target = searchableCharacter.scTransform;
                    }
                }
                catch
                {
                    // if the system failed to do the calculations, follow the main character
                    target = searchableCharacter.scTransform;
                }
                break;
            }
        }
        return target;
    }

    /// <summary>
    /// Casts up to 100 units from the eye point. It counts as visible only if the hit object's
    /// transform position equals the given position exactly, so hitting any other object, or a
    /// collider whose transform pivot is elsewhere, returns false.
    /// </summary>
    bool CanSeeTarget(Vector3 targetPosition)
    {
        rayDirection = targetPosition - eyePoint.position;
        if (Physics.Raycast(eyePoint.position, rayDirection, out hit, 100, layerMask))
        {
            if (hit.transform.position == targetPosition)//if we hit the target itself, we can see it
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Only forwards changes, so the WeaponManager is not told to fire or stop on every frame.
    /// </summary>
    void StartFire(bool fire)
    {
        if (shooting == fire)
        {
            return;
        }
        shooting = fire;
        weaponManager.StartFire(fire);
    }

    /// <summary>
    /// Reads back the index and shell speed the manager actually applied, because the lead
    /// calculation depends on shellSpeed.
    /// </summary>
    public void WeaponChange(int weaponNum)
    {
        weaponManager.WeaponChange(weaponNum);
        activeVeaponNum = weaponManager.ActiveWeaponNum;
        shellSpeed = weaponManager.ShellSpeed;

    }

    /// <summary>
    /// Also called from OnDisable without checking, which is harmless because removing a handler
    /// that was never added does nothing.
    /// </summary>
    private void SubscribeArmoryEvent(bool subScribe)
    {
        if (subScribe)
        {
            ArmoryManager.OnSelectWeaponEvent += WeaponChange;
        }
        else
        {
            ArmoryManager.OnSelectWeaponEvent -= WeaponChange;
        }

    }

    /// <summary>
    /// Deferred setup that runs two frames after enabling. It captures the twin-stick start
    /// rotation, decides local or remote control from the NetworkAgent (local if none), snaps local
    /// agents onto the NavMesh and starts the coroutines. Only local instances think and move,
    /// while every instance aims.
    /// </summary>
    IEnumerator findNetworkAgent()
    {
        PlayerController pc;
        bool droneLocallyControlled;
        yield return null;
        yield return null;
        if (lookControlTwinstick != null)
        {
            lookControlTwinstickStartRot = lookControlTwinstick.rotation;
            startRotationInitialized = true;
        }
        networkAgent = transform.GetComponent<NetworkAgent>();
        if (networkAgent != null)
        {
            localControl = networkAgent.LocalControl; //the Ai scripts are in different objects. But the one that controls its speed, moves and controls rotations is the one that has network agent, on the body. so the guys that have no networkAgent, doesnt control their drones
        }
        else
        {
            localControl = true;
        }

        if (localControl)
        {
            if (navMeshAgent != null)
            {
				#pragma warning disable 219
				UnityEngine.AI.NavMeshHit hit;
                // Samples within 500 units on all areas; toggling the agent off and on afterwards
                // re-attaches it at the snapped position.
                if (UnityEngine.AI.NavMesh.SamplePosition(gameObject.transform.position, out hit, 500, -1))
                {
                    gameObject.transform.position = hit.position;
                }
                else
                {
                    Debug.LogError("Could not find position on NavMesh!");
                }
                navMeshAgent.enabled = false;
                navMeshAgent.enabled = true;
                // Agents that turn slowly keep the turret pointed at out-of-range targets rather
                // than resetting it.
                if (navMeshAgent.angularSpeed < 10)
                {
                    rotateToTargetNotInRange = true;
                }
            }
            StartCoroutine(ThinkCooldown());
            if (protector)
            {
                SetDroneMode(DroneModeControl.DefenceMode);
            }
        }
        StartCoroutine(AimCooldown());
        //init weapon manager
        pc = GetComponent<PlayerController>();
        // The armory selection event is only hooked when an enabled PlayerController sits on the
        // same object.
        droneLocallyControlled = pc != null && pc.isActiveAndEnabled;
        weaponManager.InitializePlayerWeaponManager(localControl, false, droneLocallyControlled);
        shellSpeed = weaponManager.ShellSpeed;
        if (droneLocallyControlled)
        {
            SubscribeArmoryEvent(true);
        }
    }

    /// <summary>
    /// Resets targets and caches components and speeds on each enable. Rotation speeds are derived
    /// from rotationSpeed: close aiming turns twice as fast.
    /// </summary>
    void OnEnable()
    {
        target = null;
        targetTransform = null;
        navMeshAgent = gameObject.GetComponent<UnityEngine.AI.NavMeshAgent>();
        if (navMeshAgent != null)
        {
            myMaxSpeed = navMeshAgent.speed;
            originalMovingSpeed = myMaxSpeed;
            regularMovingSpeed = myMaxSpeed;
        }
        else
        {
            myMaxSpeed = 0;
            originalMovingSpeed = 0;
            regularMovingSpeed = 0;
        }
        rotationSpeedFar = rotationSpeed;
        rotationSpeedClose = rotationSpeed * 2;
        rotationSpeedCorrect = rotationSpeedFar;
        cf = GetComponent<ComponentFinder>();
        weaponPlatform = cf.WeaponPlatform();
        battlePlatform = cf.BattlePlatform();
        eyePoint = cf.EyePoint();
        weaponManager = GetComponent<WeaponManager>();
        // The platform's local rotation at enable time is the rest pose that AimCooldown eases
        // back to.
        startRotation = weaponPlatform.transform.localRotation;
        targetTransform = null;
        canSeeTarget = false;
        maxCdTime = thinkCooldownTime;

        StartCoroutine(findNetworkAgent());

        // A zero stopRadius falls back to shootRadius.
        if (stopRadius == 0)
        {
            stopRadius = shootRadius;
        }

        //drone formation
        maxFindNewTargetIterations = shootRadius > 5 ? 3 : 1;

        lookControl = cf.LookControlHorizontal;
        if (lookControl != null)
        {
            haveLookControl = true;
            lookControlTwinstick = cf.cameraPosTwinStick.parent;
        }

    }

    /// <summary>
    /// Stopping every coroutine ends thinking, aiming and any hack timer; OnEnable starts them
    /// again from findNetworkAgent.
    /// </summary>
    void OnDisable()
    {
        //dont remove this, it prevents the bug drone going back to base when is destroyed
        if (navMeshAgent != null)
        {
            if (navMeshAgent.enabled)
            {
                navMeshAgent.enabled = false;
            }
        }
        targetTransform = null;
        protectableObjectTransform = null;
        StopAllCoroutines();
        SubscribeArmoryEvent(false);

    }
}
