// The start: does Unity's part for the menu scene. It builds the scene's objects, loads "menu",
// then plays it from standard input: "click NAME", "key NAME", "wait SECONDS", "quit".
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    static Transform canvas;

    /// <summary>
    /// Drives the menu from text: after one half-second run and a first report, each input line
    /// runs one command, then another half-second, then a fresh report. The loop ends on "quit", at
    /// the end of input, or once Host.QuitRequested is set.
    /// </summary>
    static void Main()
    {
        // BuildMenu is registered under "menu" before LoadScene, so that loading the scene has a
        // builder for its objects.
        Host.RegisterScene("menu", BuildMenu);
        SceneManager.LoadScene("menu");
        // This first run lets the freshly built objects start before the first report is printed.
        Host.Run(0.5f);
        Show();

        string line;
        // QuitRequested is tested before reading, so no further input line is consumed after a
        // quit request. A null from ReadLine (end of input) also ends the loop.
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Splitting into at most two parts keeps the argument whole, so "click Get Crystals"
            // gives the command "click" and the argument "Get Crystals". A blank line gives a
            // single "" that matches no command but still gets the run and the report below.
            string[] words = line.Trim().Split(' ', 2);
            string arg = words.Length > 1 ? words[1] : "";
            // An unknown key name falls back to KeyCode 0; Enum.TryParse here is case-sensitive,
            // so "Escape" parses and "escape" does not. An unreadable wait length runs for 0
            // seconds. Seconds are parsed with the invariant culture, so "1.5" always uses a dot.
            if (words[0] == "quit")
                break;
            else if (words[0] == "click")
                Click(arg);
            else if (words[0] == "key")
                Host.SetKey(Enum.TryParse(arg, out KeyCode key) ? key : 0);
            else if (words[0] == "wait")
                Host.Run(float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float seconds) ? seconds : 0f);
            else if (words[0] != "")
                Console.WriteLine("? click NAME | key NAME | wait SECONDS | quit");
            // Long enough for a fade (0.2 s) and the Escape cooldown (0.3 s).
            Host.Run(0.5f);
            // Printed after every line, unknown commands included, so each command's effect is
            // visible.
            Show();
        }
        // Unity writes PlayerPrefs when the player quits.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Only the first matching Selectable counts, by exact GameObject name and only if it is
    /// visible. Toggles are flipped by setting isOn, which runs their onValueChanged listeners.
    /// Anything else goes through Button.OnPointerClick, so the button's own interactable check
    /// applies before onClick runs.
    /// </summary>
    static void Click(string name)
    {
        // FindObjectsOfType skips inactive objects, and Visible then also rejects anything under a
        // screen or panel whose ScreenActivated is false.
        GameObject target = GameObject.FindObjectsOfType<Selectable>().Select(s => s.gameObject).FirstOrDefault(g => g.name == name && Visible(g.transform));
        if (target == null)
            Console.WriteLine("no visible " + name);
        else if (target.GetComponent<Toggle>() != null)
            target.GetComponent<Toggle>().isOn = !target.GetComponent<Toggle>().isOn;
        else
            target.GetComponent<Button>().OnPointerClick(new PointerEventData(GameObject.FindObjectOfType<EventSystem>()));
    }

    // Hidden: under an inactive object, or under a screen or panel that is not shown.
    static bool Visible(Transform t)
    {
        // The walk goes from t itself up through every parent to the root. activeInHierarchy
        // catches inactive ancestors, and the screen test catches screens that are active objects
        // but not shown. For example, GetExpPanelText is hidden while GetExpPanel is not
        // activated.
        for (; t != null; t = t.parent)
        {
            UISingleScreenBase screen = t.GetComponent<UISingleScreenBase>();
            if (!t.gameObject.activeInHierarchy || (screen != null && !screen.ScreenActivated))
                return false;
        }
        // This is reached only when no level up to the root was inactive or an unshown screen.
        return true;
    }

    /// <summary>
    /// Prints four report lines and a blank line. Screens are listed by screenType and panels by
    /// object name. Visible non-empty Text objects are listed as "name: text", and visible
    /// Selectables by name, with toggles marked as on or off.
    /// </summary>
    static void Show()
    {
        // The activated screens are gathered once and split. UIScreen subclasses go on the
        // "screen" line and every other UISingleScreenBase on the "panels" line.
        UISingleScreenBase[] shown = GameObject.FindObjectsOfType<UISingleScreenBase>().Where(s => s.ScreenActivated).ToArray();
        Console.WriteLine("screen: " + string.Join(", ", shown.OfType<UIScreen>().Select(s => s.screenType)));
        Console.WriteLine("panels: " + string.Join(", ", shown.Where(s => !(s is UIScreen)).Select(s => s.name)));
        // Labels still holding "" are left out, e.g. CrystalsCountText until something fills it.
        Console.WriteLine("labels: " + string.Join(" | ", GameObject.FindObjectsOfType<Text>().Where(t => t.text != "" && Visible(t.transform)).Select(t => t.name + ": " + t.text)));
        // For example: "SoundsToggle (on), MusicToggle (on)".
        Console.WriteLine("buttons: " + string.Join(", ", GameObject.FindObjectsOfType<Selectable>().Where(s => Visible(s.transform)).Select(s => s is Toggle ? s.name + (((Toggle)s).isOn ? " (on)" : " (off)") : s.name)));
        Console.WriteLine();
    }

    // A UI object under parent, with a RectTransform, made while the scene's objects are still
    // inactive.
    static GameObject Ui(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        // Adding a RectTransform turns the object's Transform into one, so later code can read
        // go.transform or GetComponent<RectTransform>() as a rect.
        go.AddComponent<RectTransform>();
        return go;
    }

    /// <summary>
    /// Returns the new component, not the object; callers reach .gameObject to add more components.
    /// </summary>
    static T Ui<T>(string name, Transform parent) where T : Component
    {
        return Ui(name, parent).AddComponent<T>();
    }

    static Text Label(string name, Transform parent, string text)
    {
        Text label = Ui<Text>(name, parent);
        label.text = text;
        return label;
    }

    static Button ButtonTo(string name, Transform parent, Action onClick)
    {
        // The listener wraps onClick in a lambda because onClick.AddListener takes a UnityAction,
        // which an Action cannot be passed as directly.
        Button button = Ui<Image>(name, parent).gameObject.AddComponent<Button>();
        button.onClick.AddListener(() => onClick());
        return button;
    }

    // Unity's toggles start on.
    static Toggle Toggle(string name, Transform parent)
    {
        // Set at creation, before any listener is added (as in BuildMenu), so no onValueChanged
        // listener runs here.
        Toggle toggle = Ui<Toggle>(name, parent);
        toggle.isOn = true;
        return toggle;
    }

    static T MakeScreen<T>(UIScreen.UIScreenType type) where T : UIScreen
    {
        // Each screen's object is named after its type, e.g. "MenuSettingsUI", and is a direct
        // child of canvas. canvas must therefore be set before this is called.
        T screen = Ui<CanvasGroup>(type.ToString(), canvas).gameObject.AddComponent<T>();
        screen.screenType = type;
        return screen;
    }

    static UISingleScreenBase Panel(string name, string text)
    {
        return Panel<UISingleScreenBase>(name, text);
    }

    static T Panel<T>(string name, string text) where T : UISingleScreenBase
    {
        // Every panel sits directly under canvas, with one child label named name + "Text". For
        // example, Panel("ExitDialogPanel", "ExitDialogText") reports "ExitDialogPanelText:
        // ExitDialogText".
        T panel = Ui<CanvasGroup>(name, canvas).gameObject.AddComponent<T>();
        Label(name + "Text", panel.transform, text);
        return panel;
    }

    // A tier of the experience shop: its button, with the rank it gives and its price.
    static ExpBonusButton ExpTier(int tier, int price, int level, Transform parent)
    {
        // The Button on this object gets no listener here. The ExpBonusButton returned is built
        // with new and is not a component. Its rank label starts as "Rank" and its price label
        // starts empty.
        GameObject button = Ui<Image>("ExpTier" + tier + "Button", parent).gameObject;
        button.AddComponent<Button>();
        return new ExpBonusButton
        {
            tier = tier,
            price = price,
            level = level,
            bonusButton = button,
            bonusCountText = Label("ExpTier" + tier + "RankText", button.transform, "Rank"),
            priceText = Label("ExpTier" + tier + "PriceText", button.transform, "")
        };
    }

    // The menu's demo: the spawner with the tank that the menu camera follows.
    static void BuildDemo(GameObject camera)
    {
        new GameObject("PlayerSpawnPosPVE");
        // The tank gets the camera anchors that the menu camera and spawner read.
        GameObject tank = Host.Prefab("DemoTank");
        ComponentFinder parts = tank.AddComponent<ComponentFinder>();
        // The third-person anchor sits directly under the tank.
        parts.cameraPosThirdPerson = new GameObject("CameraPosThirdPerson").transform;
        parts.cameraPosThirdPerson.SetParent(tank.transform);
        parts.cameraPosTwinStick = new GameObject("CameraPosTwinStick").transform;
        // The twin-stick anchor sits one level deeper, giving tank/CameraRig/CameraPosTwinStick;
        // the next line parents the rig just made.
        parts.cameraPosTwinStick.SetParent(new GameObject("CameraRig").transform);
        parts.cameraPosTwinStick.parent.SetParent(tank.transform);
        PlayerSpawner spawner = new GameObject("PlayerSpawner").AddComponent<PlayerSpawner>();
        // The demo director object is tagged "Director" and given a Director component.
        spawner.directorDemo = Host.Prefab("DirectorDemo");
        spawner.directorDemo.tag = "Director";
        spawner.directorDemo.AddComponent<Director>();
        spawner.models = new[] { tank };
        spawner.playerModel = 1;

        // The listener is a separate child of the camera rather than a component on it.
        new GameObject("AudioListener").AddComponent<AudioListener>().transform.SetParent(camera.transform);
        // The armory camera position is made at the scene root, not under the camera.
        camera.AddComponent<CameraMenu>().armoryCameraPosition = new GameObject("ArmoryCameraPosition").transform;
    }

    static void ChangeModeButton(string name, Transform parent, UIScreen.UIScreenType type, string gameMode)
    {
        // The Button gets no listener here. The target screen type and the mode string are left to
        // the ChangeModeButton component, with null for buttons that only change screen.
        GameObject go = Ui<Image>(name, parent).gameObject;
        go.AddComponent<Button>();
        ChangeModeButton button = go.AddComponent<ChangeModeButton>();
        button.uiType = type;
        button.setGameMode = gameMode;
    }

    /// <summary>
    /// Builds the whole menu scene. The camera and root managers are made first. The canvas is then
    /// filled while inactive, with screens first and then panels, notifications and splash. The
    /// canvas is activated, and the demo tank and spawner are added last.
    /// </summary>
    static void BuildMenu()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioSource>();
        // Click builds its PointerEventData from this EventSystem.
        new GameObject("EventSystem").AddComponent<EventSystem>();
        new GameObject("AdManager").AddComponent<AdManager>();
        new GameObject("RemoteSettings").AddComponent<RemoteSettingsManager>();
        // Kept at the root and active, so GameObject.Find("PurchaseManager") in the armory section
        // finds it even though the canvas is still inactive then.
        new GameObject("PurchaseManager").AddComponent<CompleteProject.PurchasesManager>();

        // The canvas stays inactive while it is filled, so that its objects wake up together as
        // a loaded scene's do.
        GameObject root = new GameObject("Canvas");
        // Deactivated before any component is added, so none of the canvas's components run Awake
        // until SetActive(true) at the end of BuildMenu.
        root.SetActive(false);
        // MakeScreen and Panel parent to this static field, so it is set before either is used.
        canvas = root.transform;
        MenuManager menu = root.AddComponent<MenuManager>();
        root.AddComponent<AudioSource>();
        ButtonsListener listener = root.AddComponent<ButtonsListener>();
        Ui<Text>("VersionText", canvas).gameObject.AddComponent<VersionVisualizer>();

        // The TopBar object carries CrystalsManager, and its children are the crystal count, rank,
        // XP texts and the get-crystals button.
        Transform topBar = Ui<CrystalsManager>("TopBar", canvas).transform;
        Label("CrystalsCountText", topBar, "");
        ExperienceVisualizer experience = Ui<ExperienceVisualizer>("Rank", topBar);
        experience.rankSprites = new[] { new Sprite() };
        experience.rankText1 = Label("RankText", topBar, "");
        experience.xpText = Label("XpText", topBar, "");
        ButtonTo("GetCrystalsButton", topBar, menu.ShowGetCrystalsScreen);

        Transform main = MakeScreen<UIScreenSimple>(UIScreen.UIScreenType.MenuMainUI).transform;
        // Only single-player passes a mode string ("single"); the other main buttons pass null.
        ChangeModeButton("SinglePlayerButton", main, UIScreen.UIScreenType.MenuLevelsListUI, "single");
        ChangeModeButton("MultiplayerButton", main, UIScreen.UIScreenType.MenuMultiplayerUI, null);
        ChangeModeButton("ArmoryButton", main, UIScreen.UIScreenType.MenuArmoryUI, null);
        ChangeModeButton("SettingsButton", main, UIScreen.UIScreenType.MenuSettingsUI, null);
        ButtonTo("GetExpButton", main, menu.ShowGetExpScreen);
        ButtonTo("LeaderboardButton", main, menu.ShowLeaderboard);
        ButtonTo("CloudSaveButton", main, menu.SaveGameInCloud);
        ButtonTo("RateButton", main, menu.Rate);
        ButtonTo("MoreGamesButton", main, menu.ShowMoreGames);
        ButtonTo("ShareButton", main, menu.Share);

        UIScreenSettings settings = MakeScreen<UIScreenSettings>(UIScreen.UIScreenType.MenuSettingsUI);
        settings.gameObject.AddComponent<SoundHandler>().isMenu = true;
        SettingsManager settingsManager = settings.gameObject.AddComponent<SettingsManager>();
        Label("SettingsTitle", settings.transform, "SettingsText");
        Toggle sounds = Toggle("SoundsToggle", settings.transform);
        Toggle music = Toggle("MusicToggle", settings.transform);
        settingsManager.thirdPersonToggle = Toggle("ThirdPersonToggle", settings.transform);
        // These listeners ignore the new value and look up the SoundHandler at click time. The
        // third-person toggle instead passes its bool straight to SetThirdPersonMode.
        sounds.onValueChanged.AddListener(on => settings.GetComponent<SoundHandler>().setSounds());
        music.onValueChanged.AddListener(on => settings.GetComponent<SoundHandler>().setMusic());
        settingsManager.thirdPersonToggle.onValueChanged.AddListener(settingsManager.SetThirdPersonMode);
        // The sign-in button and the signed-in panel share one parent and are handed to the
        // settings screen as its two Google Play panels.
        Transform gpPanels = Ui("GooglePlayPanels", settings.transform).transform;
        settings.gpSignInPanel = ButtonTo("SettingsSignInButton", gpPanels, () => listener.GPsignIn(true)).gameObject;
        settings.gpSignedInPanel = Ui("SignedInPanel", gpPanels).gameObject;
        ButtonTo("SignOutButton", settings.gpSignedInPanel.transform, listener.GPsignOut);
        ButtonTo("SyncButton", settings.gpSignedInPanel.transform, listener.Synchronise);
        ChangeModeButton("TutorialButton", settings.transform, UIScreen.UIScreenType.MenuTutorialUI, null);
        // The controls panel hangs under canvas, not under settings. ControlsButton localizes it
        // before activating it.
        UISingleScreenControlsSettings controls = Panel<UISingleScreenControlsSettings>("ControlsSettingsPanel", "ControlsSettingsText");
        ButtonTo("ControlsButton", settings.transform, () => { controls.Localize(); controls.ActivateScreen(); });
        // Both stick visualizers share this 800 by 480 rect as their borders.
        RectTransform borders = Ui("ControlsBorders", controls.transform).GetComponent<RectTransform>();
        borders.sizeDelta = new Vector2(800f, 480f);
        foreach (string control in new[] { "MoveStick", "AimStick" })
            Ui<ControlElementVisualizer>(control, borders).borders = borders;

        UIScreenTutorial tutorial = MakeScreen<UIScreenTutorial>(UIScreen.UIScreenType.MenuTutorialUI);
        TutorialUIManager pages = Ui<TutorialUIManager>("Tutorial", tutorial.transform);
        // The two pages are plain labels, reported as "TutorialPage1: 1/2" and "TutorialPage2:
        // 2/2".
        pages.tutorialPages = new[] { Label("TutorialPage1", pages.transform, "1/2").gameObject, Label("TutorialPage2", pages.transform, "2/2").gameObject };

        UIScreenArmory armory = MakeScreen<UIScreenArmory>(UIScreen.UIScreenType.MenuArmoryUI);
        armory.armoryManager = armory.gameObject.AddComponent<ArmoryManager>();
        EquipmentSetManager sets = armory.gameObject.AddComponent<EquipmentSetManager>();
        ToggleGroup setsGroup = Ui<ToggleGroup>("EquipmentSets", armory.transform);
        Toggle[] setToggles = new Toggle[3];
        for (int i = 0; i < 3; i++)
        {
            setToggles[i] = Ui<Toggle>("Set" + (i + 1) + "Toggle", setsGroup.transform);
            // Only Set1 starts on. isOn is set before the group is joined, and all three toggles
            // share setsGroup.
            setToggles[i].isOn = i == 0;
            setToggles[i].group = setsGroup;
            Label("Set" + (i + 1) + "Text", setToggles[i].transform, "");
        }
        sets.toggleSet0 = setToggles[0];
        sets.toggleSet1 = setToggles[1];
        sets.toggleSet2 = setToggles[2];
        PriceHelper price = Ui<Text>("CrystalsPackPriceText", armory.transform).gameObject.AddComponent<PriceHelper>();
        // Found by name at build time; see the root object made near the top of BuildMenu.
        price.PurchaseManager = GameObject.Find("PurchaseManager");
        price.productId = "crystals_pack";

        UIScreenMultiplayer multiplayer = MakeScreen<UIScreenMultiplayer>(UIScreen.UIScreenType.MenuMultiplayerUI);
        // The tamper check's values are the scene's, not the scripts': Unity leaves them empty.
        multiplayer.NetworkDNSDataRequest = multiplayer.NetworkDNSData = multiplayer.NetworkHTTPData = "";
        multiplayer.hackedPanel = Panel("HackedPanel", "HackedText");
        // The three multiplayer modes all lead to the levels list and differ only in mode string:
        // "PVE", "PVP" and "Assault".
        ChangeModeButton("CoopButton", multiplayer.transform, UIScreen.UIScreenType.MenuLevelsListUI, "PVE");
        ChangeModeButton("DeathmatchButton", multiplayer.transform, UIScreen.UIScreenType.MenuLevelsListUI, "PVP");
        ChangeModeButton("AssaultButton", multiplayer.transform, UIScreen.UIScreenType.MenuLevelsListUI, "Assault");

        Transform login = MakeScreen<UIScreenSimple>(UIScreen.UIScreenType.MenuLoginUI).transform;
        Label("LoginText", login, "LoginText");
        ButtonTo("SignInButton", login, () => listener.GPsignIn(true));

        UIScreenLevelsList levels = MakeScreen<UIScreenLevelsList>(UIScreen.UIScreenType.MenuLevelsListUI);
        // Each mode gets its own banner label on the levels list.
        levels.singleplayerModeBannerPanel = Label("SingleBanner", levels.transform, "SingleModeText").gameObject;
        levels.multiplayerModeCoopBannerPanel = Label("CoopBanner", levels.transform, "CoopModeText").gameObject;
        levels.multiplayerModeDmBannerPanel = Label("DeathmatchBanner", levels.transform, "PvpModeText").gameObject;
        levels.multiplayerModeAssaultBannerPanel = Label("AssaultBanner", levels.transform, "AssaultModeText").gameObject;

        menu.myClientDepricatedPanel = Panel("ClientOutdatedPanel", "ClientOutdatedText");
        menu.serverDepricatedPanel = Panel("ServerOutdatedPanel", "ServerOutdatedText");
        menu.updateDialogPanel = Panel("UpdateDialogPanel", "UpdateDialogText");
        UISingleScreenExpShop expShop = Panel<UISingleScreenExpShop>("GetExpPanel", "GetExpText");
        // Two tiers are made: tier 1 with price 1 and level 4, and tier 3 with price 5 and level
        // 9. Their objects are named ExpTier1Button and ExpTier3Button.
        expShop.expBonusButtons = new[] { ExpTier(1, 1, 4, expShop.transform), ExpTier(3, 5, 9, expShop.transform) };
        menu.getExpPanel = expShop;
        menu.exitDialogPanel = Panel("ExitDialogPanel", "ExitDialogText");
        ButtonTo("ExitYesButton", menu.exitDialogPanel.transform, menu.Exit);
        // "No" only deactivates the dialog, while "Yes" calls menu.Exit.
        ButtonTo("ExitNoButton", menu.exitDialogPanel.transform, menu.exitDialogPanel.DeactivateScreen);
        menu.getCrystalsPanel = Panel("GetCrystalsPanel", "GetCrystalsText");
        // The placement name matches AdManager's default rewardedPlacementId.
        Transform watch = ButtonTo("WatchVideoButton", menu.getCrystalsPanel.transform, () => menu.ShowAd("rewardedVideo")).transform;
        // The loading label is a child of the watch button itself.
        watch.gameObject.AddComponent<AdLoadingPanel>().loadingPanel = Label("VideoLoadingText", watch, "VideoLoadingText").gameObject;

        UISingleScreenBase bonusPanel = Panel("DailyBonusPanel", "DailyBonusText");
        DailyBonusManager dailyBonus = bonusPanel.gameObject.AddComponent<DailyBonusManager>();
        dailyBonus.dailyBonusScreen = bonusPanel;
        dailyBonus.activeDayTransform = Ui("ActiveDay", bonusPanel.transform).GetComponent<RectTransform>();
        dailyBonus.dailyBonusButtons = new DailyBonusButton[10];
        // Ten days, Day1 to Day10, each with an empty text label and Passed, Item and Crystals
        // child objects.
        for (int i = 0; i < 10; i++)
        {
            DailyBonusButton day = Ui<Image>("Day" + (i + 1), bonusPanel.transform).gameObject.AddComponent<DailyBonusButton>();
            day.dayText = Label("Day" + (i + 1) + "Text", day.transform, "");
            day.passedDayPanel = Ui("Passed", day.transform).gameObject;
            day.itemBonusPanel = Ui("Item", day.transform).gameObject;
            day.crystalsBonusPanel = Ui("Crystals", day.transform).gameObject;
            dailyBonus.dailyBonusButtons[i] = day;
        }
        // The bonus is collected before the panel is deactivated.
        ButtonTo("CollectButton", bonusPanel.transform, () => { dailyBonus.CollectBonus(); bonusPanel.DeactivateScreen(); });

        NotificationsManager notifications = Ui<NotificationsManager>("Notifications", canvas);
        // ToArray forces all three panels to be built now, while the canvas is still inactive.
        notifications.notificationPanels = new[] { "PlusCrystal", "MinusCrystal", "NewLevel" }.Select(type =>
        {
            NotificationPanel panel = Ui<CanvasGroup>(type + "Notice", notifications.transform).gameObject.AddComponent<NotificationPanel>();
            panel.varText = Label(type + "NoticeText", panel.transform, "");
            panel.maxShowTime = 1.5f;
            // Each notice is switched off on its own object, so it stays inactive when the canvas
            // is activated below.
            panel.gameObject.SetActive(false);
            return panel;
        }).ToArray();

        Ui<CanvasGroup>("SplashScreen", canvas).gameObject.AddComponent<SplashScreenVisualisation>();
        // Activating the root wakes every canvas component in the same step.
        root.SetActive(true);
        // The spawner reads the rank, and the camera the spawner, when they wake.
        BuildDemo(camera);
    }
}
