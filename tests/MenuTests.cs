/*
 * Runs the menu scene under xUnit through the Host harness. The constructor resets Host, signs out
 * of Play Games, clears the post-login flags and remote settings, and registers BuildMenu as the
 * factory for the "menu" scene. Tests load that scene and drive it with clicks, Escape presses,
 * direct MenuManager calls or ButtonsListener callbacks, advancing simulated time with Host.Run.
 * They then check which UIScreen is activated, along with saved PlayerPrefs, texts and captured
 * console output. The fields below are assigned only by BuildMenu, so they point at the copy of
 * the scene it built last.
 */
using System;
using System.IO;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static MatchSetup;

// The "menu" scene as it is built for the start: a canvas with
// MenuManager, its screens and panels, the crystals bar, the ad manager and the main camera.
public class MenuTests
{
    /// <summary>
    /// Handles into the built scene that let tests reach screens, toggles and texts directly; they
    /// stay null until BuildMenu runs.
    /// </summary>
    MenuManager menu;
    /// <summary>
    /// The AudioSource on the canvas root; tests read isPlaying on it to tell whether a click made
    /// a sound.
    /// </summary>
    AudioSource clickSource;
    Text crystalsText;
    UIScreen main, settings, login, levels, tutorial;
    Toggle soundsToggle, thirdPersonToggle;
    GameObject coopBanner, singleBanner, loadingPanel;
    Text updateText, plusNotice;
    ButtonsListener listener;

    /// <summary>
    /// xUnit creates a new instance for each test, so this runs before every test. versionChecked
    /// and the two login flags are static and would otherwise keep the values a previous test left
    /// behind.
    /// </summary>
    public MenuTests()
    {
        Host.Reset();
        PlayGamesPlatform.Instance.SignOut();
        GooglePGSHelper.ShowLeaderboardAfterLogin = false;
        GooglePGSHelper.SaveAfterLogin = false;
        RemoteSettingsManager.versionChecked = false;
        RemoteSettingsFile(null);
        Host.RegisterScene("menu", BuildMenu);
    }

    /// <summary>
    /// Returns the same toggle so creation, switching on and assignment fit in one expression. In
    /// BuildMenu this runs before AddListener, so switching the toggle on does not call the test's
    /// listeners.
    /// </summary>
    static Toggle On(Toggle toggle)
    {
        toggle.isOn = true;
        return toggle;
    }

    /// <summary>
    /// Creates a CanvasGroup object named after the screen type, so MenuSettingsUI gives an object
    /// named "MenuSettingsUI", which Click can find by name. The UIScreen subclass is added to that
    /// object. Because the canvas root is inactive while BuildMenu runs, screenType is set before
    /// the component's Awake runs.
    /// </summary>
    static T Screen<T>(Transform canvas, UIScreen.UIScreenType type) where T : UIScreen
    {
        T screen = Ui<CanvasGroup>(type.ToString(), canvas).gameObject.AddComponent<T>();
        screen.screenType = type;
        return screen;
    }

    /// <summary>
    /// Works like Screen but with the plain UISingleScreenBase and no screen type; MenuManager's
    /// dialog fields are filled with these.
    /// </summary>
    static UISingleScreenBase Panel(Transform canvas, string name)
    {
        return Ui<CanvasGroup>(name, canvas).gameObject.AddComponent<UISingleScreenBase>();
    }

    /// <summary>
    /// Adds a Button with a ChangeModeButton that names the screen to switch to and the game mode
    /// to set; the settings button passes null as its mode.
    /// </summary>
    static Button ModeButton(Transform parent, string name, UIScreen.UIScreenType type, string gameMode)
    {
        Button button = Ui<Button>(name, parent);
        ChangeModeButton mode = button.gameObject.AddComponent<ChangeModeButton>();
        mode.uiType = type;
        mode.setGameMode = gameMode;
        return button;
    }

    /// <summary>
    /// Builds the menu scene in code. The canvas root is deactivated first and reactivated only in
    /// the last step. As a result, every component under it receives its references (screens,
    /// panels, toggles, banners, notification panels) before Unity runs its Awake, OnEnable and
    /// Start.
    /// </summary>
    void BuildMenu()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioSource>();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        new GameObject("AdManager").AddComponent<AdManager>();
        new GameObject("RemoteSettings").AddComponent<RemoteSettingsManager>();

