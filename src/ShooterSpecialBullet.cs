using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Timed burst ability: starts every child Shooter flagged as special for a fixed window, framed by
/// a charge-up at the start and a wind-down at the end.
/// </summary>
public class ShooterSpecialBullet : ShooterSpecial
{
    private List<Shooter> shooters = new List<Shooter>();

    public Animator transformationAnimator;

    private TargetingSystemEffect targetingSystemEffect;

    //ammo use, cooldown and button visuals handled in parent class
    //instead you need to override Shoot() method to spawn right abilities

    public float prewarmTime = 0.5f;
    public float shootingTime = 5f;

    private int transformationAnimId;

    float lifetime;
    /// <summary>
    /// The whole setup happens in Awake, so ammo is reset to startAmmo only once per object.
    /// </summary>
    private void Awake()
    {
        FindComponents();

        StartCoroutine(FindNetworkAgent());
    }

    private void OnEnable()
    {
        // Replays a short armed animation each time the object is enabled, so the animator is not
        // left stuck in the armed state.
        if (transformationAnimator != null)
        {
            StartCoroutine(WeaponSystemCheck());
        }
    }

    private void OnDisable() //stop coroutine on weapon deactivate
    {
        StopAllCoroutines();
    }

    public override bool Shoot(int _weaponId = -1)
    {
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
        // Cuts off a previous burst and cooldown before starting new ones. Shoot only gets here
        // when no cooldown is running.
        StopAllCoroutines();

        StartCoroutine(FireCoroutine()); //start power cor

        //handle ammo state and show on button
        if (startAmmo < 999 && localControl) //dont spend limited ammo when unlimited ammo is active with hack
        {
            ammo--;
            UpdateButton();
        }

        // Must come after the ammo decrement, because WaitForCooldown picks the regen time when
        // ammo has just hit zero.
        StartCoroutine(WaitForCooldown()); //cooldown timer and VFX

        return true;
    }

    private IEnumerator FireCoroutine()
    {
        for (int i = 0; i < shooters.Count; i++)
        {
            shooters[i].ResetWeaponCooldown(); //reset shotting cooldown after spawn (player may call shoot in the middle of cooldown, after he called shhot again)
        }

        if(transformationAnimator != null)
            transformationAnimator.SetBool(transformationAnimId, true);

        if (graphicsEffect != null)
        {
            if (disableGeAfterPrewarm)
            {
                targetingSystemEffect = graphicsEffect.GetComponent<TargetingSystemEffect>();
                if (targetingSystemEffect != null)
                {
                    // Limits the targeting effect to the charge-up phase when
                    // disableGeAfterPrewarm is set.
                    targetingSystemEffect.totalLifeTime = (prewarmTime);
                }
            }
            graphicsEffect.SetActive(false); //to restart
            graphicsEffect.SetActive(true);
        }

        lifetime = 0f;
        if (SettingsManager.enableSounds && audioEffect != null) //play sound fire sound
        {
            audioEffect.Play();
        }

        while (lifetime < prewarmTime) //keep weapon off while charging
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        StartFire(true);

        lifetime = 0f;
        // Active fire lasts shootingTime minus two prewarm phases, so the whole sequence takes
        // about shootingTime: 0.5 + 4 + 0.5 = 5 seconds with the defaults. If shootingTime is at
        // most twice prewarmTime, this loop is skipped.
        while (lifetime < shootingTime - 2 * prewarmTime) //keep weapon on until shooting time runs out
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        StartFire(false);

        if (transformationAnimator != null)
            transformationAnimator.SetBool(transformationAnimId, false);

        lifetime = 0f;
        while (lifetime < prewarmTime) //charge up before recharge
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        if (graphicsEffect != null)
        {
            graphicsEffect.SetActive(false);
        }
    }

    /// <summary>
    /// true starts all collected shooters, false stops them.
    /// </summary>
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

    private IEnumerator WeaponSystemCheck() //if accidently added weapon system without proper weapon system, play it short
    {
        if (transformationAnimator != null)
            transformationAnimator.SetBool(transformationAnimId, true);

        lifetime = 0f;
        while (lifetime < prewarmTime) //keep weapon off while charging
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        lifetime = 0f;
        while (lifetime < prewarmTime) //keep weapon off while charging
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        if (transformationAnimator != null)
            transformationAnimator.SetBool(transformationAnimId, false);
    }

    /// <summary>
    /// Includes inactive children, so shooters that are switched off still join the burst. Only
    /// those flagged as special are kept.
    /// </summary>
    protected override void FindComponents()
    {
        shooters.Clear();

        audioEffect = GetComponent<AudioSource>();
        foreach (Shooter _shooter in transform.GetComponentsInChildren<Shooter>(true))
        {
            if (_shooter.specialWeapon)
            {
                shooters.Add(_shooter);
            }
        }

        playerController = transform.root.GetComponent<PlayerController>();
        ownerGameManager = ObjectFinder.GetGameManager();
        if (playerController != null)
        {
            isPlayer = true;
        }

        Match myMatch;
        myMatch = Regex.Match(transform.name, @"(\d+)");
        if (myMatch.Success)
        {
            weaponSpecialNum = int.Parse(myMatch.Groups[1].Value);
        }
        ammo = startAmmo;

        // Parameter name on the transformation animator.
        if (transformationAnimator != null)
            transformationAnimId = Animator.StringToHash("armed");
    }
}
