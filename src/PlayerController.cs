using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// The local player's controls: moves the character by the input axes, fires its guns while the
/// HUD fire is held (not during an action such as a melee swing), changes the gun and fires the
/// specials from the HUD buttons.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public float maxSpeed = 5f;

    private float playerSpeed;
    private float actionMovingSpeedCoeff = 1f;
    private bool actionRunning;
    private bool fire;
    private int meleeWeaponId;
    private int meleeHitType_i;
    private int meleeHitTrigger_t;
    private Vector3 move;
    private Transform myTransform;
    private Animator animator;
    private NetworkAgent networkAgent;
    private WeaponManager weaponManager;

    public float PlayerSpeed { set { playerSpeed = value; } }

    public float MaxSpeed { get { return maxSpeed; } }

    public float ActionMovingSpeedCoeff
    {
        get { return actionMovingSpeedCoeff; }
        set { actionMovingSpeedCoeff = value; }
    }

    public bool ActionRunning
    {
        set
        {
            actionRunning = value;
            weaponManager.StartFire(fire && !actionRunning);
        }
    }

    void Awake()
    {
        myTransform = transform;
        animator = GetComponentInChildren<Animator>();
        networkAgent = GetComponent<NetworkAgent>();
        weaponManager = GetComponent<WeaponManager>();
        playerSpeed = maxSpeed;
        meleeWeaponId = PlayerPrefs.GetInt(ArmoryManager.meleeWeaponKey, 0);
        meleeHitType_i = Animator.StringToHash("MeleeHitType_i");
        meleeHitTrigger_t = Animator.StringToHash("MeleeHitTrigger_t");
    }

    void OnEnable()
    {
        ButtonsListener.OnPlayerWeaponFireAuto += PlayerWeaponFireAuto;
    }

    void OnDisable()
    {
        ButtonsListener.OnPlayerWeaponFireAuto -= PlayerWeaponFireAuto;
    }

    void Start()
    {
        weaponManager.InitializePlayerWeaponManager(networkAgent.LocalControl, true, false);
        if (networkAgent.LocalControl)
        {
            GetComponent<PerksManager>().Initialize();
        }
    }

    void Update()
    {
        if (!networkAgent.LocalControl)
        {
            return;
        }

        move = new Vector3(CrossPlatformInputManager.GetAxis("Horizontal"), 0f, CrossPlatformInputManager.GetAxis("Vertical"));
        move = Vector3.ClampMagnitude(move, 1f) * playerSpeed * actionMovingSpeedCoeff;
        myTransform.position += move * Time.deltaTime;
        networkAgent.LinearMovingSpeed = move.magnitude;
    }

    // Fire is broadcast to every controller, so only the local player's takes it.
    void PlayerWeaponFireAuto(bool _fire)
    {
        if (!networkAgent.LocalControl)
        {
            return;
        }

        fire = _fire;
        weaponManager.StartFire(fire && !actionRunning);
    }

    public void WeaponChange(WeaponManager.WeaponType weaponType)
    {
        weaponManager.WeaponChange((int)weaponType);
    }

    /// <summary>
    /// Fires the specials bound to that button number; a melee special swings the armory's melee
    /// weapon.
    /// </summary>
    public void WeaponSpecialFire(int weaponSpecialNum)
    {
        foreach (ShooterSpecial _special in GetComponentsInChildren<ShooterSpecial>(true))
        {
            if (_special.GetMyNum() == weaponSpecialNum)
            {
                _special.Shoot(meleeWeaponId);
            }
        }
    }

    public void StartAction(int specialNum, int animIndex)
    {
        if (animator != null)
        {
            animator.SetInteger(meleeHitType_i, animIndex);
            animator.SetTrigger(meleeHitTrigger_t);
        }
    }

    /// <summary>
    /// An action cut short gives the full moving speed back at once.
    /// </summary>
    public void StopAction()
    {
        actionMovingSpeedCoeff = 1f;
    }
}
