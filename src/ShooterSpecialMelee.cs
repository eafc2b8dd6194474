using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Melee ability: spawns the chosen melee weapon, plays one swing on the owner, and fires the
/// weapon's special shooters at the moment of the hit.
/// </summary>
public class ShooterSpecialMelee : ShooterSpecial
{
    [Space(10)]
    public Transform meleeWeaponConnectionPoint;

    [Space(10)]
    [SerializeField]
    private int activeWeaponId = -99;
    public ShooterMelee[] shootersMelee;
    private float maxActionTime;
    private float hitTime;
    private float startPitch;
    private ShooterMelee shooterMelee;
    private GameObject meleeWeaponModelGo;
    private Coroutine hitCor;
    private int animationIndex;
    private float actionTime;

    private List<Shooter> shooters = new List<Shooter>();

    private AudioSource whooshSound;

    private bool initialized;

    private bool isHumanoid;
    private Animator ownWeaponAnimator;
    int meleeHitType_i;
    int meleeHitTrigger_t;

    private MaterialManager materialManager;

    bool demoMode;
    bool hitCorRunning;

    WeaponCustomizerMelee weaponCustomizerMelee;

    private void Awake()
    {
        FindComponents();

        StartCoroutine(FindNetworkAgent());

        demoMode = ObjectFinder.GetDemoMode();
    }

    public override bool Shoot(int _weaponId = -1)
    {
        // With no button, or in demo mode, the cooldown is ignored, so the swing can repeat at
        // once.
        if (myButton == null)
        {
            cooldown = false;
        }
        if (demoMode)
        {
            cooldown = false;
        }
        if (cooldown) //prevent firing if weapon is on cooldown
        {
            if (myButton != null)
            {
                myButton.VisualiseError();
            }
            return false;
        }
        if (!gameObject.activeSelf) //prevent firing if weapon is not active (in UI customizer)
        {
            return false;
        }

        if (networkAgent == null) //cant shoot for companions
        {
            return false;
        }

        // Respawns the weapon when a different id is passed, or when none has been spawned yet, then
        // with the first weapon for a missing id of -1.
        if (_weaponId > -1 && _weaponId != activeWeaponId || meleeWeaponModelGo == null) //if selected another melee weapon
        {
            SetBullet(_weaponId); //set new weapon
        }

        // Breaking off a running swing must also end the owner's action, otherwise ActionRunning
        // stays true.
        if (hitCorRunning)
        {
            StopCoroutine(hitCor);
            playerController.StopAction();
            playerController.ActionRunning = false;
            hitCorRunning = false;
        }

        hitCor = StartCoroutine(HitCor()); //start power cor

        // Without a button no cooldown runs, in line with the bypass above.
        if (myButton != null)
        {
        StartCoroutine(WaitForCooldown()); //cooldown timer and VFX
        }

        return true;
    }

    protected void SetBullet(int _weaponId = -1) //assign right melee weapon by id
    {
        // Removes the previous weapon before the replacement is spawned.
        if (shooterMelee != null) //keep it assigned with leftover weapon until unlock new one
        {
            Destroy(shooterMelee.gameObject);
            Destroy(meleeWeaponModelGo);
        }

        if (meleeWeaponConnectionPoint == null)
        {
            WeaponManager weaponManager = playerController.GetComponent<WeaponManager>();
            meleeWeaponConnectionPoint = weaponManager.gunSocket;
        }

        activeWeaponId = Mathf.Max(_weaponId, 0); //look up if there is weapon with such id

        shooterMelee = shootersMelee[activeWeaponId].Spawn(transform);
        meleeWeaponModelGo = shooterMelee.meleeWeaponModel;
        animationIndex = shooterMelee.animationIndex;
        maxActionTime = shooterMelee.maxActionTime;
        hitTime = shooterMelee.hitTime;
        // Both cooldowns come from the weapon, so ammo does not change how long the cooldown
        // lasts.
        regularCooldownTime = shooterMelee.meleeCooldownTime;
        regenCooldownTime = shooterMelee.meleeCooldownTime;
        meleeWeaponModelGo.transform.SetParent(meleeWeaponConnectionPoint);
        meleeWeaponModelGo.transform.localPosition = Vector3.zero;
        meleeWeaponModelGo.transform.localRotation = Quaternion.identity;

        if (whooshSound != null)
        {
            whooshSound.clip = shooterMelee.whooshSound;
            startPitch = whooshSound.pitch;
        }

        // Non-humanoid owners swing through the weapon model's own animator, when it has one. The
        // hashes are only set when that animator exists.
        if (!isHumanoid)
        {
            ownWeaponAnimator = meleeWeaponModelGo.GetComponent<Animator>();
            if (ownWeaponAnimator)
            {
                meleeHitType_i = Animator.StringToHash("MeleeHitType_i");
                meleeHitTrigger_t = Animator.StringToHash("MeleeHitTrigger_t");
            }
        }

        //list shooters
        shooters.Clear();
        foreach (Shooter _shooter in shooterMelee.GetComponentsInChildren<Shooter>(true))
        {
            if (_shooter.specialWeapon)
            {
                shooters.Add(_shooter);
                _shooter.ReInitialize(); //if shooter from pool this initial spawn occured on troopers activate and assigned wrong prefab names
            }
        }

        weaponCustomizerMelee = shooterMelee.GetComponent<WeaponCustomizerMelee>(); //for elegant exit 
        materialManager.RegisterWeaponCustomizerMelee(weaponCustomizerMelee);

        // The model stays hidden until a swing starts.
        meleeWeaponModelGo.SetActive(false);
    }

