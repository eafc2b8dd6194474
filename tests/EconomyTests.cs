/*
 * Tests the menu's crystal and experience economy, the daily bonus, the loadout toggles, a store
 * price label and the armory camera. Each test builds the scenes and objects it needs in code and
 * drives them through the Host clock. The constructor resets Host state, deletes any remote
 * settings file and registers BuildMenu as the menu scene, so every Load rebuilds the whole menu
 * and runs three frames. BuildMenu keeps the pieces it creates in fields that the tests read
 * afterwards. Saved values outlast a Load, which is how the tests check what a fresh start shows.
 */
using System;
using Assets.Scripts.Common;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static MatchSetup;

// The menu scene's crystals bar, rank, notices, experience shop and daily bonus panel,
// and the armory's loadout toggles, price labels and camera.
public class EconomyTests
{
    MenuManager menu;
    Text crystalsText, rankText, xpText, bonusText, plusNotice, minusNotice, levelNotice;
    GameObject rank, popUp;
    Button buyButton;
    UISingleScreenBase bonusPanel;
    DailyBonusManager dailyBonus;
    DailyBonusButton[] days;
    /// <summary>
    /// Sum of the amounts reported by OnChangeCrystalsCount while CountChange is subscribed; a
    /// refused change must leave it at 0.
    /// </summary>
    int crystalsChanged;

    /// <summary>
    /// xUnit makes a new instance for each test, so this runs before every test; with the file
    /// deleted, progression uses the game's own constants unless a test writes new ones.
    /// </summary>
    public EconomyTests()
    {
        Host.Reset();
        RemoteSettingsFile(null);
        Host.RegisterScene("menu", BuildMenu);
    }

    /// <summary>
    /// A screen object: a UI element that carries a CanvasGroup, with the screen component added to
    /// the same object.
    /// </summary>
    static T Panel<T>(string name, Transform parent) where T : UISingleScreenBase
    {
        return Ui<CanvasGroup>(name, parent).gameObject.AddComponent<T>();
    }

