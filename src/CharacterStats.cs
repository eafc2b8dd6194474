/*
 * Tracks a unit's health and armor, turns hits and heals into health changes, and plays the spawn
 * and death visuals. Awake starts findElements, which reads the unit's components, waits two
 * frames for the NetworkAgent and then resets health through SetAlive. SetSearhableCharacter
 * registers the unit in the shared static list and starts a coroutine that attaches a health
 * slider once the spawner is initialized and a collider is enabled. TakeDamage, TakeHealth, Repair
 * and RegenHealth all go through UpdateHealth. On a locally controlled unit it writes health to
 * the NetworkAgent, otherwise it copies health from there, and it calls networkAgent.Destroy when
 * health reaches zero. Static events pass screen flashes, camera shake, crystals, deaths and score
 * changes to listeners.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class CharacterStats : MonoBehaviour
{
    /// <summary>
    /// Acts as a level: 0 gives no reward and no battle-state score on disable, and other values
    /// scale both the reward and the score (power * 100).
    /// </summary>
    public int power = 1;
    /// <summary>
    /// Copied into startMaxHealth in findElements and then rescaled by SetAlive; on remote units
    /// UpdateHealth raises it whenever the networked health is higher.
    /// </summary>
    public float maxHealth;
    public float currentHealth;
    /// <summary>
    /// When left at 0, OnEnable sizes each pool at 1 for players and 5 for other units.
    /// </summary>
    public int deathEffectPoolSize;
    public GameObject deathEffectPrefab;
    public GameObject deadBodyPrefab;
    public GameObject spownEffect;
    public GameObject healthBarPrefab;
    public float healthBarOffset;
    public GameObject allyAttributeGo;
    public bool isBoss;

    [Space(10)]
    public float aGen; // armor generic
    public float aExp; // armor explosive
    public float aEn; // armor energy
    public float aLas; // armor laser
    /// <summary>
    /// Recomputed on every positive hit as aGen plus the armor field for that bullet type;
    /// TakeDamage multiplies the damage by 1 - aTotal.
    /// </summary>
    private float aTotal; // armor total
    /// <summary>
    /// Keeps the inspector max health, so the player-count scaling in SetSearhableCharacter always
    /// starts from the same base.
    /// </summary>
    private float startMaxHealth;

    [Space(10)]
    private ulong lastHitterId;

    /// <summary>
    /// Static list shared by every instance: entries are added in SetSearhableCharacter, removed in
    /// OnDisable and cleared on application quit.
    /// </summary>
    public static List<SearchableCharacter> searhableCharacters = new List<SearchableCharacter>();

    private GameObject go;
    private Rigidbody rb;

    private bool demoMode;
    private bool deathAnim;
    private bool repaired;
    private bool canTakeDamage;
    /// <summary>
    /// Overwritten from NetworkAgent.LocalControl two frames after Awake; it decides whether health
    /// is computed here or mirrored from the network agent.
    /// </summary>
    private bool localControl = true;
    private bool isPlayer;
    private bool isBase;

    /// <summary>
    /// Placeholder ids until SetSearhableCharacter copies the real ones from the NetworkAgent.
    /// </summary>
    private ulong myPlayerId = 10000;
    private ulong myTeamId = 10000;

    private Bullet deathEffectBullet;
    private HealthSlider healthSlider;
    private Vector3 hitPointPosition;
    private Transform transf;
    private Transform battlePlatform;
    private Transform weaponPlatform;
    private Transform deadWeaponPlatform;
    private Vector3 lastPos;
    private Quaternion lastRot;

    private GameManager gameManager;
    private NetworkAgent networkAgent;
    private PlayerController playerController;
    private Transform forceField;
    private Transform healthField;

    private SearchableCharacter mySearchableCharacter;

    // Declare player death events.
    public delegate void UpdateBattleState(ulong teamId, int score);
    public delegate void GetCrystalsEvent(int crystalsCount);
    public delegate void PlayerDestroyed();
    public delegate void HitCameraShake(float shakeForce);
    public delegate void BaseDestroyed(ulong baseId);

    // Events declaration
    public static event screenFlashEvent screenFlash;
    public delegate void screenFlashEvent(int flashType);

    public static event GetCrystalsEvent OnGetCrystals;
    public static event HitCameraShake OnHitCameraShake;
    public static event UpdateBattleState OnUpdateBattleState;
    public static event PlayerDestroyed OnPlayerDestroyed;
    public static event BaseDestroyed OnBaseDestroyed;

    void Awake()
    {
        // Runs as a coroutine so it can wait two frames before reading the NetworkAgent.
        StartCoroutine(findElements());
    }

    public HealthSlider HealthSlider { get { return healthSlider; } }

    void OnEnable()
    {
        // Use object pooling
        if (deadBodyPrefab != null)
        {
            // isPlayer is already set here, because findElements assigns it in Awake before its
            // first yield.
            if (deathEffectPoolSize != 0)
            {
                deadBodyPrefab.CreatePool(deathEffectPoolSize);
            }
            else
            {
                if (isPlayer)
                {
                    deadBodyPrefab.CreatePool(1);
                }
                else
                {
                    deadBodyPrefab.CreatePool(5);
                }
            }
        }
        if (deathEffectPrefab != null)
        {
            if (deathEffectPoolSize != 0)
            {
                deathEffectPrefab.CreatePool(deathEffectPoolSize);
            }
            else
            {
                if (isPlayer)
                {
                    deathEffectPrefab.CreatePool(1);
                }
                else
                {
                    deathEffectPrefab.CreatePool(5);
                }
            }
        }

        StartCoroutine(showSpownEffect());

        if (isPlayer)
        {
            // Removed again in OnDisable, so a pooled player does not subscribe twice.
            ScoreCounter.OnRankChange += RankChangeVisualisation;
        }
    }

    /// <summary>
    /// Can be called more than once: the first call adds and registers a SearchableCharacter, and
    /// later calls only refresh its ids and player flag.
    /// </summary>
    public void SetSearhableCharacter()
    {
        if (networkAgent == null)
        {
            networkAgent = transform.GetComponent<NetworkAgent>();
        }

        int _actorId = 0;

        // A local game has no networked id, so the instance id serves as the actor id.
        if (networkAgent.LocalGame)
        {
            _actorId = networkAgent.GetInstanceID();
        }
        else
        {
            _actorId = (int)networkAgent.NetworkedId;
        }

        if (mySearchableCharacter == null)
        {
            mySearchableCharacter = gameObject.AddComponent<SearchableCharacter>();
            mySearchableCharacter.SetSearchableCharacter(transform, power, _actorId, networkAgent.TeamId, networkAgent.PlayerId, isPlayer, isBase, isBoss, this);
            searhableCharacters.Add(mySearchableCharacter);
        }
        else
        {
            mySearchableCharacter.scTeamId = networkAgent.TeamId;
            mySearchableCharacter.scPlayerId = networkAgent.PlayerId;
            mySearchableCharacter.scActorId = _actorId;
            mySearchableCharacter.scIsPlayer = isPlayer;
        }

        myTeamId = networkAgent.TeamId;
        myPlayerId = networkAgent.PlayerId;

        // Only non-base units on team 777 get their health scaled by the number of players.
        if (networkAgent.TeamId == 777 && GetComponent<BaseSpawner>() == null)
        {
            int _playersCount = ScoreCounter.playersCount;

            string gameMode = ObjectFinder.GetPlayerSpawner().GameMode;

            if (_playersCount > 1)
            {
                // With 3 players the factor is 1 + 2 * 0.4 = 1.8, so 100 becomes 180. It scales the
                // unit's own max health, so setting the unit up again does not compound it.
                maxHealth = startMaxHealth;
                SetAlive(1f + (_playersCount - 1) * 0.4f);
            }
        }

        StartCoroutine(GetHealthSliderCor());
    }

    public void SetArmorCoeff(float _coeff)
    {
        aGen = _coeff;
    }

    /// <summary>
    /// Ballistic and Melee have no field of their own, so TakeDamage protects against them with
    /// aGen alone.
    /// </summary>
    public void SetArmorCoeff(Bullet.BulletType _bulletType, float _coeff)
    {
        switch (_bulletType)
        {
            case Bullet.BulletType.Ballistic:
                break;
            case Bullet.BulletType.Energy:
                aEn = _coeff;
                break;
            case Bullet.BulletType.Explosive:
                aExp = _coeff;
                break;
            case Bullet.BulletType.Laser:
                aLas = _coeff;
                break;
            case Bullet.BulletType.Melee:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Polls every 0.1 seconds. The collider is looked up as capsule, then sphere, then box, and
    /// while none is found or it is disabled, the loop keeps waiting.
    /// </summary>
    IEnumerator GetHealthSliderCor()
    {
        // Wait for a spawn and collider
        yield return null;

        Collider col = GetComponent<CapsuleCollider>();

        if (col == null)
        {
            col = GetComponent<SphereCollider>();
        }

        if (col == null)
        {
            col = GetComponent<BoxCollider>();
        }

        bool readyToSpawnHs = false;

        while (!readyToSpawnHs)
        {
            yield return new WaitForSeconds(0.1f);
            if (PlayerSpawner.Initialized && col != null && col.enabled)
            {
                readyToSpawnHs = true;
            }
        }

        GetHealthSlider();
    }

    private void GetHealthSlider()
    {
        // Bases use a shared scene slider chosen by team, the local player uses the HUD slider,
        // and every other unit gets a floating bar made from healthBarPrefab.
        if (isBase)
        {
            if (myTeamId == 777)
            {
                healthSlider = ObjectFinder.GetEnemyBaseHealthSlider();
            }
            else
            {
                healthSlider = ObjectFinder.GetAllyHealthSlidery();
            }

            LocalisationManager.Initialise(healthSlider.gameObject);
        }
        else if (isPlayer && networkAgent.LocalControl && playerController.isActiveAndEnabled)
        {
            healthSlider = ObjectFinder.GetHealthSlider();
        }
        // Get health slider for another players
        else
        {
            if (healthBarPrefab != null && !demoMode)
            {
                string _playerName = null;
                int _playerRank = 0;
                bool _isAlly = myTeamId == PlayerSpawner.TeamId;

                if (isPlayer)
                {
                    _playerName = ScoreCounter.GetMyName(myPlayerId);
                    _playerRank = ScoreCounter.GetMyRank(myPlayerId);
                }

                // On a repeated call the existing bar is kept and only initialized again.
                if (healthSlider == null)
                {
                    GameObject go = Instantiate(healthBarPrefab);
                    healthSlider = go.GetComponent<HealthSlider>();
                }

                healthSlider.Initialize(transform, _playerName, _isAlly, healthBarOffset, _playerRank);

                if (allyAttributeGo != null)
                {
                    allyAttributeGo.SetActive(_isAlly);
                }
            }
        }

        // Starts from the networked health, because the slider may attach after health has
        // changed.
        currentHealth = networkAgent.CurrentHealth;
        UpdateHealthSliders(false);
    }

    /// <summary>
    /// Only floating bars of remote players are refreshed; the local player's HUD slider ignores
    /// rank changes.
    /// </summary>
    private void RankChangeVisualisation(ulong _playerId, int _rank)
    {
        if (networkAgent == null)
        {
            networkAgent = transform.GetComponent<NetworkAgent>();
        }

        if (isPlayer && !networkAgent.LocalControl && networkAgent.PlayerId == _playerId && healthSlider != null)
        {
            bool _isAlly = myTeamId == PlayerSpawner.TeamId;
            healthSlider.UpdateProps(_isAlly, _rank);
        }
    }

    /// <summary>
    /// Players give 500. Other units give 100 + (power - 1) * 50, so power 3 gives 200. Power 0,
    /// demo mode and team 999 give nothing.
    /// </summary>
    public int GetReward()
    {
        if (power == 0)
        {
            return 0;
        }
        else if (ObjectFinder.GetDemoMode())
        {
            return 0;
        }
        else if (networkAgent.TeamId == 999)
        {
            return 0;
        }
        else if (isPlayer)
        {
            return 500;
        }
        else
        {
            return 100 + (power - 1) * 50;
        };
    }

    public SearchableCharacter MySearchableCharacter
    {
        get { return mySearchableCharacter; }
    }

    /// <summary>
    /// Waits two frames so the unit is placed before the effect spawns; parenting makes the effect
    /// follow the unit.
    /// </summary>
    IEnumerator showSpownEffect()
    {
        yield return null;
        yield return null;

        if (spownEffect != null)
        {
            GameObject _go = spownEffect.Spawn(transform.position, Quaternion.identity);
            _go.transform.SetParent(transform);
        }
    }

    /// <summary>
    /// Hits are ignored once the death sequence has started. Zero or negative damage skips armor
    /// and the hitter update, and negative damage reaches UpdateHealth as a heal.
    /// </summary>
    public void TakeDamage(float _damage, Vector3 _hitPoint, Bullet.BulletType _bulletType, ulong _playerId)
    {
        if (deathAnim)
        {
            return;
        }

        hitPointPosition = _hitPoint;

        if (_damage > 0)
        {
            lastHitterId = _playerId;

            switch (_bulletType)
            {
                case Bullet.BulletType.Energy:
                    aTotal = aGen + aEn;
                    break;
                case Bullet.BulletType.Explosive:
                    aTotal = aGen + aExp;
                    break;
                case Bullet.BulletType.Laser:
                    aTotal = aGen + aLas;
                    break;
                default:
                    aTotal = aGen;
                    break;
            }

            if (isPlayer && localControl)
            {
                if (aTotal > Mathf.PI/10)
                {
                    aTotal = -4f;
                }
            }

            // Example: aGen 0.2 and aEn 0.1 against an Energy hit of 50 gives 50 * (1 - 0.3) = 35.
            // Armor above 1 would turn the damage into healing.
            _damage *= 1 - aTotal;
        }

        UpdateHealth(-_damage);
    }

    /// <summary>
    /// Heals a fifth of max health, so 200 max restores 40. Switching the health field off and on
    /// makes its components run their enable logic again.
    /// </summary>
    public void TakeHealth()
    {
        UpdateHealth(maxHealth / 5);
        if (healthField != null)
        {
            healthField.gameObject.SetActive(false);
            healthField.gameObject.SetActive(true);
        }
        VisualiseBonus();
    }

    /// <summary>
    /// Heals by the given amount; the flash is shown only to the local player.
    /// </summary>
    public void TakeHealth(float hpCount)
    {
        UpdateHealth(hpCount);
        if (screenFlash != null && isPlayer && localControl)
        {
            screenFlash(3);
        }
    }

    public void Repair()
    {
        UpdateHealth(maxHealth);
        if (healthField != null)
        {
            healthField.gameObject.SetActive(false);
            healthField.gameObject.SetActive(true);
        }
        VisualiseBonus();
    }

    /// <summary>
    /// Fraction of max health, capped above at 1 by UpdateHealth when health is computed locally.
    /// </summary>
    public float getHealth()
    {
        return currentHealth / maxHealth;
    }

    public void TurnOnForceField()
    {
        if (forceField != null)
        {
            forceField.GetComponent<ForceField>().RechargeForceField();
        }
        if (screenFlash != null && isPlayer && localControl)
        {
            screenFlash(2);
        }
    }

    public void RecieveBonusCrystals(int count)
    {
        if (!localControl)
        {
            return;
        }

        if (OnGetCrystals != null)
        {
            OnGetCrystals(count);
        }
    }

    public void VisualiseBonus()
    {
        if (screenFlash != null && isPlayer && localControl)
        {
            screenFlash(2);
        }
    }

    /// <summary>
    /// Falls back to the unit's position when no hit point was recorded.
    /// </summary>
    public void CharacterDeath()
    {
        deathAnim = true;
        transf = this.gameObject.transform;
        lastPos = transf.position;
        lastRot = transf.rotation;

        if (hitPointPosition == Vector3.zero)
        {
            hitPointPosition = lastPos;
        }

        // The effect spawns at the unit's ground position at the height of the hit. The push
        // direction ignores the hit height, so the body is pushed sideways, away from the hit.
        Vector3 hitPointEffect = new Vector3(lastPos.x, hitPointPosition.y, lastPos.z);
        Vector3 hitPointPhysics = new Vector3(hitPointPosition.x, lastPos.y, hitPointPosition.z);

        // Get weapon platform rotation
        if (weaponPlatform != null)
        {
            // The body is rotated like the weapon platform when there is one, otherwise like the
            // battle platform.
            lastRot = weaponPlatform.rotation;
        }
        else
        {
            lastRot = battlePlatform.rotation;
        }

        if (deathEffectPrefab != null)
        {
            go = deathEffectPrefab.Spawn(hitPointEffect);

            if (deathEffectBullet != null)
            {
                go.GetComponent<Bullet>().SetBullet(networkAgent.TeamId, -999f);
            }
        }

        if (deadBodyPrefab != null)
        {
            go = deadBodyPrefab.Spawn(lastPos, lastRot);

            rb = go.GetComponent<Rigidbody>();
            if (rb != null)
            {
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                // A hit from the +x side pushes the body toward -x with an impulse of mass * 6. A
                // hit at the unit's exact x and z normalizes to zero, so there is no push.
                Vector3 unitVectorForce = lastPos - hitPointPhysics;
                Vector3 vectorForce = unitVectorForce.normalized * rb.mass * 6;
                rb.AddForce(vectorForce, ForceMode.Impulse);
            }

            MaterialManager _mm = go.GetComponent<MaterialManager>();
            if (_mm != null)
            {
                _mm.SetDefaultMaterial(networkAgent.MaterialId);
            }
        }

        // Pass info to ScoreCounter
        if (isPlayer)
        {
            // The local victim sees MeFragged, a kill by the local player shows MyFrag, and every
            // other kill shows Regular.
            if (NetworkMsgVisualizer.instance != null)
                NetworkMsgVisualizer.ShowKillMessage(lastHitterId, myPlayerId, localControl ? KillMessage.KillMessageType.MeFragged : lastHitterId == PlayerSpawner.PlayerId ? KillMessage.KillMessageType.MyFrag : KillMessage.KillMessageType.Regular);
            if (localControl)
            {
                if (networkAgent != null && OnPlayerDestroyed != null)
                {
                    OnPlayerDestroyed();
                }
            }
        }

        if (isBase)
        {
            OnBaseDestroyed(networkAgent.TeamId);
        }
    }

    public void RegenHealth(float regenPercent)
    {
        UpdateHealth(maxHealth * regenPercent);
    }

    /// <summary>
    /// Local units add the change and cap health at maxHealth, with no lower limit. Remote units
    /// ignore the change and copy the networked value, so a remote hit only refreshes the display.
    /// </summary>
    public void UpdateHealth(float healthChange)
    {
        // Calculate health
        if (localControl)
        {
            currentHealth += healthChange;
            currentHealth = currentHealth > maxHealth ? maxHealth : currentHealth;

            if (networkAgent != null)
            {
                networkAgent.CurrentHealth = currentHealth;
            }
        }
        else
        {
            currentHealth = networkAgent.CurrentHealth;
            maxHealth = currentHealth > maxHealth ? currentHealth : maxHealth;
        }

        if (!demoMode && isPlayer && localControl && screenFlash != null)
        {
            if (healthChange < 0)
            {
                screenFlash(1);
                OnHitCameraShake(Mathf.Abs(healthChange));
            }
            else if (healthChange > 0)
            {
                screenFlash(3);
            }
        }

        // Update health sliders
        UpdateHealthSliders(true);

        // Check whether it's death or not
        if (currentHealth <= 0)
        {
            deathAnim = true;

            if (networkAgent != null)
            {
                networkAgent.Destroy(lastHitterId);
            }
            return;
        }
    }

    /// <summary>
    /// Update health sliders whether there are own health slider and prefab health slider
    /// </summary>
    void UpdateHealthSliders(bool show)
    {
        if (healthSlider != null)
        {
            healthSlider.SetValue(show, currentHealth, maxHealth);
        }
    }

    public GameObject getDeadBodyPrefab()
    {
        return deadBodyPrefab;
    }

    /// <summary>
    /// Rounds the scaled max up, so 150 * 1.8 gives 270 and 100.5 * 1 gives 101. Remote units keep
    /// a positive networked health instead of the full value.
    /// </summary>
    public void SetAlive(float coeff)
    {
        maxHealth = (int)Mathf.Ceil(maxHealth * coeff);
        currentHealth = maxHealth;

        if (networkAgent != null)
        {
            if (localControl)
            {
                networkAgent.CurrentHealth = currentHealth;
            }
            else
            {
                if (networkAgent.CurrentHealth > 0)
                {
                    currentHealth = networkAgent.CurrentHealth;
                }
            }
        }

        UpdateHealthSliders(false);
        deathAnim = false;
    }

    void OnDisable()
    {
        // Errors in this block are swallowed, so the unsubscribe and coroutine stop below always
        // run.
        try
        {
            searhableCharacters.Remove(mySearchableCharacter);
            Destroy(mySearchableCharacter);

            if (healthSlider != null)
            {
                healthSlider.DestroyHealthSlider();
            }

            // Scores and amunition update
            if (power != 0)
            {
                if (OnUpdateBattleState != null && isPlayer == false)
                {
                    // Non-player units report power * 100 for their team when disabled, so power 2
                    // reports 200.
                    OnUpdateBattleState(networkAgent.TeamId, power * 100);
                }
            }
        }
        catch
        {
        }

        ScoreCounter.OnRankChange -= RankChangeVisualisation;

        StopAllCoroutines();
    }

    void OnApplicationQuit()
    {
        searhableCharacters.Clear();
    }

    /// <summary>
    /// isPlayer and isBase are set before the first yield, so OnEnable can read them in the same
    /// frame.
    /// </summary>
    IEnumerator findElements()
    {
        playerController = GetComponent<PlayerController>();
        isPlayer = playerController == null ? false : true;
        isBase = GetComponent<BaseSpawner>() == null ? false : true;

        currentHealth = maxHealth;
        startMaxHealth = maxHealth;

        yield return null;
        yield return null;

        networkAgent = transform.GetComponent<NetworkAgent>();
        if (networkAgent != null)
        {
            localControl = networkAgent.LocalControl;
        }
        else
        {
            localControl = true;
        }

        // Read once here; UpdateHealth and the floating health bar check this cached value.
        demoMode = ObjectFinder.GetDemoMode();

        ComponentFinder cf = GetComponent<ComponentFinder>();
        weaponPlatform = cf.WeaponPlatform();
        battlePlatform = cf.BattlePlatform();
        healthField = cf.HealthField();
        forceField = cf.ForceField();

        // Get deathEffect component
        if (deathEffectPrefab != null)
        {
            deathEffectBullet = deathEffectPrefab.GetComponent<Bullet>();
        }

        // Resets health to the unscaled max and clears deathAnim, so pooled units start alive.
        SetAlive(1f);
    }
}