        GameObject root = new GameObject("Canvas");
        root.SetActive(false);
        Transform canvas = root.transform;
        menu = root.AddComponent<MenuManager>();
        clickSource = root.AddComponent<AudioSource>();
        listener = root.AddComponent<ButtonsListener>();
        Transform bar = Ui<CrystalsManager>("TopBar", canvas).transform;
        crystalsText = Ui<Text>("CrystalsCountText", bar);
        Ui<ExperienceVisualizer>("Rank", bar).rankSprites = new[] { new Sprite() };

        main = Screen<UIScreenSimple>(canvas, UIScreen.UIScreenType.MenuMainUI);
        ModeButton(main.transform, "SettingsButton", UIScreen.UIScreenType.MenuSettingsUI, null);
        ModeButton(main.transform, "CoopButton", UIScreen.UIScreenType.MenuLevelsListUI, "PVE");

        UIScreenSettings settingsScreen = Screen<UIScreenSettings>(canvas, UIScreen.UIScreenType.MenuSettingsUI);
        settings = settingsScreen;
        SoundHandler sound = settings.gameObject.AddComponent<SoundHandler>();
        sound.isMenu = true;
        SettingsManager settingsManager = settings.gameObject.AddComponent<SettingsManager>();
        // The listeners are added after the toggle is switched on, so building the scene does not
        // call setSounds or setMusic, but a later isOn change made by a test does.
        soundsToggle = On(Ui<Toggle>("SoundsToggle", settings.transform));
        soundsToggle.onValueChanged.AddListener(on => sound.setSounds());
        On(Ui<Toggle>("MusicToggle", settings.transform)).onValueChanged.AddListener(on => sound.setMusic());
        // The same Toggle is handed to SettingsManager and kept in a field, so the test reads
        // exactly the state the manager sets.
        thirdPersonToggle = settingsManager.thirdPersonToggle = On(Ui<Toggle>("ThirdPersonToggle", settings.transform));
        thirdPersonToggle.onValueChanged.AddListener(settingsManager.SetThirdPersonMode);
        // AndroidSignsInAtStartAndSettingsShowIt tells which of these two panels is shown by
        // whether its anchoredPosition is zero.
        Transform gpPanels = Ui<RectTransform>("GooglePlayPanels", settings.transform);
        settingsScreen.gpSignInPanel = Ui<RectTransform>("SignIn", gpPanels).gameObject;
        settingsScreen.gpSignedInPanel = Ui<RectTransform>("SignedIn", gpPanels).gameObject;

        login = Screen<UIScreenSimple>(canvas, UIScreen.UIScreenType.MenuLoginUI);
        tutorial = Screen<UIScreenTutorial>(canvas, UIScreen.UIScreenType.MenuTutorialUI);
        TutorialUIManager pages = Ui<TutorialUIManager>("Tutorial", tutorial.transform);
        // Two pages let TutorialStartsAtFirstPage check that the first is shown and the second
        // hidden.
        pages.tutorialPages = new[] { Ui<Text>("Page1", pages.transform).gameObject, Ui<Text>("Page2", pages.transform).gameObject };

        UIScreenLevelsList levelsList = Screen<UIScreenLevelsList>(canvas, UIScreen.UIScreenType.MenuLevelsListUI);
        levels = levelsList;
        // Each of the four mode banners is a plain Text object; only the single and coop banners
        // are kept in fields, for the mode-button test.
        levelsList.singleplayerModeBannerPanel = singleBanner = Ui<Text>("SingleBanner", levels.transform).gameObject;
        levelsList.multiplayerModeCoopBannerPanel = coopBanner = Ui<Text>("CoopBanner", levels.transform).gameObject;
        levelsList.multiplayerModeDmBannerPanel = Ui<Text>("DmBanner", levels.transform).gameObject;
        levelsList.multiplayerModeAssaultBannerPanel = Ui<Text>("AssaultBanner", levels.transform).gameObject;

