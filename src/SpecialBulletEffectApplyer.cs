/*
 * Applies frost, fire and healing hits from bullets to the character this component sits on.
 * ApplyEffect routes each hit by type. Each effect spawns a visual child, or recharges the one
 * still active. On the locally controlled copy, frost and fire also each start one coroutine:
 * frost lowers speed and fire deals damage over time. A repeat hit while that coroutine runs only
 * resets its timer, so frostCorRunning and fireCorRunning mark the single running instance. The
 * components looked up in Start are read by every later effect, and OnDisable stops the coroutines
 * and undoes the slowdown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class SpecialBulletEffectApplyer : MonoBehaviour
{
    public GameObject iceCubePrefab;
    public GameObject fireEffectPrefab;
    public GameObject healingEffectPrefab;

    private GameObject spawnedIceCube;
    private GameObject spawnedFireEffect;
    private GameObject spawnedHealingEffect;

    //for points calc
    private NetworkAgent networkAgent;
    private PlayerController playerController;
    private Ai ai;
    private NavMeshAgent navMeshAgent;
    private CharacterStats characterStats;

    private HitEffect hitEffectFreeze;
    private HitEffect hitEffectFire;
    private HitEffect hitEffectHeal;
    
    private float freezeTime;
    private bool frostCorRunning;

    private float fireTime;
    private float fireCooldown;
    private bool fireCorRunning;

    private bool isPlayer;


    private Coroutine freezeCor;
    private Coroutine fireCor;

    void Start()
    {
        networkAgent = GetComponent<NetworkAgent>();
        playerController = GetComponent<PlayerController>();
        characterStats = GetComponent<CharacterStats>();

        ai = GetComponent<Ai>();
        navMeshAgent = GetComponent<NavMeshAgent>();

        // isPlayer chooses whether speed changes go through PlayerController or through
        // NavMeshAgent and Ai. A PlayerController that is present but disabled counts as not a
        // player.
        if (playerController != null && playerController.isActiveAndEnabled)
        {
            isPlayer = true;
        }
    }

    private void OnDisable()
    {
        if (freezeCor != null)
        {
        StopCoroutine(freezeCor);
        }

        if (fireCor != null)
        {
            StopCoroutine(fireCor);
        }

        StopAllCoroutines();

        // Taken out of play while frozen, the character gets its speed back, and both effects can
        // start again when it returns.
        if (frostCorRunning)
        {
            if (isPlayer)
            {
                playerController.PlayerSpeed = playerController.MaxSpeed;
            }
            else
            {
                navMeshAgent.speed = ai.MaxSpeed;
            }
        }
        // Clearing the flags means the first hit after re-enabling starts new coroutines, instead
        // of only resetting the timer of one that was stopped.
        frostCorRunning = false;
        fireCorRunning = false;
    }

    public void ApplyEffect(Bullet.BulletSpecialEffect effectType, float effectPower, float effectTime, ulong playerId)
    {
        switch (effectType)
        {
            case Bullet.BulletSpecialEffect.Frost:
                Freeze(effectPower, effectTime);
                break;
            case Bullet.BulletSpecialEffect.Fire:
                Fire(effectPower, effectTime, playerId);
                break;
            case Bullet.BulletSpecialEffect.Healing:
                Heal(effectPower, effectTime);
                break;
            default:
                break;
        }
    }

    private void Heal(float effectPower, float effectTime)
    {
        if (healingEffectPrefab == null)
        {
            return;
        }
        // A repeat heal extends the effect still shown instead of spawning another one.
        if (spawnedHealingEffect == null || !spawnedHealingEffect.activeSelf)
        {
            spawnedHealingEffect = healingEffectPrefab.Spawn(transform.position, Quaternion.Euler(0, Random.Range(0, 360), 0));
            spawnedHealingEffect.transform.SetParent(transform);
            hitEffectHeal = spawnedHealingEffect.GetComponent<HitEffect>();
            hitEffectHeal.maxLifeTime = effectTime;
        }
        else //prolong heal
        {
            hitEffectHeal.Recharge();
            hitEffectHeal.maxLifeTime = effectTime;
        }
    }

    private void Freeze(float effectPower, float effectTime)
    {
        // A cube that is inactive counts as gone, so a hit after the last freeze ended spawns a
        // new one.
        if (spawnedIceCube == null || !spawnedIceCube.activeSelf) //second time
        {
            spawnedIceCube = iceCubePrefab.Spawn(transform.position, Quaternion.Euler(0, Random.Range(0, 360), 0));
            spawnedIceCube.transform.SetParent(transform);
            hitEffectFreeze = spawnedIceCube.GetComponent<HitEffect>();
            hitEffectFreeze.maxLifeTime = effectTime;
        }
        else //prolong freeze
        {
            hitEffectFreeze.Recharge();
            hitEffectFreeze.maxLifeTime = effectTime;
        }

        // Every copy shows the ice cube, but only the locally controlled copy changes speed.
        if (networkAgent.LocalControl)
        {
            if (frostCorRunning)
            {
                // Resetting the counter makes the running FreezeCor count its full duration again.
                // It keeps the power and duration of the first hit. Example: a 3 s freeze hit
                // again at 2 s ends 5 s after it began.
                freezeTime = 0;
            }
            else
            {
                freezeCor = StartCoroutine(FreezeCor(effectPower, effectTime));
            }
        }

    }

    private IEnumerator FreezeCor(float freezePower, float freezeDuration)
    {
        frostCorRunning = true;

        //check if target or enemy
        if (isPlayer)
        {
            // Example: freezePower 0.4 leaves 60% of MaxSpeed, and freezePower 1 stops the
            // character.
            playerController.PlayerSpeed = playerController.MaxSpeed * (1 - freezePower);
        }
        else
        {
            navMeshAgent.speed = ai.MaxSpeed * (1 - freezePower);
        }

        freezeTime = 0;
        while (freezeTime < freezeDuration) //clean up in while instead of being invoked to allow iterative freeze prolonging
        {
            freezeTime += Time.deltaTime;
            yield return null;
        }

        //check if target or enemy
        if (isPlayer)
        {
            // The restore uses MaxSpeed rather than a saved value, so any other speed change made
            // during the freeze is overwritten here.
            playerController.PlayerSpeed = playerController.MaxSpeed;
        }
        else
        {
            navMeshAgent.speed = ai.MaxSpeed;
        }
        frostCorRunning = false;
    }

    private void Fire(float effectPower, float effectTime, ulong playerId)
    {
        if (spawnedFireEffect == null || !spawnedFireEffect.activeSelf)
        {
            spawnedFireEffect = fireEffectPrefab.Spawn(transform.position, Quaternion.identity); //rotation is to always match crosshair direction
            spawnedFireEffect.transform.SetParent(transform);
            hitEffectFire = spawnedFireEffect.GetComponent<HitEffect>();
            hitEffectFire.maxLifeTime = effectTime;
        }
        else
        {
            hitEffectFire.Recharge();
            hitEffectFire.maxLifeTime = effectTime;
        }

        if (networkAgent.LocalControl)
        {
            if (fireCorRunning)
            {
                // Both counters are reset, so the burn restarts at full length. Power, duration
                // and playerId stay those of the hit that started FireCor.
                fireTime = 0;
                fireCooldown = 0;
            }
            else
            {
                fireCor = StartCoroutine(FireCor(effectPower, effectTime, playerId));
            }
        }
    }

    private IEnumerator FireCor(float firePower, float fireDuration, ulong playerId)
    {
        fireCorRunning = true;
        fireTime = 0;
        fireCooldown = 0;

        while (fireTime < fireDuration)
        {
            fireTime += Time.deltaTime;
            fireCooldown += Time.deltaTime;

            // A tick fires each time more than fireDuration/3.5 seconds have built up. Example: a
            // 7 s burn ticks just after 2, 4 and 6 s, giving three ticks. The fourth would fall
            // after 8 s, when the loop has already ended. The overshoot past each threshold is
            // dropped on reset, so ticks drift slightly later.
            if (fireCooldown > fireDuration / 3.5f) //current power done in 3.5 times of one check
            {
                fireCooldown = 0;

                // Each tick deals the full firePower, credited to playerId so the points go to
                // that shooter.
                characterStats.TakeDamage(firePower, Vector3.zero, Bullet.BulletType.Explosive, playerId);
            }

            yield return null;
        }

        fireCorRunning = false;
    }
}