    /// <summary>
    /// Swing timeline: fade in and slow down until hitTime/2, play the whoosh, fire at hitTime,
    /// then fade out and speed back up until maxActionTime, then a 0.33 second tail before the
    /// owner is released.
    /// </summary>
    private IEnumerator HitCor()
    {
        hitCorRunning = true;
        actionTime = 0f;

        for (int i = 0; i < shooters.Count; i++)
        {
            shooters[i].ResetWeaponCooldown(); //reset shotting cooldown after spawn (player may call shoot in the middle of cooldown, after he called shhot again)
        }
        playerController.StartAction(weaponSpecialNum, animationIndex);
        playerController.ActionRunning = true;

        meleeWeaponModelGo.SetActive(true);

        weaponCustomizerMelee.SetVisibilityCoeff(0); //start hide-out

        if (!isHumanoid && ownWeaponAnimator != null)
        {
            ownWeaponAnimator.SetInteger(meleeHitType_i, animationIndex);
            ownWeaponAnimator.SetTrigger(meleeHitTrigger_t);
        }

        float tempTime = 0f;
        // The weapon fades in over the first fifth of hitTime, for example 0.1 seconds when
        // hitTime is 0.5.
        float tempMaxTime = hitTime / 5;

        while (actionTime < hitTime / 2f) //anticipate
        {
            playerController.ActionMovingSpeedCoeff = Mathf.Lerp(playerController.ActionMovingSpeedCoeff, 0.6f, actionTime / (hitTime / 2f));

            if (tempTime < tempMaxTime) //show from
            {
                weaponCustomizerMelee.SetVisibilityCoeff(tempTime / tempMaxTime); //show up
            }
            else
            {
                weaponCustomizerMelee.SetVisibilityCoeff(1);
            }

            tempTime += Time.deltaTime;
            actionTime += Time.deltaTime;
            yield return null;
        }

        if (whooshSound != null && SettingsManager.enableSounds) //play sound if there is and allowed by settings
        {
            whooshSound.pitch = startPitch * Random.Range(0.9f, 1.1f);
            whooshSound.Play();
        }

        while (actionTime < hitTime) //continue
        {
            actionTime += Time.deltaTime;
            yield return null;
        }

        // Start and stop in the same frame makes the shooters deliver a single hit.
        if (!demoMode)
        {
            StartFire(true);
            StartFire(false);
        }

        tempTime = 0f;
        // The recovery length is measured from where the timer actually is, which can be a little
        // past hitTime.
        tempMaxTime = maxActionTime - actionTime;

        while (actionTime < maxActionTime) //decrease speed when jabbed object among with weaponCustomizerMelee counter to act
        {
            playerController.ActionMovingSpeedCoeff = Mathf.Lerp(playerController.ActionMovingSpeedCoeff, 1, tempTime / tempMaxTime);

            tempTime += Time.deltaTime;
            actionTime += Time.deltaTime;

            if (tempTime > tempMaxTime / 2f)
            {
                // Visibility stays at 1 for the first half of recovery, then falls from 1 to 0
                // over the second half.
                weaponCustomizerMelee.SetVisibilityCoeff(2f - tempTime / (tempMaxTime / 2f) ); //hide back
            }

            yield return null;
        }

        playerController.StopAction();
        meleeWeaponModelGo.SetActive(false);

        // The model is already hidden here. ActionRunning stays true a little longer so the
        // animation can finish.
        while (actionTime < maxActionTime + 0.33f) //wait to complete all animation and cover last frames
        {
            actionTime += Time.deltaTime;
            yield return null;
        }

        playerController.ActionRunning = false;
        hitCorRunning = false;
    }


    void StartFire(bool fire)
    {
        for (int i = 0; i < shooters.Count; i++)
        {
            if (fire)
            {
                shooters[i].StartFire();
            }
            else
            {
                shooters[i].StopFire();
            }
        }
    }

    protected override void FindComponents()
    {
        whooshSound = GetComponent<AudioSource>();

        materialManager = GetComponentInParent<MaterialManager>();
        // Owner components are found from the MaterialManager parent, which must exist or Awake
        // throws.
        playerController = materialManager.GetComponent<PlayerController>();
        networkAgent = materialManager.GetComponent<NetworkAgent>();

        isHumanoid = materialManager.GetComponent<ComponentFinder>().HumanAnimControl() != null;

        ownerGameManager = ObjectFinder.GetGameManager();
        if (playerController != null)
        {
            isPlayer = true;
        }
        ammo = startAmmo;
    }
}
