using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Base for special abilities: holds ammo, cooldown state and the on-screen button binding;
/// subclasses override Shoot and FindComponents.
/// </summary>
public class ShooterSpecial : MonoBehaviour
{
    public int startAmmo;

    public float regularCooldownTime;
    public float regenCooldownTime;

    public GameObject graphicsEffect; //if you want GraphicsEffect, drag it as prefab
    public bool disableGeAfterPrewarm;

    protected AudioSource audioEffect;

    protected bool localControl;
    protected bool isPlayer;
    protected bool cooldown; //is weapon on cooldown
    protected float cooldownTime; //for how long to stay on cooldown
    protected float cooldownTimePassed; //time passed since
    protected int weaponSpecialNum;
    protected int ammo;
    protected string ammoText;

    protected NetworkAgent networkAgent;
    protected PlayerController playerController;
    protected GameManager ownerGameManager;
    protected WeaponSpecialButtonHelper myButton;

    public virtual bool Shoot (int weaponId = -1)
    {
        return true;
    }

    public virtual void Initialize(AbilitiesManager _abilitiesManager)
    {

    }

    /// <summary>
    /// Waits two frames before reading the network agent, so owner components set up in the same
    /// frame are in place first. With no network agent the ability counts as locally controlled.
    /// </summary>
    protected IEnumerator FindNetworkAgent()
    {
        yield return null;
        yield return null;
        if (playerController != null)
        {
            networkAgent = playerController.GetComponent<NetworkAgent>();
        }

        if (networkAgent != null)
        {
            localControl = networkAgent.LocalControl;
        }
        else
        {
            localControl = true;
        }

        if (localControl)
        {
            FindButton();
        }
    }

    /// <summary>
    /// Caches the first run of digits in the object name. Zero means not parsed yet, so a name
    /// whose number is 0, or that has no digits, is parsed again on every call.
    /// </summary>
    public int GetMyNum() //take number from object name. Used for button binding.
    {
        if (weaponSpecialNum == 0)
        {
            Match myMatch;
            myMatch = Regex.Match(transform.name, @"(\d+)");
            if (myMatch.Success)
            {
                weaponSpecialNum = int.Parse(myMatch.Groups[1].Value);
            }
        }
        return weaponSpecialNum;
    }

    protected void FindButton() //find new button binding
    {
        if (ownerGameManager == null)
        {
            return;
        }

        // If several buttons share the number, the last one found wins. If none match, myButton
        // stays null and the ability runs without a button.
        foreach (WeaponSpecialButtonHelper _helper in ObjectFinder.WeaponSpecialButtonHelpers())
        {
            if (_helper.GetMyNum() == GetMyNum())
            {
                myButton = _helper;
            }
        }
        UpdateButton(); //set new button to reflect class state (ammo count)
        if (myButton != null)
        {
            myButton.ResetCooldown(); //just in case old button has unfinished cooldown timer
        }
    }

    /// <summary>
    /// A coefficient of 0.2 turns a 10 second cooldown into 12 seconds; a negative coefficient
    /// shortens it. Repeated calls compound.
    /// </summary>
    public void ChangeRegenCooldownTime(float _coeff)
    {
        regenCooldownTime = regenCooldownTime * (1 + _coeff);
        regularCooldownTime = regularCooldownTime * (1 + _coeff);
    }

    protected void UpdateButton() //set new weapon button to reflect class state (ammo count)
    {
        // 999 marks unlimited ammo, so the button text is never changed.
        if (startAmmo == 999) //unlimmited ammo by hacks
        {
            return;
        }
        if (isPlayer && localControl && ownerGameManager != null && myButton != null)
        {
            myButton.SetText(GetButtonText()); //assign new ammo to button
        }
    }

    /// <summary>
    /// Runs the cooldown. An empty weapon waits the longer regen time and then gets exactly one
    /// ammo back; a weapon with ammo left waits the regular time and gains nothing.
    /// </summary>
    protected IEnumerator WaitForCooldown()  //if weapon is spent, but not all ammo, cooldown
    {
        cooldown = true; //stop weapon from shooting while on cooldown
        if (ammo == 0) //if no ammo, use respawn cooldown
        {
            cooldownTime = regenCooldownTime; //set cooldown to respawn duration
        }
        else
        {
            cooldownTime = regularCooldownTime; //...else use regular cooldown
        }

        if (myButton != null)
        {
            myButton.VisualiseCooldown(cooldownTime); //start cooldown on button for ability
        }

        cooldownTimePassed = 0f; //initialise empty counter
        // Counts scaled frame time, so pausing with timeScale 0 also pauses the cooldown.
        while (cooldownTimePassed < cooldownTime) //until enough time passed
        {
            cooldownTimePassed += Time.deltaTime; //count time
            yield return null;
        }
        if (ammo == 0)
        {
            ammo = 1;
        }
        UpdateButton(); //set weapon button to reflect remaining ammo
        cooldown = false; //allow to shoot
    }

    public void RecieveBonusAmmo()
    {
        ammo = ammo + 1; //assign ammo
        UpdateButton(); //set weapon button to reflect remaining ammo
        // Only the cooldown ends, on its next step; a running fire or spawn coroutine of the
        // subclass goes on to its end.
        if (cooldown) //if recieved during cooldown - stop it
        {
            cooldownTimePassed = cooldownTime;
            if (myButton != null)
            {
                myButton.ResetCooldown();
            }
            cooldown = false;
        }
    }

    /// <summary>
    /// 0 shows a dash and 999 shows the infinity sign; any other value, negative included, is shown
    /// as a number.
    /// </summary>
    protected string GetButtonText() //get button text based on ammo availability
    {
        switch (ammo)
        {
            case 0:
                ammoText = "-";
                break;
            case 999:
                ammoText = "∞";
                break;
            default:
                ammoText = ammo.ToString();
                break;
        }
        return ammoText;
    }

    protected virtual void FindComponents () //find all necessary components
    {

    }

    private void OnDisable() //stop coroutine on weapon deactivate
    {
        StopAllCoroutines();
    }
}
