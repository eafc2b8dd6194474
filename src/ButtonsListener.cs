/*
 * Forwards UI button presses to gameplay, networking and Google Play services. OnEnable caches the
 * player spawner, start-game object and owning player controller. The weapon handlers look the
 * controller up again if it is still null. Fire-auto and model-choose presses only raise static
 * events for whatever has subscribed. Sign-in, sign-out and sync calls go straight to the static
 * helper.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SceneManagement;
using BeardedManStudios.Forge.Examples;

public class ButtonsListener : MonoBehaviour {

    private PlayerSpawner playerSpawner;
    private StartGame startGame;
    private PlayerController ownerPlayerController;

    /// <summary>
    /// Holds the operation started by ChangeSceneCour.
    /// </summary>
    AsyncOperation async;

    /// <summary>
    /// Keeps the last mapped slot, so an id outside 1 to 5 resends the previous choice.
    /// </summary>
    private WeaponManager.WeaponType weaponSlot;


    public delegate void playerModelChangeEvent(int modelNum);
    /// <summary>
    /// These events are static, so subscribers hear them from any instance of this listener.
    /// </summary>
    public static event playerModelChangeEvent PlayerModelChangeEvent;

    public delegate void playerModelChooseEvent();
    public static event playerModelChooseEvent PlayerModelChooseEvent;

    public delegate void playerWeaponFireAutoAction(bool fire);
    public static event playerWeaponFireAutoAction OnPlayerWeaponFireAuto;




    void OnEnable()
    {
        playerSpawner = ObjectFinder.GetPlayerSpawner();
        // The controller is only read when a spawner was found; otherwise the earlier value stays.
        if (playerSpawner != null)
            ownerPlayerController = playerSpawner.OwnerPlayerController;
        
        startGame = ObjectFinder.GetStartGame();
    }
    
    public void ChangeScene(string sceneName)
    {
    }

    public void ChangeServerScene()
    {
        playerSpawner.ChangeServerScene();
    }

    public void StartClientLan()
    {
        startGame.StartClientLan();
    }

    IEnumerator ChangeSceneCour(string sceneName)
    {
        async = SceneManager.LoadSceneAsync(sceneName);
        // Yielding the AsyncOperation suspends the coroutine until the scene finishes loading.
        yield return async;
    }
    
    public void PlayerWeaponChange (int weaponSlotId)
    {
        // For example, id 3 maps to Explosive and id 5 maps to Drone.
        switch (weaponSlotId)
        {
            case 1:
                weaponSlot = WeaponManager.WeaponType.Primary;
                break;
            case 2:
                weaponSlot = WeaponManager.WeaponType.Energy;
                break;
            case 3:
                weaponSlot = WeaponManager.WeaponType.Explosive;
                break;
            case 4:
                weaponSlot = WeaponManager.WeaponType.Special;
                break;
            case 5:
                weaponSlot = WeaponManager.WeaponType.Drone;
                break;
        }

        // The controller may not have existed at OnEnable, so it is looked up on first use.
        if (ownerPlayerController == null)
            FindPlayerController();
        ownerPlayerController.WeaponChange(weaponSlot);
    }

    //This Method use for Button Special Weapon
    public void PlayerWeaponSpecialFire (int weaponSpecialNum)
    {
        if (ownerPlayerController != null)
            ownerPlayerController.WeaponSpecialFire(weaponSpecialNum);
        else
        {
            FindPlayerController();
            ownerPlayerController.WeaponSpecialFire(weaponSpecialNum);
        }
    }

    public void PlayerWeaponFireAuto (bool fire)
    {
        // The null check skips raising the event when there are no subscribers.
        if (OnPlayerWeaponFireAuto != null)
            OnPlayerWeaponFireAuto(fire);
    }

    private void FindPlayerController()
    {
        // Refreshes both cached references together.
        playerSpawner = ObjectFinder.GetPlayerSpawner();
        ownerPlayerController = playerSpawner.OwnerPlayerController;
    }

    public void PlayerModelChoose ()
    {
        if (PlayerModelChooseEvent != null)
            PlayerModelChooseEvent();
    }

    public void GPsignIn(bool fromButton)
    {
        GooglePGSHelper.GPsignIn(fromButton);
    }

    public void GPsignOut ()
    {
        GooglePGSHelper.GPsignOut();
    }

    public void Synchronise()
    {
        GooglePGSHelper.CloudSynchronise(false);
    }
}
