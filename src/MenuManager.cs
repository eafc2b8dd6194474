/*
 * Runs the main menu: on Awake it sets the frame rate and time scale, starts the crystals, Play
 * Games and localisation helpers, finds scene objects, seeds the starter unlocks in PlayerPrefs
 * and disconnects from the network. Two frames after Start, StartUI opens the main screen and
 * shows any pending version dialogs. Menu buttons are wired to public methods that open links,
 * share, show panels, or switch screens through the base UIManager's ChangeMode. Static ad and
 * crystal events are subscribed in OnEnable and released in OnDisable, and Update maps the Escape
 * key onto closing panels, returning to the default screen or asking to exit.
 */
using BeardedManStudios.Network;
using BeardedManStudios.Network.Unity;
using SmartLocalization;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MenuManager : UIManager
{
    public string startState = "menu";
    #region CONFIRMATION DIALOGS
    public UISingleScreenBase myClientDepricatedPanel;
    public UISingleScreenBase serverDepricatedPanel;
    public UISingleScreenBase exitDialogPanel;
    public UISingleScreenBase getCrystalsPanel;
    public UISingleScreenBase getExpPanel;

    public UISingleScreenBase updateDialogPanel;
    #endregion

    public static string MidState
    {
        get
        {
            return "z}2G";
        }
    }
    public static string EndState
    {
        get
        {
            return "}T6m";
        }
    }

    protected GameObject EventSystem;

    protected int _levelsUnlocked;
    protected int targetUnlocked;
    protected int currentModelPrice;

    protected AdManager adManager;





    /// <summary>
    /// FindComponents has to run before the EventSystem toggle below, because it is what assigns
    /// the EventSystem field; if no object named "EventSystem" exists, the field is null and that
    /// toggle throws.
    /// </summary>
    void Awake()
    {
        Time.timeScale = 1;
        Application.targetFrameRate = 60;

        CrystalsManager.Initialise();
        GooglePGSHelper.Initialise();
        LocalisationManager.Initialise();

        ObjectFinder.Initialise();

        FindComponents();

        UnlockStartContent();

        // Turning the EventSystem off and on again makes Unity run its disable and enable handling
        // once more for this menu scene.
        EventSystem.gameObject.SetActive(false);
        EventSystem.gameObject.SetActive(true);

        Networking.Disconnect();
    }

    void Start()
    {
        Time.timeScale = 1;

        StartCoroutine(StartUI());


    }

    #region BUTTONS FUNC

    public void Rate()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.sphereapp");
    }

    public void ShowMoreGames()
    {
        Application.OpenURL("https://play.google.com/store/apps/dev?id=0000000000000000000");
    }

    public void ShowAd(string type)
    {
        adManager.ShowVideoAds();
    }

    /// <summary>
    /// Fades the CanvasGroup on the image's object from 1 toward 0 over one second of scaled time,
    /// one step per frame; for example, after 0.25 s have accumulated the alpha is (1 - 0.25) / 1 =
    /// 0.75.
    /// </summary>
    protected IEnumerator ShowFlashEffect(Image image)
    {
        CanvasGroup cg = image.GetComponent<CanvasGroup>();
        float showTime = 0;
        float maxShowTime = 1;
        while (showTime < maxShowTime)
        {
            cg.alpha = (maxShowTime - showTime) / maxShowTime;
            showTime += Time.deltaTime;
            yield return null;
        }
    }

    #endregion BUTTONS FUNC

    #region shop

    /// <summary>
    /// Only the first screen of type MenuSettingsUI is changed, because the loop breaks on the
    /// first match; if there is none, nothing happens.
    /// </summary>
    public override void ShowSignInButton(bool show)
    {
        for (int i = 0; i < uiScreens.Length; i++)
        {
            if (uiScreens[i].screenType == UIScreen.UIScreenType.MenuSettingsUI)
            {
                uiScreens[i].GetComponent<UIScreenSettings>().ShowSignInButton(show);
                break;
            }
        }
    }

    #endregion

    #region CrystalsChangeEvent

    /// <summary>
    /// Handler for CrystalsManager.OnChangeCrystalsCount. Only a gain, such as +5 after a purchase,
    /// closes the get-crystals panel, while a spend of -3 or a change of 0 does nothing; any
    /// exception from closing the panel is logged and swallowed so the event keeps working.
    /// </summary>
    public void ShowNotification(int changeCount)
    {
        if (changeCount > 0)
        {
            try
            {
                HideGetCrystalsScreen();
            }
            catch
            {
                Debug.Log("Mode change after purchasing failed");
            }
        }
    }


    #endregion

    void ShowUpdateScreen()
    {
    }

    /// <summary>
    /// Moving the other panel to sibling index 0 puts it first under its parent, so it is drawn
    /// behind the panel that was just opened.
    /// </summary>
    public void ShowGetCrystalsScreen()
    {
        if (!getCrystalsPanel.ScreenActivated)
        {
            getCrystalsPanel.Localize();
            getCrystalsPanel.ActivateScreen();
        }
        getExpPanel.transform.SetSiblingIndex(0);
    }
    public void HideGetCrystalsScreen()
    {
        if (getCrystalsPanel.ScreenActivated)
        {
            getCrystalsPanel.DeactivateScreen();
        }
    }
    public void ShowGetExpScreen()
    {
        if (!getExpPanel.ScreenActivated)
        {
            getExpPanel.Localize();
            getExpPanel.ActivateScreen();
        }
        getCrystalsPanel.transform.SetSiblingIndex(0);

    }

    #region event subscribes
    /// <summary>
    /// The two yields hold the body back by two frames, so it runs after this frame's Start calls.
    /// After that it disconnects again, switches to the main screen, and shows the version dialogs.
    /// </summary>
    IEnumerator StartUI()
    {
        yield return null;
        yield return null;
        Networking.Disconnect();

        ChangeMode(UIScreen.UIScreenType.MenuMainUI);

        ShowVersionProblemsInfo();

        if (RemoteSettingsManager.appVersion > PlayerSpawner.currentAppVersion)
        {
            Debug.Log("version is outdated. Installed version is: " + PlayerSpawner.currentAppVersion + " , newest version is " + RemoteSettingsManager.appVersion);

            // versionChecked is set before the dialog opens, so later runs of StartUI skip the
            // update dialog for as long as the flag stays true, even if the installed version is
            // still behind.
            if (!RemoteSettingsManager.versionChecked)
            {
                RemoteSettingsManager.versionChecked = true;
                if (!updateDialogPanel.ScreenActivated)
                {
                    updateDialogPanel.Localize();
                    updateDialogPanel.ActivateScreen();
                }
            }
        }
    }

    /// <summary>
    /// The stored flag chooses the dialog: 0 returns at once, 1 shows the panel for this client's
    /// version and 2 the panel for the server's version. Any other value shows nothing but is still
    /// reset, and resetting to 0 and saving stops the dialog from coming back on the next launch.
    /// </summary>
    private void ShowVersionProblemsInfo()
    {
        int problemClientVersion = PlayerPrefs.GetInt("ClientsVersionsMismatch", 0);

        if (problemClientVersion == 0)
            return;

        if (problemClientVersion == 1)
        {
            LocalisationManager.Initialise(myClientDepricatedPanel.gameObject);
            myClientDepricatedPanel.ActivateScreen();
        }
        else
            if (problemClientVersion == 2)
        {
            LocalisationManager.Initialise(serverDepricatedPanel.gameObject);
            serverDepricatedPanel.ActivateScreen();
        }

        PlayerPrefs.SetInt("ClientsVersionsMismatch", 0);
        PlayerPrefs.Save();
    }

    public void Exit()
    {
        Application.Quit();
    }

    public void videoAdSuccess()
    {
        CrystalsManager.ChangeCrystalsCount(1);
    }

    public void videoAdFail()
    {
    }

    public void videoAdSkipped()
    {
    }
    #endregion

    public void Share()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            string message = LanguageManager.Instance.GetTextValue("ShareMessageText");

            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            intentObject.Call<AndroidJavaObject>("setType", "text/plain");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "SUBJECT");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), message);
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("startActivity", intentObject);
        }
    }

    /// <summary>
    /// If the user is not signed in, the request is kept in ShowLeaderboardAfterLogin and the login
    /// screen is shown instead.
    /// </summary>
    public override void ShowLeaderboard()
    {
        if (Social.Active.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
        }
        else
        {
            GooglePGSHelper.ShowLeaderboardAfterLogin = true;
            ChangeMode(UIScreen.UIScreenType.MenuLoginUI);
        }
    }
    /// <summary>
    /// Works like ShowLeaderboard: it syncs to the cloud when signed in, or else sets
    /// SaveAfterLogin and opens the login screen.
    /// </summary>
    public void SaveGameInCloud()
    {
        if (Social.localUser.authenticated)
        {
            Debug.Log("PGS Sync Call MenuManager");
            GooglePGSHelper.CloudSynchronise(false);
            ChangeMode(UIScreen.UIScreenType.MenuMainUI);
        }
        else
        {
            GooglePGSHelper.SaveAfterLogin = true;
            ChangeMode(UIScreen.UIScreenType.MenuLoginUI);
        }
    }


    public void ShowGPLoginDialog()
    {
        ChangeMode(UIScreen.UIScreenType.MenuLoginUI);
    }


    /// <summary>
    /// Each key is built by concatenation, so "game_level" + 1 becomes "game_level1". A key is
    /// written as 1 only when it is absent or holds 0, which means any other stored value stays as
    /// it is. All writes are saved once at the end.
    /// </summary>
    void UnlockStartContent()
    {
        if (PlayerPrefs.GetInt("game_level" + 1, 0) == 0)
        {
            PlayerPrefs.SetInt("game_level" + 1, 1);
        }
        if (PlayerPrefs.GetInt("game_level" + 0, 0) == 0)
        {
            PlayerPrefs.SetInt("game_level" + 0, 1);
        }

        if (PlayerPrefs.GetInt(ArmoryManager.plUnl + 6, 0) == 0)
        {
            PlayerPrefs.SetInt(ArmoryManager.plUnl + 6, 1);
        }
        if (PlayerPrefs.GetInt(ArmoryManager.drUnl + 0, 0) == 0)
        {
            PlayerPrefs.SetInt(ArmoryManager.drUnl + 0, 1);
        }
        if (PlayerPrefs.GetInt(ArmoryManager.wpUnl + 0, 0) == 0)
        {
            PlayerPrefs.SetInt(ArmoryManager.wpUnl + 0, 1);
        }
        if (PlayerPrefs.GetInt(ArmoryManager.wpUnl + 20, 0) == 0)
        {
            PlayerPrefs.SetInt(ArmoryManager.wpUnl + 20, 1);
        }
        if (PlayerPrefs.GetInt(ArmoryManager.wpUnl + 30, 0) == 0)
        {
            PlayerPrefs.SetInt(ArmoryManager.wpUnl + 30, 1);
        }
        if (PlayerPrefs.GetInt(ArmoryManager.mwUnl + 0, 0) == 0)
        {
            PlayerPrefs.SetInt(ArmoryManager.mwUnl + 0, 1);
        }
        if (PlayerPrefs.GetInt(ArmoryManager.mtUnl + 0, 0) == 0)
        {
            PlayerPrefs.SetInt(ArmoryManager.mtUnl + 0, 1);
        }
        if (PlayerPrefs.GetInt(ArmoryManager.peUnl + 0, 0) == 0)
        {
            PlayerPrefs.SetInt(ArmoryManager.peUnl + 0, 1);
        }
        PlayerPrefs.Save();


    }

    /// <summary>
    /// The events are static, so unsubscribing in OnDisable is what stops them from calling back
    /// into a disabled or destroyed menu.
    /// </summary>
    void OnEnable()
    {
        eventsSubscribe();
        Networking.Disconnect();
    }

    void OnDisable()
    {
        eventsUnSubscribe();
        StopAllCoroutines();
    }

    void eventsSubscribe()
    {
        AdManager.onVideoAdShowFinished += videoAdSuccess;
        CrystalsManager.OnChangeCrystalsCount += ShowNotification;
    }
    void eventsUnSubscribe()
    {
        AdManager.onVideoAdShowFinished -= videoAdSuccess;
        CrystalsManager.OnChangeCrystalsCount -= ShowNotification;
    }

    /// <summary>
    /// GetKey is true on every frame the key is held, so only the escapeCooldown flag keeps one
    /// press from being handled many times; each press that is handled starts EscapeCooldownCor.
    /// The order is: close the newest single screen, else offer to exit from the default screen,
    /// else go back to the default screen.
    /// </summary>
    void Update()
    {
        if (Input.GetKey(KeyCode.Escape) && !escapeCooldown)
        {
            if (singleScreens.Count > 0)
            {
                CloseLastSingleScreen();
            }
            else
                if (activeUiScreen.screenType == defaultScreen)
            {
                if (!exitDialogPanel.ScreenActivated)
                {
                    exitDialogPanel.Localize();
                    exitDialogPanel.ActivateScreen();
                }

            }
            else
            {
                GoToDefaultScreen();
            }

            StartCoroutine(EscapeCooldownCor());
        }

    }

    void OnApplicationQuit()
    {
    }

    public void OnApplicationPause(bool paused)
    {
    }

    /// <summary>
    /// The base lookups run first, and after them come the name-based EventSystem search, the
    /// AdManager search and the AudioSource used for click sounds.
    /// </summary>
    protected override void FindComponents()
    {
        base.FindComponents();
        EventSystem = GameObject.Find("EventSystem");
        adManager = GameObject.FindObjectOfType<AdManager>();

        clickSource = transform.GetComponent<AudioSource>();
    }
}