    /// <summary>
    /// Runs on every Load and reassigns the fields, so tests must read the fields only after Load.
    /// </summary>
    void BuildMenu()
    {
        new GameObject("EventSystem");
        new GameObject("RemoteSettings").AddComponent<RemoteSettingsManager>();
        GameObject root = new GameObject("Canvas");
        // The root stays inactive until the last line, so in Unity's order no component on it
        // wakes before all its fields are wired.
        root.SetActive(false);
        Transform canvas = root.transform;
        menu = root.AddComponent<MenuManager>();
        // The panel the experience shop opens when the player is short of crystals.
        menu.getCrystalsPanel = Panel<UISingleScreenBase>("GetCrystalsPanel", canvas);

        Transform bar = Ui<CrystalsManager>("TopBar", canvas).transform;
        crystalsText = Ui<Text>("CrystalsCountText", bar);
        ExperienceVisualizer experience = Ui<ExperienceVisualizer>("Rank", bar);
        rank = experience.gameObject;
        experience.rankSprites = new[] { new Sprite() };
        experience.rankText1 = rankText = Ui<Text>("RankText", bar);
        experience.xpText = xpText = Ui<Text>("XpText", bar);
        experience.expSlider = Ui<Slider>("ExpSlider", bar);
        Ui<Image>("Fill", experience.expSlider.transform);
        // The pop-up shown on an experience gain; its text carries the gained amount with a plus
        // sign.
        popUp = Ui<RectTransform>("ExpPopUp", bar).gameObject;
        experience.expBonusText = bonusText = Ui<Text>("ExpBonusText", popUp.transform);

        UISingleScreenExpShop shop = Panel<UISingleScreenExpShop>("GetExpPanel", canvas);
        menu.getExpPanel = shop;
        buyButton = Ui<Button>("ExpBonusButton", shop.transform);
        // One shop offer costing 10 crystals; the shop tests trace what buying it does.
        shop.expBonusButtons = new[] { new ExpBonusButton { tier = 1, price = 10, level = 4, bonusButton = buyButton.gameObject } };

        bonusPanel = Panel<UISingleScreenBase>("DailyBonusPanel", canvas);
        dailyBonus = bonusPanel.gameObject.AddComponent<DailyBonusManager>();
        dailyBonus.dailyBonusScreen = bonusPanel;
        dailyBonus.activeDayTransform = Ui<RectTransform>("ActiveDay", bonusPanel.transform);
        // Ten day slots, each with children for the passed, item and crystals states that the
        // daily bonus tests read.
        days = dailyBonus.dailyBonusButtons = new DailyBonusButton[10];
        for (int i = 0; i < days.Length; i++)
        {
            DailyBonusButton day = days[i] = Ui<Image>("Day" + (i + 1), bonusPanel.transform).gameObject.AddComponent<DailyBonusButton>();
            day.dayText = Ui<Text>("DayText", day.transform);
            day.passedDayPanel = Ui<RectTransform>("Passed", day.transform).gameObject;
            day.itemBonusPanel = Ui<RectTransform>("Item", day.transform).gameObject;
            day.crystalsBonusPanel = Ui<RectTransform>("Crystals", day.transform).gameObject;
        }

        // Three notice panels that start hidden, each with maxShowTime 1.5.
        NotificationsManager notices = Ui<NotificationsManager>("Notifications", canvas);
        notices.notificationPanels = new NotificationPanel[3];
        Text[] texts = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            NotificationPanel panel = notices.notificationPanels[i] = Ui<CanvasGroup>("Notice" + i, notices.transform).gameObject.AddComponent<NotificationPanel>();
            panel.varText = texts[i] = Ui<Text>("NoticeText", panel.transform);
            panel.maxShowTime = 1.5f;
            panel.gameObject.SetActive(false);
        }
        // The tests read the first text for gains, the second for spending and the third for
        // level-ups.
        plusNotice = texts[0];
        minusNotice = texts[1];
        levelNotice = texts[2];
        root.SetActive(true);
    }

    /// <summary>
    /// Three frames let the scene's start-up work finish before any assert.
    /// </summary>
    void Load()
    {
        SceneManager.LoadScene("menu");
        Host.Frames(3);
    }

    void CountChange(int change) { crystalsChanged += change; }

    /// <summary>
    /// Encodes a day number the way DailyBonusManager stores it, so a test can write launch days
    /// into PlayerPrefs.
    /// </summary>
    static string Day(int day) { return B64X.Encrypt(day.ToString(), DailyBonusManager.dateFormat); }

    /// <summary>
    /// Reads back the day number that the manager saved for this launch.
    /// </summary>
    static int Today() { return int.Parse(B64X.Decrypt(PlayerPrefs.GetString(DailyBonusManager.thisLaunchedDayKey), DailyBonusManager.dateFormat)); }

    [Fact]
    public void CrystalsGainedAndSpentAreShownNoticedAndLastToTheNextStart()
    {
        Load();
        // Subscribing after Load counts only these two changes: 7 - 3 = 4.
        CrystalsManager.OnChangeCrystalsCount += CountChange;
        CrystalsManager.ChangeCrystalsCount(7);
        CrystalsManager.ChangeCrystalsCount(-3);
        CrystalsManager.OnChangeCrystalsCount -= CountChange;

        Assert.Equal("4", crystalsText.text);
        Assert.Equal("+7", plusNotice.text);
        Assert.Equal("-3", minusNotice.text);
        Assert.Equal(4, crystalsChanged);
        // The second Load rebuilds the scene, so the 4 shown here is read back from storage.
        Load();
        Assert.Equal("4", crystalsText.text);
    }

    [Fact]
    public void SpendingBelowZeroIsRefusedWhole()
    {
        Load();
        // Added before subscribing, so only the refused change could reach the counter.
        CrystalsManager.ChangeCrystalsCount(2);
        CrystalsManager.OnChangeCrystalsCount += CountChange;
        CrystalsManager.ChangeCrystalsCount(-5);
        CrystalsManager.OnChangeCrystalsCount -= CountChange;

        Assert.Equal(2, CrystalsManager.GetCrystalsCount());
        Assert.Equal("2", crystalsText.text);
        // The minus notice's panel is the text's parent; it must stay hidden when the spend is
        // refused.
        Assert.False(minusNotice.transform.parent.gameObject.activeSelf);
        Assert.Equal(0, crystalsChanged);
    }

    [Theory]
    [InlineData("120", "120")]
    [InlineData("1000001", "0")]
    public void OldSavedCrystalsAreCarriedOverUnlessAboveTheCap(string oldValue, string shown)
    {
        // A count saved under the older key must be moved over on load and the old key deleted;
        // 1000001 is above the cap, so 0 is shown instead.
        PlayerPrefs.SetString("CrystalsCountEncrypted", B64X.Encrypt(oldValue, CrystalsManager.ccPswd));
        Load();
        Assert.Equal(shown, crystalsText.text);
        Assert.False(PlayerPrefs.HasKey("CrystalsCountEncrypted"));
    }

    [Fact]
    public void ASaveNotWrittenByTheGameReadsAsNoCrystals()
    {
        // A value under this key that the game's encoding did not produce must read as no
        // crystals.
        PlayerPrefs.SetString("networkPingStats", "MTIzNDU2");
        Load();
        Assert.Equal("0", crystalsText.text);
    }

    [Fact]
    public void SaveEncodingGivesBackItsTextAndNoDigitsForAnyOther()
    {
        // Text with spaces, symbols and a non-ASCII letter must survive a round trip under one
        // key.
        string text = "plUnl7 {]@=}#! ü";
        Assert.Equal(text, B64X.Decrypt(B64X.Encrypt(text, DailyBonusManager.dateFormat), DailyBonusManager.dateFormat));
        // Decoding with a key other than the one used to encode, or decoding empty or plain text,
        // must yield no digit, so such a save cannot parse as a number.
        Assert.DoesNotMatch(@"\d", B64X.Decrypt(B64X.Encrypt("DxtgfQybF:42", CrystalsManager.ccPswd), CrystalsManager.expPswd));
        Assert.DoesNotMatch(@"\d", B64X.Decrypt("", DailyBonusManager.dateFormat));
        Assert.DoesNotMatch(@"\d", B64X.Decrypt("12345 not saved by the game", DailyBonusManager.dateFormat));
    }

    [Fact]
    public void ExperienceGivesTheLevelItsBarAndPopUps()
    {
        Load();
        // Worked numbers: 6000 passes the first level's 5000 with 1000 left, and the next level
        // costs 5400, which is 1.08 times as much; each later level costs 1.08 times the one
        // before it, which gives 19381 and 22530 further down.
        CrystalsManager.ChangeExperienceCount(6000);

        Assert.Equal("2", rankText.text);
        Assert.Equal("1000/5400", xpText.text);
        Assert.Equal("2", levelNotice.text);
        Assert.True(popUp.activeSelf);
        Assert.Equal("+6000", bonusText.text);
        // Two seconds let the pop-up's timer run out.
        Host.Run(2f);
        Assert.False(popUp.activeSelf);

        // Without a bar the pop-up still shows and goes.
        Host.RegisterScene("menu", () => { BuildMenu(); rank.GetComponent<ExperienceVisualizer>().expSlider = null; });
        Load();
        CrystalsManager.ChangeExperienceCount(100);
        Assert.True(popUp.activeSelf);
        Host.Run(2f);
        Assert.False(popUp.activeSelf);
    }

    [Fact]
    public void NewRemoteProgressionConstantsRebuildTheLevelTableKeepingThePlayersLevel()
    {
        Load();
        // 7700 leaves level 2 half done: 7700 - 5000 = 2700 of its 5400.
        CrystalsManager.ChangeExperienceCount(7700);
        Host.Run(2f);
        // Under the new constants the first level costs 1000 and each later level costs 1.2 times
        // the one before (1200, then 1440).
        RemoteSettingsFile("progrConstCount=1000\nprogrConstSpeed=1.2");
        Load();

        // The half-done level 2 is kept: 1000 + 0.5 * 1200 = 1600, shown as 600/1200, and the
        // rebuild raises no level notice or pop-up.
        Assert.Equal(1600, CrystalsManager.GetExperienceCount());
        Assert.Equal("2", rankText.text);
        Assert.Equal("600/1200", xpText.text);
        Assert.False(levelNotice.transform.parent.gameObject.activeSelf);
        Assert.False(popUp.activeSelf);
        // 2500 passes 1000 + 1200 = 2200 by 300, and level 3 costs 1440.
        CrystalsManager.ChangeExperienceCount(900);
        Assert.Equal("3", rankText.text);
        Assert.Equal("300/1440", xpText.text);
        Assert.Equal("+900", bonusText.text);
    }

    [Fact]
    public void CloudDataOnlyRaisesTheLevelAndBadDataIsIgnored()
    {
        Load();
        CrystalsManager.ChangeExperienceCount(6000);
        Host.Run(2f);

        // Text that does not parse, and a level of 1 that is below the current one, both leave the
        // experience unchanged.
        CrystalsManager.ReadCloudData("not a level");
        CrystalsManager.ReadCloudData(1f.ToString());
        Assert.Equal(6000, CrystalsManager.GetExperienceCount());
        // Level 3.5: 5000 + 5400 + 5832 = 16232 reaches level 4, and half of the next 6298.56
        // makes 19381.28, kept as 19381; the gain is 19381 - 6000 = 13381.
        CrystalsManager.ReadCloudData(3.5f.ToString());
        Assert.Equal(19381, CrystalsManager.GetExperienceCount());
        Assert.Equal("4", rankText.text);
        Assert.Equal("+13381", bonusText.text);
    }

    [Fact]
    public void ThePopUpStillShowsAfterTheRankWasHiddenDuringOne()
    {
        Load();
        CrystalsManager.ChangeExperienceCount(100);
        // Hiding and showing the rank while a pop-up is up must not stop the next pop-up from
        // showing and closing.
        rank.SetActive(false);
        rank.SetActive(true);
        Host.Frame();
        CrystalsManager.ChangeExperienceCount(100);

        Assert.Equal("+100", bonusText.text);
        Host.Run(2f);
        Assert.False(popUp.activeSelf);
    }

    [Fact]
    public void TheExperienceShopBuysItsLevelForCrystals()
    {
        Load();
        // 15 crystals cover the price of 10 and leave 5.
        CrystalsManager.ChangeCrystalsCount(15);
        menu.ShowGetExpScreen();
        // The purchase adds 5000 + 5400 + 5832 + 6298.56 = 22530.56, kept as 22530, starting from
        // zero experience; this takes the rank from 1 to 5 and hides the button.
        buyButton.onClick.Invoke();

        Assert.Equal("5", crystalsText.text);
        Assert.Equal("5", rankText.text);
        Assert.Equal("+22530", bonusText.text);
        Assert.False(buyButton.gameObject.activeSelf);
    }

    [Fact]
    public void TheExperienceShopOpensGetCrystalsWhenTheyAreShort()
    {
        Load();
        // 3 crystals are below the price of 10, so the purchase opens the get-crystals panel and
        // changes nothing else.
        CrystalsManager.ChangeCrystalsCount(3);
        menu.ShowGetExpScreen();
        buyButton.onClick.Invoke();

        Assert.True(menu.getCrystalsPanel.ScreenActivated);
        Assert.Equal("3", crystalsText.text);
        Assert.Equal("1", rankText.text);
    }

    [Fact]
    public void EachLaunchDayOffersTheNextBonusOnce()
    {
        Load();
        // The stored launch day is the number of whole days from the fixed start date in this
        // assert, counted by local time.
        Assert.Equal((int)(DateTime.Now - new DateTime(1900, 1, 1)).TotalDays, Today());
        Assert.True(bonusPanel.ScreenActivated);
        // On the first launch, the slots at indices 0, 2, 4, 5, 7 and 9 offer items.
        foreach (int item in new[] { 0, 2, 4, 5, 7, 9 })
            Assert.True(days[item].itemBonusPanel.activeSelf);
        dailyBonus.CollectBonus();
        // The first day's item unlocks PlayerTank2, stored as 1 under the unlock key followed by
        // the pawn's number.
        Assert.Equal(1, PlayerPrefs.GetInt(ArmoryManager.plUnl + (int)PlayerSpawner.PlayerPawn.PlayerTank2));

        // A second launch on the same day gets no offer.
        Load();
        Assert.False(bonusPanel.ScreenActivated);

        // Setting the last launch to yesterday makes this Load a new day: the second bonus, 5
        // crystals, is offered and the first day is shown as passed.
        PlayerPrefs.SetString(DailyBonusManager.lastLaunchedDayKey, Day(Today() - 1));
        Load();
        Assert.True(bonusPanel.ScreenActivated);
        Assert.True(days[0].passedDayPanel.activeSelf);
        dailyBonus.CollectBonus();
        Assert.Equal("5", crystalsText.text);
    }

    [Fact]
    public void AnItemAlreadyUnlockedIsSwappedForCrystals()
    {
        // With PlayerTank2 already unlocked, the first day shows its crystals panel and pays 5
        // crystals instead.
        PlayerPrefs.SetInt(ArmoryManager.plUnl + (int)PlayerSpawner.PlayerPawn.PlayerTank2, 1);
        Load();
        Assert.True(days[0].crystalsBonusPanel.activeSelf);
        dailyBonus.CollectBonus();
        Assert.Equal("5", crystalsText.text);
    }

    [Fact]
    public void AfterTenBonusesNothingMoreIsOffered()
    {
        // Ten bonuses already taken and a last launch long past: no eleventh bonus is offered.
        PlayerPrefs.SetString("daysActive", Day(10));
        PlayerPrefs.SetString(DailyBonusManager.lastLaunchedDayKey, Day(1));
        Load();
        Assert.False(bonusPanel.ScreenActivated);
    }

    /// <summary>
    /// Three loadout toggles, each with a label, wired while inactive and then activated, so the
    /// manager wakes with all of them in place.
    /// </summary>
    static EquipmentSetManager LoadoutToggles()
    {
        GameObject go = new GameObject("EquipmentSets");
        go.SetActive(false);
        EquipmentSetManager sets = go.AddComponent<EquipmentSetManager>();
        sets.toggleSet0 = Ui<Toggle>("Set1", go.transform);
        sets.toggleSet1 = Ui<Toggle>("Set2", go.transform);
        sets.toggleSet2 = Ui<Toggle>("Set3", go.transform);
        foreach (Toggle toggle in new[] { sets.toggleSet0, sets.toggleSet1, sets.toggleSet2 })
            Ui<Text>("Label", toggle.transform);
        go.SetActive(true);
        return sets;
    }

    [Fact]
    public void AChosenLoadoutGoesLiveAndItsPerkReachesTheTank()
    {
        Load();
        // Loadout 1 is saved with primary weapon 3 and the HeavyArmor perk before the toggles
        // exist.
        PlayerPrefs.SetInt(ArmoryManager.primaryWeaponKey + "1", 3);
        PlayerPrefs.SetInt(ArmoryManager.perkKey + "1", (int)PerksManager.PerkType.HeavyArmor);
        EquipmentSetManager sets = LoadoutToggles();
        // Turning set 1 on must make it the active set and copy its weapon into the live key.
        sets.toggleSet0.isOn = false;
        sets.toggleSet1.isOn = true;

        Assert.Equal(1, PlayerPrefs.GetInt(ArmoryManager.actSetKey));
        Assert.Equal(3, PlayerPrefs.GetInt(ArmoryManager.primaryWeaponKey));
        GameObject tank = new GameObject("Tank");
        tank.AddComponent<CharacterStats>();
        tank.AddComponent<WeaponManager>().weapons = new Shooter[0];
        tank.AddComponent<NetworkAgent>();
        // A bare tank whose PerksManager reads the live perk; HeavyArmor must set aGen to 0.1.
        tank.AddComponent<PerksManager>().Initialize();
        Assert.Equal(0.1f, tank.GetComponent<CharacterStats>().aGen);
    }

    [Fact]
    public void TheFirstLoadoutIsTheLiveGearWithAModelThePlayerHas()
    {
        Load();
        // The live energy weapon is set before the toggles are built; building them must copy it
        // into loadout 0, set the live explosive key to 20 and unlock the chosen player model.
        PlayerPrefs.SetInt(ArmoryManager.energyWeaponKey, 31);
        LoadoutToggles();

        Assert.Equal(31, PlayerPrefs.GetInt(ArmoryManager.energyWeaponKey + "0"));
        Assert.Equal(20, PlayerPrefs.GetInt(ArmoryManager.explosiveWeaponKey));
        Assert.Equal(1, PlayerPrefs.GetInt(ArmoryManager.plUnl + PlayerPrefs.GetInt(ArmoryManager.playerKey)));
    }

    [Fact]
    public void APriceShowsQuestionMarkUntilTheStoreKnowsTheProduct()
    {
        // The store lists no products yet, so the label must show a question mark.
        GameObject store = new GameObject("PurchaseManager");
        store.AddComponent<CompleteProject.PurchasesManager>();
        GameObject label = new GameObject("PriceText");
        label.SetActive(false);
        Text price = label.AddComponent<Text>();
        PriceHelper helper = label.AddComponent<PriceHelper>();
        helper.PurchaseManager = store;
        helper.productId = "economy.tests.crystals";
        // The label is activated only after its fields are set.
        label.SetActive(true);
        Host.Run(1.5f);
        Assert.Equal("?", price.text);

        // Once the store lists the product, the next refresh within 1.5 seconds shows its price
        // string.
        AppStore.AddProduct("economy.tests.crystals", "0,99 €");
        Host.Run(1.5f);
        Assert.Equal("0,99 €", price.text);
    }

    [Fact]
    public void TheArmoryScreenHoldsTheCameraAtItsPoseUntilItCloses()
    {
        // The closing pose asserted at the end is the spawn point (5, 0, 0) plus the menu offset
        // (0, 10, -8).
        SettingsManager.enableThirdPersonMode = false;
        Load();
        new GameObject("PlayerSpawnPosPVE").transform.position = new Vector3(5f, 0f, 0f);
        GameObject tank = Host.Prefab("DemoTank");
        ComponentFinder parts = tank.AddComponent<ComponentFinder>();
        // The tank carries a twin-stick camera point inside a rig under its root.
        parts.cameraPosTwinStick = new GameObject("CameraPosTwinStick").transform;
        parts.cameraPosTwinStick.SetParent(new GameObject("CameraRig").transform);
        parts.cameraPosTwinStick.parent.SetParent(tank.transform);
        PlayerSpawner spawner = new GameObject("PlayerSpawner").AddComponent<PlayerSpawner>();
        spawner.directorDemo = Host.Prefab("DirectorDemo");
        spawner.directorDemo.AddComponent<Director>();
        spawner.models = new[] { tank };
        spawner.playerModel = 1;
        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        new GameObject("Listener").AddComponent<AudioListener>().transform.SetParent(camera.transform);
        CameraMenu cameraMenu = camera.AddComponent<CameraMenu>();
        cameraMenu.menuCamOffset = new Vector3(0f, 10f, -8f);
        cameraMenu.armoryCameraPosition = new GameObject("ArmoryCameraPosition").transform;
        cameraMenu.armoryCameraPosition.position = new Vector3(1f, 2f, 3f);
        UIScreenArmory armory = Panel<UIScreenArmory>("MenuArmoryUI", menu.transform);
        armory.armoryManager = armory.gameObject.AddComponent<ArmoryManager>();
        // Three frames let the spawner, camera and armory start before the screen opens.
        Host.Frames(3);

        armory.ActivateScreen();
        Host.Run(1f);
        // After a second the camera sits at the armory point; == allows a small tolerance.
        Assert.Equal(new Vector3(1f, 2f, 3f), camera.transform.position);
        Assert.True(armory.armoryManager.initialized);
        armory.DeactivateScreen();
        // Closing the screen moves the camera straight back to (5, 0, 0) + (0, 10, -8), with no
        // frame run in between.
        Assert.Equal(new Vector3(5f, 10f, -8f), camera.transform.position);
    }
}