        menu.exitDialogPanel = Panel(canvas, "ExitDialogPanel");
        menu.getExpPanel = Panel(canvas, "GetExpPanel");
        menu.updateDialogPanel = Panel(canvas, "UpdateDialogPanel");
        updateText = Ui<Text>("UpdateDialogText", menu.updateDialogPanel.transform);
        // The text starts as its own object name so the update test can see it replaced by the
        // update message.
        updateText.text = "UpdateDialogText";
        menu.myClientDepricatedPanel = Panel(canvas, "ClientOutdatedPanel");
        menu.serverDepricatedPanel = Panel(canvas, "ServerOutdatedPanel");
        menu.getCrystalsPanel = Panel(canvas, "GetCrystalsPanel");
        AdLoadingPanel adLoading = Ui<AdLoadingPanel>("WatchVideoButton", menu.getCrystalsPanel.transform);
        // The video loading text; FinishedVideoGivesOneCrystal expects it active right after load
        // and inactive after 0.5 s.
        adLoading.loadingPanel = loadingPanel = Ui<Text>("VideoLoadingText", adLoading.transform).gameObject;
        NotificationsManager notifications = Ui<NotificationsManager>("Notifications", canvas);
        // Panels are indexed by NotificationsManager.NotificationType cast to int. Only three are
        // built, so the PlusCrystal lookup below needs that value to be 0, 1 or 2.
        notifications.notificationPanels = new NotificationPanel[3];
        for (int i = 0; i < 3; i++)
        {
            NotificationPanel notice = Ui<CanvasGroup>("Notice" + i, notifications.transform).gameObject.AddComponent<NotificationPanel>();
            // A maxShowTime of 1 s lets FinishedVideoGivesOneCrystal see the "+1" notice disappear
            // within Host.Run(1f).
            notice.maxShowTime = 1f;
            notice.varText = Ui<Text>("NoticeText" + i, notice.transform);
            notice.gameObject.SetActive(false);
            notifications.notificationPanels[i] = notice;
        }
        plusNotice = notifications.notificationPanels[(int)NotificationsManager.NotificationType.PlusCrystal].varText;
        root.SetActive(true);
    }

    /// <summary>
    /// Loads the registered menu scene, then lets half a second of simulated time pass so start-up
    /// work spread over frames is done before assertions.
    /// </summary>
    void LoadMenu()
    {
        SceneManager.LoadScene("menu");
        Host.Run(0.5f);
    }

    /// <summary>
    /// Calls the Button's pointer-click handler directly, as a tap would, then runs 0.5 s.
    /// GameObject.Find only returns active objects, so the button's screen must be showing.
    /// </summary>
    void Click(string name)
    {
        GameObject.Find(name).GetComponent<Button>().OnPointerClick(new PointerEventData(null));
        Host.Run(0.5f);
    }

    /// <summary>
    /// Presses Escape for one Host input step and runs 0.5 s so the menu handles a single back
    /// action.
    /// </summary>
    void Escape()
    {
        Host.SetKey(KeyCode.Escape);
        Host.Run(0.5f);
    }

    /// <summary>
    /// Captures what the action writes to Console.Out and restores the previous writer in finally,
    /// even if the action throws. The Google Play tests and the share test read calls made on the
    /// platform's side from this text.
    /// </summary>
    static string Printed(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return printed.ToString();
    }

    // Menu start
    [Fact]
    public void MenuStartsOnMainScreenWithSavedCrystalsAndStartContent()
    {
        // A fresh profile opens on the main screen with zero crystals, and start-up sets the
        // PlayerPrefs key built from ArmoryManager.plUnl and 6 to 1.
        LoadMenu();
        Assert.True(main.ScreenActivated);
        Assert.False(settings.ScreenActivated);
        Assert.Equal(1, PlayerPrefs.GetInt(ArmoryManager.plUnl + 6));
        Assert.Equal("0", crystalsText.text);

        // The count is read back from saved data on the next load, so the bar shows "7" after
        // reloading.
        CrystalsManager.ChangeCrystalsCount(7);
        LoadMenu();
        Assert.Equal("7", crystalsText.text);
    }

    [Fact]
    public void VersionMismatchNoticeShowsOnce()
    {
        // A saved mismatch value of 2 opens the server-outdated panel, not the client-outdated
        // one. The second load in this test shows nothing, so the notice appears only on the first
        // load after the value is saved.
        PlayerPrefs.SetInt("ClientsVersionsMismatch", 2);
        LoadMenu();
        Assert.True(menu.serverDepricatedPanel.ScreenActivated);
        Assert.False(menu.myClientDepricatedPanel.ScreenActivated);

        LoadMenu();
        Assert.False(menu.serverDepricatedPanel.ScreenActivated);
    }

    [Fact]
    public void NewerAppVersionShowsUpdateDialogOnce()
    {
        // A remote appVersion equal to the current one keeps the dialog closed. One higher opens
        // it with the update message, and a further load in the same test does not show it again.
        RemoteSettingsFile("appVersion=" + PlayerSpawner.currentAppVersion);
        LoadMenu();
        Assert.False(menu.updateDialogPanel.ScreenActivated);

        RemoteSettingsFile("appVersion=" + (PlayerSpawner.currentAppVersion + 1));
        LoadMenu();
        Assert.True(menu.updateDialogPanel.ScreenActivated);
        Assert.Equal("A new version of the game is out. Update now?", updateText.text);

        LoadMenu();
        Assert.False(menu.updateDialogPanel.ScreenActivated);
    }

    // Menu navigation and back
    [Fact]
    public void ModeButtonChangesScreenAndGameModeWithClick()
    {
        // One click switches to the levels list and deactivates the main screen's object. It shows
        // only the coop banner, matching the PVE mode the button set, and plays the click sound
        // from the canvas source.
        LoadMenu();
        Click("CoopButton");
        Assert.True(levels.ScreenActivated);
        Assert.False(main.gameObject.activeSelf);
        Assert.True(coopBanner.activeSelf);
        Assert.False(singleBanner.activeSelf);
        Assert.True(clickSource.isPlaying);
    }

    [Fact]
    public void EscapeClosesNewestPanelThenOffersExit()
    {
        // Panels opened last close first: the first Escape closes getExp, the second closes
        // getCrystals. With nothing open, the third Escape shows the exit dialog over the main
        // screen, and Exit asks Host to quit.
        LoadMenu();
        menu.ShowGetCrystalsScreen();
        menu.ShowGetExpScreen();
        Escape();
        Assert.False(menu.getExpPanel.ScreenActivated);
        Assert.True(menu.getCrystalsPanel.ScreenActivated);
        Escape();
        Assert.False(menu.getCrystalsPanel.ScreenActivated);
        Assert.False(menu.exitDialogPanel.ScreenActivated);

        Escape();
        Assert.True(menu.exitDialogPanel.ScreenActivated);
        Assert.True(main.ScreenActivated);
        menu.Exit();
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void HeldEscapeGoesBackOnceToDefaultScreen()
    {
        LoadMenu();
        Click("SettingsButton");
        // Escape is set on two frames in a row with no time run between them, as if the key were
        // held. The menu still goes back only one step, from settings to main, and does not go on
        // to open the exit dialog.
        for (int i = 0; i < 2; i++)
        {
            Host.SetKey(KeyCode.Escape);
            Host.Frame();
        }
        Host.Run(0.5f);
        Assert.True(main.ScreenActivated);
        Assert.False(settings.ScreenActivated);
        Assert.False(menu.exitDialogPanel.ScreenActivated);
    }

    // Settings
    [Fact]
    public void SoundToggleIsSavedAndObeyed()
    {
        LoadMenu();
        // Switching the toggle off writes enableSounds as 0 at once; the default of 1 passed to
        // GetInt would show if nothing had been written. The next click then makes no sound.
        soundsToggle.isOn = false;
        Assert.Equal(0, PlayerPrefs.GetInt("enableSounds", 1));
        Click("SettingsButton");
        Assert.False(clickSource.isPlaying);

        LoadMenu();
        Assert.False(soundsToggle.isOn);

        // Outside the menu the flag that sounds read is the toggle's.
        SceneManager.LoadScene("level");
        // The level scene is built by hand with the pause object kept inactive while the toggles
        // and SoundHandler are added, as BuildMenu does. After activation enableSounds is still
        // false, and switching this scene's toggle on sets it to true.
        new GameObject("Main Camera").AddComponent<AudioSource>();
        GameObject level = new GameObject("Pause");
        level.SetActive(false);
        Toggle sounds = Ui<Toggle>("SoundsToggle", level.transform);
        Ui<Toggle>("MusicToggle", level.transform);
        SoundHandler handler = level.AddComponent<SoundHandler>();
        sounds.onValueChanged.AddListener(on => handler.setSounds());
        level.SetActive(true);
        Assert.False(SettingsManager.enableSounds);
        sounds.isOn = true;
        Assert.True(SettingsManager.enableSounds);
    }

    [Fact]
    public void ThirdPersonModeIsSavedAndAnnounced()
    {
        // announced starts true so the assert proves the event delivered false. The handler is
        // removed before asserting because the event is static and would outlive this test.
        bool announced = true;
        SettingsManager.ThirdPersonModeChangeEvent listen = on => announced = on;
        SettingsManager.OnThirdPersonModeChange += listen;
        LoadMenu();
        thirdPersonToggle.isOn = false;
        SettingsManager.OnThirdPersonModeChange -= listen;
        Assert.False(announced);
        Assert.False(SettingsManager.enableThirdPersonMode);

        LoadMenu();
        Assert.False(thirdPersonToggle.isOn);
        Assert.False(SettingsManager.enableThirdPersonMode);
        // The mode is switched back on after the checks, which raises the change event again with
        // no test handler attached.
        thirdPersonToggle.isOn = true;
    }

    [Fact]
    public void ControlsEditorMovesControlWithinBordersAndReportsIt()
    {
        // The editor is built inactive and activated only after the control has its 200 by 200
        // borders. Trace: the pointer goes down at (10, 0) and drags to (60, 50), a move of (50,
        // 50). The test expects that neither the drag to x = 500, outside the borders, nor the
        // drag after a frame with two touches changes the reported position.
        GameObject editor = new GameObject("ControlsSettings");
        editor.SetActive(false);
        editor.AddComponent<CanvasGroup>();
        UISingleScreenControlsSettings screen = editor.AddComponent<UISingleScreenControlsSettings>();
        RectTransform borders = Ui<RectTransform>("Borders", editor.transform);
        borders.sizeDelta = new Vector2(200, 200);
        ControlElementVisualizer control = Ui<ControlElementVisualizer>("Joystick", editor.transform);
        control.borders = borders;
        editor.SetActive(true);
        bool opened = false;
        Vector2 reported = Vector2.zero;
        EventsAgregator.ControlElementsSettingsScreenActivatedEvent open = () => opened = true;
        EventsAgregator.ControlElementPositionChangeEvent moved = p => reported = p;
        EventsAgregator.OnControlElementsSettingsScreenActivated += open;
        EventsAgregator.OnControlElementPositionChange += moved;
        // The static handlers are removed in finally even if a call throws, so they cannot catch
        // events raised by later tests.
        try
        {
            screen.ActivateScreen();
            control.OnPointerDown(new PointerEventData(null) { position = new Vector2(10, 0) });
            control.OnDrag(new PointerEventData(null) { position = new Vector2(60, 50) });
            control.OnDrag(new PointerEventData(null) { position = new Vector2(500, 50) });
            Host.SetTouches(new Touch(), new Touch());
            Host.Frame();
            control.OnDrag(new PointerEventData(null) { position = new Vector2(30, 50) });
            control.OnEndDrag(new PointerEventData(null));
        }
        finally
        {
            EventsAgregator.OnControlElementsSettingsScreenActivated -= open;
            EventsAgregator.OnControlElementPositionChange -= moved;
        }
        Assert.True(opened);
        Assert.Equal(new Vector2(50, 50), reported);
    }

    [Fact]
    public void TutorialStartsAtFirstPage()
    {
        LoadMenu();
        TutorialUIManager pages = tutorial.GetComponentInChildren<TutorialUIManager>();
        // The first page is hidden by hand before switching, so the assert shows that opening the
        // tutorial screen turns page one back on and keeps page two off.
        pages.tutorialPages[0].SetActive(false);
        menu.ChangeMode(UIScreen.UIScreenType.MenuTutorialUI);
        Assert.True(pages.tutorialPages[0].activeSelf);
        Assert.False(pages.tutorialPages[1].activeSelf);
    }

    // Google Play Games
    [Fact]
    public void LeaderboardAsksForSignInThenOpens()
    {
        LoadMenu();
        // While signed out, ShowLeaderboard prints nothing and moves to the login screen. A
        // successful sign-in callback opens the leaderboard itself and returns to the main screen,
        // after which ShowLeaderboard opens it directly.
        Assert.Equal("", Printed(menu.ShowLeaderboard));
        Host.Run(0.5f);
        Assert.True(login.ScreenActivated);

        Assert.Contains("leaderboard UI opened", Printed(() => listener.GPsignIn(true)));
        Host.Run(0.5f);
        Assert.True(main.ScreenActivated);
        Assert.Contains("leaderboard UI opened", Printed(menu.ShowLeaderboard));
    }

    [Fact]
    public void CloudSaveKeepsTheRankForTheNextSignIn()
    {
        // The cloud save file lies beside PlayerPrefs and is deleted first, so no earlier run's
        // save can supply the rank.
        File.Delete(BesidePlayerPrefs("CloudSave-rank.dat"));
        LoadMenu();
        int rankFive = ExperienceVisualizer.GetExpCount(5f);
        CrystalsManager.SetExperienceCount(rankFive);
        // Saving while signed out leads to the login screen. After signing in, the rank-5
        // experience is saved, so signing out, dropping to rank 2 and signing in again brings back
        // the rank-5 amount.
        menu.SaveGameInCloud();
        Host.Run(0.5f);
        Assert.True(login.ScreenActivated);
        listener.GPsignIn(true);
        Host.Run(0.5f);
        Assert.True(main.ScreenActivated);

        listener.GPsignOut();
        CrystalsManager.SetExperienceCount(ExperienceVisualizer.GetExpCount(2f));
        listener.GPsignIn(true);
        Assert.Equal(rankFive, CrystalsManager.GetExperienceCount());
        Host.Run(0.5f);
        Assert.True(main.gameObject.activeSelf);
    }

    [Fact]
    public void AndroidSignsInAtStartAndSettingsShowIt()
    {
        // The platform is set to Android before loading, so the menu signs in on start. Settings
        // then shows the signed-in panel at anchoredPosition zero. After sign-out the sign-in
        // panel is at zero and the signed-in one is moved away.
        Host.platform = RuntimePlatform.Android;
        LoadMenu();
        Assert.True(PlayGamesPlatform.Instance.IsAuthenticated());
        menu.ChangeMode(UIScreen.UIScreenType.MenuSettingsUI);
        UIScreenSettings settingsScreen = (UIScreenSettings)settings;
        Assert.Equal(Vector2.zero, settingsScreen.gpSignedInPanel.GetComponent<RectTransform>().anchoredPosition);

        listener.GPsignOut();
        Assert.False(PlayGamesPlatform.Instance.IsAuthenticated());
        Assert.Equal(Vector2.zero, settingsScreen.gpSignInPanel.GetComponent<RectTransform>().anchoredPosition);
        Assert.NotEqual(Vector2.zero, settingsScreen.gpSignedInPanel.GetComponent<RectTransform>().anchoredPosition);
    }

    // Rewarded ads
    [Fact]
    public void FinishedVideoGivesOneCrystal()
    {
        // LoadScene is called without LoadMenu so the loading text can be checked before any time
        // passes.
        SceneManager.LoadScene("menu");
        Assert.True(loadingPanel.activeSelf);
        Host.Run(0.5f);
        Assert.False(loadingPanel.activeSelf);

        menu.ShowGetCrystalsScreen();
        // One finished rewarded video adds exactly 1 crystal and updates the bar. It also closes
        // the get-crystals panel and shows "+1" for up to the panel's 1 s maxShowTime.
        menu.ShowAd("rewardedVideo");
        Host.Run(0.5f);
        Assert.Equal(1, CrystalsManager.GetCrystalsCount());
        Assert.Equal("1", crystalsText.text);
        Assert.False(menu.getCrystalsPanel.ScreenActivated);
        Assert.True(plusNotice.gameObject.activeInHierarchy);
        Assert.Equal("+1", plusNotice.text);
        Host.Run(1f);
        Assert.False(plusNotice.gameObject.activeInHierarchy);

        // With MenuManager disabled, a second ShowAd leaves the count at 1.
        menu.enabled = false;
        menu.ShowAd("rewardedVideo");
        Assert.Equal(1, CrystalsManager.GetCrystalsCount());
    }

    // Share, rate, more games
    [Fact]
    public void ShareRateAndMoreGamesOpenTheirPages()
    {
        LoadMenu();
        // Rate and more-games print OpenURL lines for store pages. Share prints nothing on the
        // default platform and, on Android, prints the intent extra carrying the localized
        // ShareMessageText.
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=", Printed(menu.Rate));
        Assert.Contains("OpenURL: https://play.google.com/store/apps/dev?id=", Printed(menu.ShowMoreGames));
        Assert.Equal("", Printed(menu.Share));

        Host.platform = RuntimePlatform.Android;
        Assert.Contains("putExtra(, " + SmartLocalization.LanguageManager.Instance.GetTextValue("ShareMessageText") + ")", Printed(menu.Share));
    }
}
