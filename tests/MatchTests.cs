/*
 * Runs single-player matches end to end, one per test. The constructor resets the network and Host
 * state, builds a PVE director prefab and the player's tank, and registers "level3" so that every
 * load of that scene runs Level, which rebuilds the spawner, camera and HUD screens and stores
 * them in this instance's fields. Play sets the game mode and loads the scene. Each test then adds
 * its own units, bases or drones and steps frames or game time before it checks positions, health,
 * counts and screen states. Enemy, Drone and Aim dress prefabs as looted enemies or armed AI, and
 * Spawn, Kill, Health and Count are small shared helpers.
 */
using System.Linq;
using BeardedManStudios.Network;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using static MatchSetup;

// The level "level3" as its scene holds it: the spawner with the tank
// and a PVE director (one respawn), the spawn point, the camera, the HUD screens under the
// GameManager, the crystals and rank; each test adds its enemies, bases and drones.
public class MatchTests
{
    /// <summary>
    /// Level fills the scene fields on every load of "level3", so after a restart they point at the
    /// new scene's objects and not at the destroyed ones; directorPrefab and tank persist across
    /// loads.
    /// </summary>
    GameObject directorPrefab, tank;
    PlayerSpawner spawner;
    GameManager game;
    CameraFollow cameraFollow;
    Text waveText, respawnsText, rewardText, unlockText;
    GameObject winnerPanel, looserPanel, restartButton;
    UIScreen hud, respawnScreen, gameOverScreen, missionScreen;

    /// <summary>
    /// xUnit builds a fresh instance for each test, so every test starts from a disconnected
    /// network and a reset Host.
    /// </summary>
    public MatchTests()
    {
        Networking.Disconnect();
        Host.Reset();
        directorPrefab = Host.Prefab("DirectorPVE");
        directorPrefab.tag = "Director";
        // The director's single respawn is the one the death test spends: RespawnCount drops from
        // 1 to 0 after the first death, and the second death ends the match.
        directorPrefab.AddComponent<Director>().respawnCount = 1;
        tank = Tank();
        // The lambda captures tank and runs again on each load, so a restart rebuilds the level
        // around the same tank prefab.
        Host.RegisterScene("level3", () => Level(tank));
    }

    /// <summary>
    /// Creates the scene's singletons and wires the HUD screens into the GameManager. The player
    /// spawn point at (10, 0, 5) is the reference that later tests use to place units near the
    /// player.
    /// </summary>
    void Level(GameObject tank)
    {
        new GameObject("ExperienceVisualizer").AddComponent<ExperienceVisualizer>().rankSprites = new Sprite[1];
        new GameObject("CrystalsManager").AddComponent<CrystalsManager>();
        new GameObject("PlayerSpawnPosPVE").transform.position = new Vector3(10f, 0f, 5f);
        spawner = new GameObject("PlayerSpawner").AddComponent<PlayerSpawner>();
        spawner.directorPVE = directorPrefab;
        spawner.models = new[] { tank };
        spawner.playerModel = 1;
        GameObject cam = new GameObject("Main Camera");
        cam.AddComponent<Camera>();
        Add<AudioListener>(cam, "Listener");
        cameraFollow = cam.AddComponent<CameraFollow>();

        GameObject hudGo = new GameObject("HUD");
        // The HUD root stays inactive while its components are added and wired, because Unity
        // defers Awake and OnEnable on an inactive object; activating it at the end lets
        // GameManager and the screens start with every reference set.
        hudGo.SetActive(false);
        game = hudGo.AddComponent<GameManager>();
        GameObject flash = Child(hudGo, "ScreenFlash");
        flash.AddComponent<Image>().enabled = false;
        game.screenFlash = flash.AddComponent<ScreenFlash>();
        // The director test reads the "1/2" and "2/2" wave numbers from this shared text.
        game.waveNumText = waveText = Add<Text>(hudGo, "WaveNum");
        // The director test finds this 50 both in the mission screen text and in the crystal
        // count.
        game.unlockBonus = 50;
        UIScreenGame gameScreen = Screen<UIScreenGame>(hudGo, UIScreen.UIScreenType.GameUI);
        gameScreen.gameAdditionalUI = Child(gameScreen.gameObject, "Additional");
        // The health bar test checks by name that hover bars are parented to this canvas.
        gameScreen.HealthBarsCanvas = Add<Canvas>(gameScreen.gameObject, "HealthBarsCanvas");
        hud = gameScreen;
        UIScreenRespawn respawn = Screen<UIScreenRespawn>(hudGo, UIScreen.UIScreenType.GameRespawnUI);
        respawn.respawnsLeftCount = respawnsText = Add<Text>(respawn.gameObject, "RespawnsLeft");
        respawnScreen = respawn;
        UIScreenGameOver over = Screen<UIScreenGameOver>(hudGo, UIScreen.UIScreenType.GameOverUI);
        over.winnerPanel = winnerPanel = Child(over.gameObject, "Winner");
        over.looserPanel = looserPanel = Child(over.gameObject, "Looser");
        over.restartButton = restartButton = Child(over.gameObject, "Restart");
        over.rewardGroup = Child(over.gameObject, "Reward");
        over.rewardText = rewardText = Add<Text>(over.rewardGroup, "RewardText");
        gameOverScreen = over;
        UIScreenMissionComplete mission = Screen<UIScreenMissionComplete>(hudGo, UIScreen.UIScreenType.GameMissionCompleteUI);
        mission.unlockBonusText = unlockText = Add<Text>(mission.gameObject, "UnlockBonus");
        missionScreen = mission;
        Screen<UIScreenPause>(hudGo, UIScreen.UIScreenType.GamePauseUI);
        hudGo.SetActive(true);
    }

    /// <summary>
    /// The three frames give the scene load and the Start calls time to spawn the player before the
    /// test goes on; PlayerSpawner reports the "single" mode back.
    /// </summary>
    void Play()
    {
        PlayerPrefs.SetString("GameMode", "single");
        SceneManager.LoadScene("level3");
        Host.Frames(3);
    }

    static GameObject Spawn(GameObject prefab, Vector3 position)
    {
        return Object.Instantiate(prefab, position, Quaternion.identity);
    }

    static void Kill(GameObject unit, ulong killerId = 0)
    {
        // The damage of 10000 is far beyond the health these tests give their units, up to the
        // 1100 of the enemy base. The killerId lets a test credit the kill, as the death test does
        // with 1.
        unit.GetComponent<CharacterStats>().TakeDamage(10000f, unit.transform.position, Bullet.BulletType.Ballistic, killerId);
    }

    static float Health(GameObject unit)
    {
        return unit.GetComponent<CharacterStats>().currentHealth;
    }

    static int Count(string name)
    {
        // Unity names instances "<prefab>(Clone)", so Count("Tier2(Clone)") counts spawned copies.
        // A pooled unit that has died drops out of this list, as the pool test checks.
        return CharacterStats.searhableCharacters.Count(sc => sc.scTransform.name == name);
    }

    // An enemy whose wreck always drops one health bonus.
    static GameObject Enemy(float health = 50f)
    {
        // Team 1 is against the player's team 0. The drop settings below leave nothing to chance:
        // an overall chance of 100, one drop, and a single entry.
        GameObject enemy = Character("Enemy", 1, health, 2);
        GameObject bonus = Host.Prefab("Bonus");
        // A kinematic rigidbody with a trigger collider lets the bonus raise trigger contacts
        // without falling or being pushed.
        bonus.AddComponent<Rigidbody>().isKinematic = true;
        bonus.AddComponent<SphereCollider>().isTrigger = true;
        bonus.AddComponent<Bonus>().bonus_type = Bonus.Bonus_type.health;
        GameObject wreck = Host.Prefab("Wreck");
        wreck.AddComponent<Rigidbody>().isKinematic = true;
        // The drops hang on the wreck, so a kill has to leave the wreck before a bonus can appear;
        // the pickup test checks both.
        BonusSpawner drops = wreck.AddComponent<BonusSpawner>();
        drops.overallDropChance = 100f;
        drops.bonusDropCount = 1;
        drops.bonusPrefabs.Add(new BonusPrefab { bp = bonus, dropChance = 1 });
        enemy.GetComponent<CharacterStats>().deadBodyPrefab = wreck;
        return enemy;
    }

    static GameObject Drone(ulong team, Vector3 position, bool protector = false)
    {
        // Team 0 is the player's side. A protector also gets a NavMeshAgent from Aim.
        return Spawn(Aim(Character("Drone", team, 50f), protector), position);
    }

    // The AI of a drone or the demo tank: sight 20, range 15; a protector walks by its agent.
    static GameObject Aim(GameObject prefab, bool protector = false)
    {
        // Reuses an Ai that the prefab already has, as the shared tank may after an earlier Aim,
        // and otherwise adds one.
        Ai ai = prefab.GetComponent<Ai>() ?? prefab.AddComponent<Ai>();
        // These radii frame the AI tests. The drone's target is 8 away and the healer's ally 10
        // away, and the gun 18 units out still sees its target 10 away.
        ai.scanRadius = 20f;
        ai.shootRadius = 15f;
        ai.rotationSpeed = 200f;
        ai.Protector = protector;
        if (protector)
            prefab.AddComponent<NavMeshAgent>();
        return prefab;
    }

    // ---- level select and match start ----

    [Fact]
    public void LevelButtonStartsTheLevelWithItsDirectorThePlayerAtTheSpawnPointAndTheHud()
    {
        // The UIManager's "single" mode picks which banner the level list shows: the single-player
        // one on, the coop one off.
        new GameObject("Menu").AddComponent<UIManager>().GameMode = "single";
        GameObject list = new GameObject("LevelsList");
        list.SetActive(false);
        list.AddComponent<CanvasGroup>();
        UIScreenLevelsList levels = list.AddComponent<UIScreenLevelsList>();
        GameObject single = levels.singleplayerModeBannerPanel = Child(list, "Single");
        GameObject coop = levels.multiplayerModeCoopBannerPanel = Child(list, "Coop");
        levels.multiplayerModeDmBannerPanel = Child(list, "Dm");
        levels.multiplayerModeAssaultBannerPanel = Child(list, "Assault");
        LevelButton level = Add<LevelButton>(list, "Level3");
        level.sceneName = "level3";

        levels.ActivateScreen();
        Assert.True(single.activeSelf);
        Assert.False(coop.activeSelf);

        // The click itself loads "level3", with no Play call. Three frames later the registered
        // Level has run and Player_0 stands at the spawn point with its Ai off.
        level.GetComponent<Button>().onClick.Invoke();
        Host.Frames(3);

        Assert.Equal("level3", SceneManager.GetActiveScene().name);
        Assert.Equal("single", spawner.GameMode);
        Assert.Equal("level3", PlayerPrefs.GetString("Selected_scene"));
        Assert.NotNull(ObjectFinder.GetDirector());
        Assert.Equal("Player_0", spawner.OwnerPlayer.name);
        Assert.Equal(new Vector3(10f, 0f, 5f), spawner.OwnerPlayer.transform.position);
        Assert.False(spawner.OwnerPlayer.GetComponent<Ai>().enabled);
        Assert.True(hud.ScreenActivated);
    }

    // ---- enemy waves ----

    [Fact]
    public void EnemyBaseSendsWavesWithinItsPowerRaisesItsTierAsItsHealthFallsAndRegenerates()
    {
        Play();
        BaseSpawner spawning = EnemyBase();
        GameObject baseGo = spawning.gameObject;
        CharacterStats stats = baseGo.GetComponent<CharacterStats>();
        // The base's own power of 3 is not part of the 14 that the waves spend.
        stats.power = 3;
        spawning.startReinforcementsCooldownTime = 10f;
        spawning.regenerate = true;
        // Five prefabs of power 4 on team 0. The assertion below reads the spawned units' team
        // back as the base's 777.
        GameObject[] tiers = Enumerable.Range(1, 5).Select(t => Character("Tier" + t, 0, 20f, 4)).ToArray();
        spawning.actorPrefabsTier1 = new[] { tiers[0] };
        spawning.actorPrefabsTier2 = new[] { tiers[1] };
        spawning.actorPrefabsTier3 = new[] { tiers[2] };
        spawning.actorPrefabsTier4 = new[] { tiers[3] };
        spawning.actorPrefabsTier5 = new[] { tiers[4] };
        baseGo.SetActive(true);

        // Level 3 starts at tier 2 with power 14: three units of power 4; the base's own power is not counted.
        Host.Run(6f, 0.05f);
        // Power 14 buys three units of power 4, which cost 12, and not a fourth, which would make
        // 16.
        Assert.Equal(3, Count("Tier2(Clone)"));
        Assert.Equal(777ul, CharacterStats.searhableCharacters.First(sc => sc.scTransform.name == "Tier2(Clone)").scTeamId);

        // Below 30% health the base jumps to tier 5 and power (2 + 1) * 15 = 45 for all its units.
        // Its health (1100 for team 777 at tier 2) comes back by 2 * 0.75 / 1000 of it each second.
        stats.TakeDamage(stats.maxHealth * 0.8f, baseGo.transform.position, Bullet.BulletType.Ballistic, 0);
        Host.Run(14.5f, 0.05f);
        // The three tier-2 units still alive keep their power in the count: 45 - 3 * 4 = 33 leaves
        // room for eight tier-5 units (32) but not a ninth (36).
        Assert.Equal(8, Count("Tier5(Clone)"));
        Assert.Equal(3, Count("Tier2(Clone)"));
        // Taking 80% of 1100 deals 880 damage and leaves 220. The regeneration is 2 * 0.75 / 1000
        // * 1100 = 1.65 a second, and the check expects fourteen seconds of it: 220 + 23.1 =
        // 243.1, to two decimals.
        Assert.Equal(220f + 14 * 1.65f, stats.currentHealth, 2);
    }

    [Fact]
    public void RandomWavesCountEachPickedActorsOwnPower()
    {
        Play();
        BaseSpawner spawning = EnemyBase();
        // The 0.1 s cooldown gives the random pick many chances in the 5 s run. Light at power 1
        // fits into the 14, and each Heavy pick has to fit its own 15 into that 14, so no Heavy
        // ever spawns.
        spawning.cooldownTime = 0.1f;
        spawning.randomActorType = true;
        spawning.actorPrefabsTier2 = new[] { Character("Heavy", 0, 20f, 15), Character("Light", 0, 20f, 1) };
        spawning.gameObject.SetActive(true);

        // Level 3's power of 14 never fits a unit of power 15, whatever was picked before it.
        Host.Run(5f, 0.05f);
        Assert.Equal(0, Count("Heavy(Clone)"));
    }

    // An enemy base of 1000 health on team 777 with its gate 30 units ahead, not yet started.
    BaseSpawner EnemyBase()
    {
        Add<Slider>(new GameObject("EnemyBaseHealthSlider"), "Slider").transform.parent.gameObject.AddComponent<HealthSlider>();
        GameObject baseGo = new GameObject("EnemyBase");
        // Kept inactive so the caller can set power, tiers and prefabs before BaseSpawner and
        // CharacterStats start; each test activates the base itself.
        baseGo.SetActive(false);
        baseGo.AddComponent<SphereCollider>().radius = 3f;
        baseGo.AddComponent<CharacterStats>().maxHealth = 1000f;
        NetworkAgent agent = baseGo.AddComponent<NetworkAgent>();
        // 777 is the enemy side that the spawned units take on.
        agent.playerId = agent.teamId = 777;
        baseGo.AddComponent<ComponentFinder>().battlePlatform = baseGo.transform;
        BaseSpawner spawning = baseGo.AddComponent<BaseSpawner>();
        // The one gate is a child placed 30 units ahead of the base.
        spawning.respawnPositions = new[] { Child(baseGo, "Gate", new Vector3(0f, 0f, 30f)).transform };
        return spawning;
    }

    [Fact]
    public void DirectorAnnouncesTheWavesSwitchesTheMotherballsClearsThePoolsAndWins()
    {
        // Set on the prefab before Play, because the spawner instantiates the director during the
        // load and a copy made by Instantiate takes the prefab's values at that moment.
        Director waves = directorPrefab.GetComponent<Director>();
        waves.maxWaveNum = 2;
        waves.waveAnnounceTime = 1f;
        waves.waveTime = 2f;
        waves.wavePauseTime = 2f;
        Play();
        GameObject mother = new GameObject("Motherball");
        mother.SetActive(false);
        Child(mother, "BarrelEnd");
        Child(mother, "SpownPoint", new Vector3(0f, 0f, 3f));
        SpownerMotherball motherball = mother.AddComponent<SpownerMotherball>();
        motherball.enemyPrefab = Character("Crawler", 777, 10f);
        motherball.flashPrefab = Host.Prefab("Flash");
        motherball.startSpownResource = 100;
        motherball.spownRate = 60f;
        mother.SetActive(true);
        // Wave one of two shows as soon as the motherball switches on, before any time has passed.
        Assert.Equal("1/2", waveText.text);

        // The 3.5 s run takes the director past the 1 s announce and into the 2 s wave, and by
        // then the motherball has put out at least three crawlers.
        Host.Run(3.5f, 0.05f);
        int spawned = Count("Crawler(Clone)");
        Assert.True(spawned >= 3);
        GameObject killed = CharacterStats.searhableCharacters.First(sc => sc.scTransform.name == "Crawler(Clone)").gameObject;
        Kill(killed);
        Host.Run(1.5f, 0.05f);
        Assert.Equal(spawned - 1, Count("Crawler(Clone)"));
        Assert.Equal("2/2", waveText.text);
        // Unity's overloaded == makes a destroyed object equal null, so the killed crawler was
        // destroyed and not parked inactive.
        Assert.True(killed == null);

        Host.Run(2f, 0.05f);
        // The second wave sets the motherball spawning again, and the count climbs above what the
        // first wave left.
        Assert.True(Count("Crawler(Clone)") > spawned - 1);
        Host.Run(4f, 0.05f);
        // Both waves and their pauses are over. The win opens the mission screen, shows the unlock
        // bonus of 50 set in Level and credits it as crystals.
        Assert.True(missionScreen.ScreenActivated);
        Assert.Equal("50", unlockText.text);
        Assert.Equal(50, CrystalsManager.GetCrystalsCount());
    }

    [Fact]
    public void LevelsPastTheDataTakeTheLastLevelsStats()
    {
        // Scene 3, level3, starts at power 14. Scene 12 lies past the data and repeats the last
        // level's power of 24 and tier of 4.
        Assert.Equal(14, GameDataContainer.GetSceneStats(3).StartEnemyPower);
        Assert.Equal(24, GameDataContainer.GetSceneStats(12).StartEnemyPower);
        Assert.Equal(4, GameDataContainer.GetSceneStats(12).StartEnemyTier);
    }

    // ---- AI ----

    [Fact]
    public void DroneAimsAtTheNearestEnemyAndFires()
    {
        Play();
        GameObject near = Spawn(Character("Near", 1, 50f), new Vector3(0f, 0f, 8f));
        Spawn(Character("Far", 1, 50f), new Vector3(0f, 0f, -12f));
        Spawn(Character("Ally", 0, 50f), new Vector3(3f, 0f, 0f));
        // Seen from the drone at the origin, Near is 8 away, Far 12, and Ally 3 on the drone's own
        // team 0, so Near is its target.
        GameObject drone = Drone(0, Vector3.zero);
        // A gun with no NetworkAgent fights as team 777, against both sides.
        GameObject gun = Host.Prefab("Gun");
        ComponentFinder parts = gun.AddComponent<ComponentFinder>();
        parts.weaponPlatform = parts.eyePoint = Child(gun, "WeaponPlatform", new Vector3(0f, 1.5f, 0f)).transform;
        Shooter gunShooter = Add<Shooter>(parts.weaponPlatform.gameObject, "Weapon_0");
        gunShooter.bulletPrefab = Host.Prefab("Shell");
        gun.AddComponent<WeaponManager>().weapons = new[] { gunShooter };
        // The gun at z 18 sees Near 10 away, the drone 18 away and Ally about 18.25 away, so as
        // team 777 it also turns to Near.
        gun = Spawn(Aim(gun), new Vector3(0f, 0f, 18f));

        Host.Run(2f);

        Transform platform = drone.GetComponent<ComponentFinder>().WeaponPlatform();
        // Within 15 degrees counts as aimed.
        Assert.True(Vector3.Angle(platform.forward, near.transform.position - platform.position) < 15f);
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Shell"));
        platform = gun.GetComponent<ComponentFinder>().WeaponPlatform();
        Assert.True(Vector3.Angle(platform.forward, near.transform.position - platform.position) < 15f);
    }

    // The healer's gun is a beam that heals; it picks the hurt ally, not the hurt enemy nearer by.
    [Fact]
    public void HealerDroneHealsTheHurtAllyOnly()
    {
        Play();
        GameObject ally = Spawn(Character("Ally", 0, 100f), new Vector3(0f, 0f, 10f));
        GameObject enemy = Spawn(Character("Enemy", 1, 100f), new Vector3(0f, 0f, -6f));
        GameObject prefab = Aim(Character("Healer", 0, 50f));
        prefab.GetComponent<Ai>().healer = true;
        BulletRifle beam = Host.Prefab("HealBeam").AddComponent<BulletRifle>();
        beam.gameObject.AddComponent<LineRenderer>();
        beam.hitEffectPrefab = Host.Prefab("Hit");
        // A negative damage makes each beam hit add 5 health.
        beam.damage = -5f;
        beam.shootDistance = 20f;
        prefab.GetComponentInChildren<Shooter>().bulletPrefab = beam.gameObject;
        // Frames pass before the hits so that both spawned units have started up first.
        Host.Frames(3);
        // Each target falls from 100 to 40. The ally is on the healer's team 0 and 10 away; the
        // enemy is only 6 away.
        ally.GetComponent<CharacterStats>().TakeDamage(60f, ally.transform.position, Bullet.BulletType.Ballistic, 1);
        enemy.GetComponent<CharacterStats>().TakeDamage(60f, enemy.transform.position, Bullet.BulletType.Ballistic, 0);

        Spawn(prefab, Vector3.zero);
        Host.Run(4f);

        // The ally ends at exactly 100, so healing stops at full health. The nearer enemy is never
        // healed and stays at 40.
        Assert.Equal(100f, Health(ally));
        Assert.Equal(40f, Health(enemy));
    }

    // The menu plays a demo battle: its spawner puts the tank in itself, driven by its AI.
    [Fact]
    public void MenuDemoTankPicksItsTargetAndFires()
    {
        // Aim changes the shared tank prefab, so the menu's spawner puts out a tank with the same
        // sight and range as the drones.
        Aim(tank);
        GameObject enemyPrefab = Character("Enemy", 1, 50f);
        // The menu scene has a demo director and no HUD, no camera and no health bar canvas.
        Host.RegisterScene("menu", () =>
        {
            new GameObject("ExperienceVisualizer").AddComponent<ExperienceVisualizer>().rankSprites = new Sprite[1];
            new GameObject("CrystalsManager").AddComponent<CrystalsManager>();
            new GameObject("PlayerSpawnPosPVE");
            spawner = new GameObject("PlayerSpawner").AddComponent<PlayerSpawner>();
            spawner.directorDemo = Host.Prefab("DirectorDemo");
            spawner.directorDemo.tag = "Director";
            spawner.directorDemo.AddComponent<Director>();
            spawner.models = new[] { tank };
            spawner.playerModel = 1;
        });
        SceneManager.LoadScene("menu");
        // The enemy stands about 8.5 units from the origin, where the menu's objects are created.
        GameObject enemy = Spawn(enemyPrefab, new Vector3(6f, 0f, 6f));
        Host.Run(2f);

        GameObject player = Assert.Single(Object.FindObjectsOfType<PlayerController>()).gameObject;
        // The PlayerController is off, so the AI drives the tank. Without a HUD, the enemy gets no
        // hover health bar.
        Assert.False(player.GetComponent<PlayerController>().enabled);
        Transform platform = player.GetComponent<ComponentFinder>().WeaponPlatform();
        Assert.True(Vector3.Angle(platform.forward, enemy.transform.position - platform.position) < 15f);
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Shell"));
        Assert.Null(enemy.GetComponent<CharacterStats>().HealthSlider);
    }

    // A round trip between the two markers takes 2 / speed seconds.
    [Fact]
    public void MoverGoesBackAndForthBetweenItsMarkers()
    {
        GameObject mover = new GameObject("Patrol");
        mover.SetActive(false);
        MoveBetweenAandB move = mover.AddComponent<MoveBetweenAandB>();
        // A speed of 0.5 gives a round trip of 2 / 0.5 = 4 s, which is 2 s each way over the 8
        // units between A at the origin and B.
        move.speed = 0.5f;
        move.pos1Transform = new GameObject("A").transform;
        move.pos2Transform = new GameObject("B").transform;
        move.pos2Transform.position = new Vector3(8f, 0f, 0f);
        mover.SetActive(true);

        Host.Run(1f);
        // After 1 s the mover is halfway out: 8 * 1 / 2 = 4.
        Assert.Equal(4f, mover.transform.position.x, 2);
        Host.Run(2.5f);
        // At 3.5 s it has reached B at 2 s and come back for 1.5 s of the 2 s: 8 - 6 = 2.
        Assert.Equal(2f, mover.transform.position.x, 2);
    }

    [Fact]
    public void HackedDroneSidesWithTheHackerOnlyWhileTheHackLasts()
    {
        Play();
        GameObject drone = Drone(0, Vector3.zero);
        NetworkAgent agent = drone.GetComponent<NetworkAgent>();
        Host.Frames(3);

        // The hack to team 5 for 1 s changes TeamIdAi at once. After 1.5 s the hack has lapsed and
        // the drone is back on team 0.
        drone.GetComponent<Ai>().Hack(5, 1f);
        Assert.Equal(5ul, agent.TeamIdAi);
        Host.Run(1.5f);
        Assert.Equal(0ul, agent.TeamIdAi);
    }

    [Fact]
    public void ProtectorTakesItsFormationSlotUntilTheModeButtonSendsItToAttack()
    {
        Play();
        GameObject player = spawner.OwnerPlayer;
        DroneFormationHelper formation = player.AddComponent<DroneFormationHelper>();
        // The slot is offset (3, 0, -3) from the player at (10, 0, 5), which puts it at (13, 0,
        // 2). It is the only slot.
        formation.formationPositions = new[] { Child(player, "Slot", new Vector3(3f, 0f, -3f)).transform };
        player.GetComponent<ComponentFinder>().droneFormationHelper = formation;
        GameObject buttonGo = new GameObject("DroneMode");
        buttonGo.SetActive(false);
        DroneModeControl mode = buttonGo.AddComponent<DroneModeControl>();
        mode.modeImage = buttonGo.AddComponent<Image>();
        mode.flashImage = Add<Image>(buttonGo, "Flash");
        mode.flashImage.gameObject.AddComponent<CanvasGroup>();
        mode.offenciveSprite = new Sprite();
        buttonGo.SetActive(true);
        // Two protectors share one slot: the first ends on it, and the second, without a slot,
        // gathers at the player.
        GameObject drone = Drone(0, new Vector3(12f, 0f, 0f), true);
        GameObject second = Drone(0, new Vector3(8f, 0f, 0f), true);

        Host.Run(4f);
        Assert.True(Vector3.Distance(drone.transform.position, new Vector3(13f, 0f, 2f)) < 0.1f);
        Assert.True(Vector3.Distance(second.transform.position, player.transform.position) < 0.1f);

        // The click sends the drones to attack: Protector turns off, the offenciveSprite shows and
        // the NavMeshAgent speed becomes 3.5.
        buttonGo.GetComponent<Button>().onClick.Invoke();

        Assert.False(drone.GetComponent<Ai>().Protector);
        Assert.Same(mode.offenciveSprite, mode.modeImage.sprite);
        Assert.Equal(3.5f, drone.GetComponent<NavMeshAgent>().speed);

        // A button hidden and shown again still takes the remote switch.
        buttonGo.SetActive(false);
        buttonGo.SetActive(true);
        // The remote switch toggles the mode back, so the drone is protecting again.
        DroneModeControl.SwitchDroneModeRemote();
        Assert.True(drone.GetComponent<Ai>().Protector);
    }

    [Fact]
    public void OlderEnemyAiChasesItsTaggedTargetAndShootsInRange()
    {
        GameObject target = new GameObject("Target");
        target.tag = "Player";
        target.AddComponent<SphereCollider>().radius = 1f;
        target.transform.position = new Vector3(0f, 0f, 20f);
        GameObject enemy = new GameObject("OldEnemy");
        enemy.SetActive(false);
        enemy.AddComponent<NavMeshAgent>();
        GameObject platform = Child(enemy, "WeaponPlatform", new Vector3(0f, 1.5f, 0f));
        Child(platform, "Eye");
        GameObject shell = Host.Prefab("Shell");
        shell.tag = "Shell";
        Add<Shooter>(platform, "Weapon_1").bulletPrefab = shell;
        // The test expects this AI to close in from 20 units to inside its shoot radius of 8 and
        // to fire within the 5 s.
        EnemyAi ai = enemy.AddComponent<EnemyAi>();
        ai.targetTag = "Player";
        ai.scanRadius = 30f;
        ai.shootRadius = 8f;
        ai.rotationSpeed = 200f;
        ai.angelToShoot = 10f;
        ai.rescanCooldownTime = 1f;
        enemy.SetActive(true);

        Host.Run(5f);

        Assert.True(Vector3.Distance(enemy.transform.position, target.transform.position) < 8f);
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Shell"));

        // Put away while a wall hides its target, it looks again when it comes back.
        GameObject wall = new GameObject("Wall");
        // A wall 4 wide and 4 high stands at z 18, just short of the target.
        wall.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 0.2f);
        wall.transform.position = new Vector3(0f, 0f, 18f);
        Host.Run(0.4f);
        enemy.SetActive(false);
        wall.SetActive(false);
        // This shell count is the baseline: once the enemy is back with the wall gone, new shells
        // have to appear within 2 s.
        int shells = GameObject.FindGameObjectsWithTag("Shell").Length;
        enemy.SetActive(true);
        Host.Run(2f);
        Assert.True(GameObject.FindGameObjectsWithTag("Shell").Length > shells);
    }

    [Fact]
    public void OlderTurretFollowsThePlayerAndShootsTheTaggedTargetInSight()
    {
        new GameObject("Player").transform.position = new Vector3(3f, 0f, 0f);
        GameObject target = new GameObject("Target");
        target.tag = "Enemy";
        target.AddComponent<SphereCollider>().radius = 1f;
        target.transform.position = new Vector3(0f, 0f, 15f);
        GameObject turret = new GameObject("OldTurret");
        turret.SetActive(false);
        turret.AddComponent<NavMeshAgent>().speed = 3f;
        GameObject shell = Host.Prefab("Shell");
        shell.tag = "Shell";
        Add<Shooter>(Child(turret, "WeaponPlatform"), "Weapon_1").bulletPrefab = shell;
        TurretAI ai = turret.AddComponent<TurretAI>();
        ai.targetTag = "Enemy";
        ai.scanRadius = 30f;
        ai.rotationSpeed = 180f;
        // The same turret without a shield child.
        GameObject bare = Object.Instantiate(turret);
        // Instantiate copied the turret before this child was added, so only the original has the
        // ForceField. Both were inactive until now and start together.
        Child(turret, "ForceField");
        turret.SetActive(true);
        bare.SetActive(true);

        Host.Run(4f);

        // Both turrets end within half a unit of the object named "Player" at (3, 0, 0), shield or
        // not, and the target 15 away inside the scan radius of 30 draws fire.
        Assert.True(Vector3.Distance(turret.transform.position, new Vector3(3f, 0f, 0f)) < 0.5f);
        Assert.True(Vector3.Distance(bare.transform.position, new Vector3(3f, 0f, 0f)) < 0.5f);
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Shell"));
    }

    // ---- damage, death and pickups ----

    [Fact]
    public void KillLeavesTheWreckAndDropsABonusWhosePickupHealsThePlayer()
    {
        Play();
        GameObject player = spawner.OwnerPlayer;
        // The enemy stands 1.2 units from the player at the spawn point (10, 0, 5).
        GameObject enemy = Spawn(Enemy(), new Vector3(11.2f, 0f, 5f));
        Host.Run(0.5f);
        // The 50 damage leaves 50 of the player's 100, so the bonus has room to heal.
        player.GetComponent<CharacterStats>().TakeDamage(50f, player.transform.position, Bullet.BulletType.Ballistic, 1);
        Assert.Equal(50f, Health(player));

        Kill(enemy);
        Host.Frame();

        // Unity's == makes the destroyed enemy equal null.
        Assert.True(enemy == null);
        // Where the enemy died, lifted a unit by the wreck's BonusSpawner.
        Assert.Equal(new Vector3(11.2f, 1f, 5f), GameObject.Find("Wreck(Clone)").transform.position);
        Host.Run(1f);
        // The health bonus adds 20, taking the player from 50 to 70, and the picked-up bonus is
        // gone.
        Assert.Equal(70f, Health(player));
        Assert.Empty(Object.FindObjectsOfType<Bonus>());
    }

    // The bar over an enemy (third-person view: on the point a unit above it) shows on a hit,
    // follows it and fades out over the last third of its 2 s.
    [Fact]
    public void HealthBarOverAnEnemyShowsOnAHitFollowsItAndFades()
    {
        SettingsManager.enableThirdPersonMode = true;
        Play();
        GameObject prefab = Character("Enemy", 1, 50f);
        GameObject bar = prefab.GetComponent<CharacterStats>().healthBarPrefab = Host.Prefab("HoverHealthBar");
        bar.AddComponent<CanvasGroup>();
        Slider slider = Add<Slider>(bar, "Slider");
        HealthSliderHover hover = bar.AddComponent<HealthSliderHover>();
        hover.sliderImage = Add<Image>(slider.gameObject, "Fill");
        hover.nameText = Add<Text>(bar, "Name");
        GameObject enemy = Spawn(prefab, new Vector3(10f, 0f, 14f));
        Host.Run(0.5f);
        // The enemy's bar is a copy of the prefab, parented to the HealthBarsCanvas and hidden
        // until the first hit.
        hover = (HealthSliderHover)enemy.GetComponent<CharacterStats>().HealthSlider;
        Assert.False(hover.gameObject.activeSelf);
        Assert.Equal("HealthBarsCanvas", hover.transform.parent.name);

        enemy.GetComponent<CharacterStats>().TakeDamage(20f, enemy.transform.position, Bullet.BulletType.Ballistic, 0);
        enemy.transform.position += new Vector3(3f, 0f, 0f);
        Host.Frames(3);
        Camera cam = cameraFollow.GetComponent<Camera>();
        Assert.True(hover.gameObject.activeSelf);
        // Taking 20 of 50 health leaves 30 / 50 = 0.6 on the slider.
        Assert.Equal(0.6f, hover.GetComponentInChildren<Slider>().value, 3);
        Assert.Equal(hover.enemyColor, hover.sliderImage.color);
        // Three frames after the enemy moved 3 units, the bar sits on the screen point one unit
        // above it.
        Assert.True(Vector3.Distance(cam.WorldToScreenPoint(enemy.transform.position + Vector3.up), hover.transform.position) < 0.01f);

        Host.Run(1.5f);
        // About 1.5 s after the hit, the fade that began at 1.33 s has run a quarter of its 0.67
        // s, so alpha is near 0.75.
        Assert.InRange(hover.GetComponent<CanvasGroup>().alpha, 0.6f, 0.9f);
        Host.Run(0.5f);
        Assert.False(hover.gameObject.activeSelf);
        Assert.False(hover.nameText.gameObject.activeSelf);

        // A hidden enemy's bar stays unseen through repeated hits.
        hover.SetInvisible(true);
        // Even hidden, a hit still shows the name text, while alpha stays at 0 through the later
        // hit.
        enemy.GetComponent<CharacterStats>().TakeDamage(5f, enemy.transform.position, Bullet.BulletType.Ballistic, 0);
        Assert.True(hover.nameText.gameObject.activeSelf);
        Host.Frames(3);
        enemy.GetComponent<CharacterStats>().TakeDamage(5f, enemy.transform.position, Bullet.BulletType.Ballistic, 0);
        Assert.Equal(0f, hover.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void ArmourCutsTheDamageOfItsOwnTypeOnly()
    {
        GameObject unit = Spawn(Character("Unit", 1, 100f), Vector3.zero);
        CharacterStats stats = unit.GetComponent<CharacterStats>();
        stats.aGen = 0.1f;
        stats.aEn = 0.4f;
        Host.Frames(3);

        // The general and energy armour add up against energy: 40 * (1 - 0.1 - 0.4) = 20, so
        // health goes from 100 to 80.
        stats.TakeDamage(40f, Vector3.zero, Bullet.BulletType.Energy, 0);
        Assert.Equal(80f, stats.currentHealth, 3);
        // Laser meets the general armour alone: 40 * 0.9 = 36, so health goes from 80 to 44.
        stats.TakeDamage(40f, Vector3.zero, Bullet.BulletType.Laser, 0);
        Assert.Equal(44f, stats.currentHealth, 3);
    }

    [Fact]
    public void EachKillDropsOnlyItsOwnBonuses()
    {
        GameObject prefab = Enemy();
        GameObject first = Spawn(prefab, Vector3.zero);
        GameObject second = Spawn(prefab, new Vector3(20f, 0f, 0f));
        Host.Frames(3);

        Kill(first);
        Kill(second);

        // Each kill leaves one bonus, two in all, even when both enemies die in the same frame.
        Assert.Equal(2, Object.FindObjectsOfType<Bonus>().Length);
    }

    [Fact]
    public void PooledUnitComesBackWholeAndSearchable()
    {
        GameObject prefab = Character("Crawler", 1, 30f);
        // The Spawn extension works with a pool. After death the unit is parked inactive and
        // leaves the searchable list, and the next Spawn hands back the same object.
        GameObject crawler = prefab.Spawn(Vector3.zero, Quaternion.identity);
        Host.Frames(3);
        Kill(crawler);
        Host.Frame();
        Assert.False(crawler.activeSelf);
        Assert.Equal(0, Count("Crawler(Clone)"));

        Assert.Same(crawler, prefab.Spawn(Vector3.zero, Quaternion.identity));
        Host.Frames(2);
        Assert.Equal(1, Count("Crawler(Clone)"));
        // It comes back at its full 30 health and takes damage normally afterwards.
        Assert.Equal(30f, Health(crawler));
        crawler.GetComponent<CharacterStats>().TakeDamage(10f, Vector3.zero, Bullet.BulletType.Ballistic, 0);
        Assert.Equal(20f, Health(crawler));
    }

    // The HUD and the camera hear the player's hits: a red flash and a shake. A blast shakes the
    // camera by its distance from the view, not at all past 25 units.
    [Fact]
    public void PlayerHitFlashesTheScreenRedAndItAndNearBlastsShakeTheCamera()
    {
        SettingsManager.enableThirdPersonMode = true;
        Play();
        GameObject player = spawner.OwnerPlayer;
        // In third-person mode the camera rests on this view point, so the shake is measured as
        // the camera's distance from it.
        Transform view = player.GetComponent<ComponentFinder>().cameraPosThirdPerson;
        Image flash = game.screenFlash.GetComponent<Image>();
        GameObject blast = Host.Prefab("Blast");
        blast.AddComponent<HitEffect>().cameraShakeCoeff = 1f;
        Host.Run(2f);
        Assert.False(flash.enabled);

        player.GetComponent<CharacterStats>().TakeDamage(60f, player.transform.position, Bullet.BulletType.Ballistic, 1);
        Assert.True(flash.enabled);
        // The hit flash is red at 0.2 alpha.
        Assert.Equal(new Color(1f, 0f, 0f, 0.2f), flash.color);
        Host.Frames(6);
        Assert.True(Vector3.Distance(cameraFollow.transform.position, view.position) > 0.5f);
        Host.Run(1f);
        // Within 1 s the shake settles back onto the view point.
        Assert.True(Vector3.Distance(cameraFollow.transform.position, view.position) < 0.05f);

        // This blast is 30 units from the player, past the 25-unit limit, so it causes no shake.
        Spawn(blast, player.transform.position + new Vector3(0f, 0f, 30f));
        Host.Frames(6);
        Assert.True(Vector3.Distance(cameraFollow.transform.position, view.position) < 0.05f);
        Host.Run(0.2f);
        Spawn(blast, player.transform.position);
        Host.Frames(6);
        // A blast on the player's own position moves the camera more than half a unit.
        Assert.True(Vector3.Distance(cameraFollow.transform.position, view.position) > 0.5f);
    }

    [Fact]
    public void CrystalPickupAddsACrystal()
    {
        Play();
        GameObject bonus = Host.Prefab("Crystal");
        bonus.AddComponent<Rigidbody>().isKinematic = true;
        bonus.AddComponent<SphereCollider>().isTrigger = true;
        bonus.AddComponent<Bonus>().bonus_type = Bonus.Bonus_type.crystals;

        // A crystal one unit beside the player gets picked up through its trigger and adds one
        // crystal.
        Spawn(bonus, spawner.OwnerPlayer.transform.position + new Vector3(1f, 0f, 0f));
        Host.Run(1f);

        Assert.Equal(1, CrystalsManager.GetCrystalsCount());
    }

    // ---- match end and pause ----

    [Fact]
    public void PlayerDeathShowsTheRespawnsLeftThenGameOverWithTheRewardAndTheRestartLoadsTheLevelAgain()
    {
        // Set before the first load; this is the scene that the restart below loads again.
        PlayerPrefs.SetString("Selected_scene", "level3");
        Play();
        GameObject enemy = Spawn(Enemy(), new Vector3(0f, 0f, 20f));
        Host.Run(0.5f);
        // Both enemy kills happen before the player dies, and the reward of 200 counts both of
        // them.
        Kill(enemy);
        // One killed before its health bar is set up counts as well.
        GameObject early = Spawn(Enemy(), new Vector3(0f, 0f, 25f));
        Host.Frames(3);
        Kill(early);

        // A killerId of 1 credits the kill to the enemy side. The director's one respawn shows as
        // "1" left.
        Kill(spawner.OwnerPlayer, 1);
        Host.Frame();
        Assert.True(respawnScreen.ScreenActivated);
        Assert.Equal("1", respawnsText.text);

        spawner.PlayerSpawn();
        Host.Frame();
        Assert.True(hud.ScreenActivated);
        // The respawn spends the director's only one.
        Assert.Equal(0, ObjectFinder.GetDirector().RespawnCount);

        Host.Frames(2);
        Kill(spawner.OwnerPlayer, 1);
        // With no respawns left, the second death ends the match as a loss and pays 200 both as
        // reward text and as experience.
        Assert.True(gameOverScreen.ScreenActivated);
        Assert.False(game.Win);
        Assert.True(looserPanel.activeSelf);
        Assert.False(winnerPanel.activeSelf);
        Assert.Equal("200", rewardText.text);
        Assert.True(restartButton.activeSelf);
        Assert.Equal(200, CrystalsManager.GetExperienceCount());

        PlayerSpawner lost = spawner;
        // The restart loads "level3" again: the old spawner is destroyed and Level fills the
        // fields with new objects.
        new GameObject("HudButtons").AddComponent<ButtonsListener>().ChangeServerScene();
        Host.Frames(3);
        Assert.True(lost == null);
        Assert.NotNull(spawner.OwnerPlayer);
        Assert.True(hud.ScreenActivated);
    }

    [Fact]
    public void AScreenShownAgainDuringItsFadeOutStaysShown()
    {
        Play();
        // Switching back to GameUI only 0.1 s after the pause screen opened catches the HUD during
        // its fade-out, and the HUD has to end fully shown, active and at alpha 1.
        game.ChangeMode(UIScreen.UIScreenType.GamePauseUI);
        Host.Run(0.1f);
        game.ChangeMode(UIScreen.UIScreenType.GameUI);
        Host.Run(0.5f);

        Assert.True(hud.ScreenActivated);
        Assert.True(hud.gameObject.activeInHierarchy);
        Assert.Equal(1f, hud.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void PauseSlowsTimeOnlyInAnOfflineGameUntilItCloses()
    {
        Play();
        game.ChangeMode(UIScreen.UIScreenType.GamePauseUI);
        // Offline, the pause slows time to 0.01 without stopping it, and closing the pause
        // restores 1.
        Assert.Equal(0.01f, Time.timeScale);

        game.ChangeMode(UIScreen.UIScreenType.GameUI);
        Assert.Equal(1f, Time.timeScale);
        // While hosting, the pause leaves time at 1. The disconnect afterwards keeps this network
        // state out of the next test.
        Networking.Host();
        game.ChangeMode(UIScreen.UIScreenType.GamePauseUI);
        Assert.Equal(1f, Time.timeScale);
        Networking.Disconnect();
    }

    // ---- camera and touch controls ----

    [Fact]
    public void CameraFollowsTheTankThatTheJoystickDrivesAndItsTracksWalkAndDustFollowItsSpeed()
    {
        SettingsManager.enableThirdPersonMode = true;
        // The Animator and the MovingDust child go on the tank prefab before Play so the spawned
        // player has them; the dust starts hidden.
        tank.AddComponent<Animator>();
        Child(tank.GetComponent<ComponentFinder>().battlePlatform.gameObject, "MovingDust").SetActive(false);
        Play();
        GameObject player = spawner.OwnerPlayer;
        GameObject controls = new GameObject("Controls");
        controls.AddComponent<RectTransform>().sizeDelta = new Vector2(1920f, 1080f);
        GameObject stick = Child(controls, "Joystick");
        stick.SetActive(false);
        stick.AddComponent<RectTransform>().position = new Vector3(200f, 200f, 0f);
        Joystick joystick = stick.AddComponent<Joystick>();
        joystick.backgroundTransform = Add<RectTransform>(controls, "Background");
        stick.SetActive(true);
        Host.Frame();

        // Holding the mouse 100 px right of the stick's centre at (200, 200) is the drag that the
        // joystick reads.
        Host.SetMouse(new Vector3(300f, 200f, 0f), true);
        Host.Frame();
        joystick.OnPointerDown(new PointerEventData(null));
        Host.Run(1f);

        // Starting from x 10, the tank has covered more than 4 units in 1 s, at 5 * 100 / (1920 /
        // 17) ≈ 4.43 a second.
        Assert.True(player.transform.position.x > 14f);
        Transform view = player.GetComponent<ComponentFinder>().cameraPosThirdPerson;
        Assert.True(Vector3.Distance(cameraFollow.transform.position, view.position) < 0.5f);
        // A camera enabled after the spawn finds the player itself and follows it too.
        GameObject lateCam = new GameObject("LateCamera");
        // This camera has no Camera component, and it follows the view point all the same.
        Add<AudioListener>(lateCam, "Listener");
        lateCam.AddComponent<CameraFollow>();
        Host.Run(1f);
        Assert.True(Vector3.Distance(lateCam.transform.position, view.position) < 0.5f);
        // The track texture scrolls with the motion, and after 2 s of driving its y offset is past
        // 1.
        Assert.True(player.GetComponentInChildren<MeshRenderer>().material.mainTextureOffset.y > 1f);
        // The stick, 100 px out of its 1920 / 17 px, drives the tank at that share of 5; the walk
        // plays at 0.9 of the speed and the dust shows.
        Animator walk = player.GetComponent<Animator>();
        GameObject dust = player.GetComponent<ComponentFinder>().battlePlatform.Find("MovingDust").gameObject;
        // The range is 1920 / 17 ≈ 112.9 px, so 100 px is 0.885 of full stick: a speed of 4.43 and
        // a walk speed of 3.99.
        Assert.Equal(0.9f * 5f * 100f / (1920f / 17f), walk.speed, 2);
        Assert.True(dust.activeSelf);

        joystick.OnPointerUp(new PointerEventData(null));
        Host.Run(1f);
        // Once the stick is released the tank stops: the walk speed falls to 0 and the dust hides.
        Assert.Equal(0f, walk.speed);
        Assert.False(dust.activeSelf);
        // A blend-tree walk idles at its fixed value, but the stopped tank raises no dust.
        player.GetComponent<BattlePlatformSpeed>().animMultipleStates = true;
        // Even with the blend-tree setting, the stopped tank keeps its dust hidden.
        Host.Run(1f);
        Assert.False(dust.activeSelf);
    }

    // With twin stick saved in the settings, the view sits 12 units behind the tank on a
    // rig tilted 60 degrees down; the aim stick pushed fully right moves it 2.5 units right.
    [Fact]
    public void TwinStickCameraLooksAheadWithTheAimStick()
    {
        SettingsManager.enableThirdPersonMode = false;
        Play();
        Transform view = spawner.OwnerPlayer.GetComponent<ComponentFinder>().cameraPosTwinStick;
        GameObject controls = new GameObject("Controls");
        controls.AddComponent<RectTransform>().sizeDelta = new Vector2(1920f, 1080f);
        GameObject stick = Child(controls, "AimJoystick");
        stick.SetActive(false);
        stick.AddComponent<RectTransform>().position = new Vector3(1700f, 200f, 0f);
        Joystick joystick = stick.AddComponent<Joystick>();
        joystick.horizontalAxisName = "AimHorizontal";
        joystick.verticalAxisName = "AimVertical";
        joystick.moveCamera = true;
        joystick.backgroundTransform = Add<RectTransform>(controls, "Background");
        stick.SetActive(true);
        Host.Run(2f);
        Transform cam = cameraFollow.transform;
        // The tank is at (10, 0, 5) and the view sits 12 back on a 60-degree rig: its height is 12
        // * sin 60 ≈ 10.39 and its z is 5 - 12 * cos 60 = -1.
        Assert.True(Vector3.Distance(new Vector3(10f, 12f * Mathf.Sin(60f * Mathf.Deg2Rad), -1f), view.position) < 0.01f);
        Assert.True(Vector3.Distance(view.position, cam.position) < 0.05f);
        Assert.True(Quaternion.Angle(view.rotation, cam.rotation) < 1f);

        // A drag 200 px right goes past the roughly 113 px range, so the axis clamps at 1 and the
        // camera moves the full 2.5 units right of the view.
        joystick.OnDrag(new PointerEventData(null) { position = new Vector2(1900f, 200f) });
        Host.Run(2f);
        Assert.True(Vector3.Distance(view.position + new Vector3(2.5f, 0f, 0f), cam.position) < 0.05f);
        Assert.Equal(1f, CrossPlatformInputManager.GetAxis("AimHorizontal"), 3);
        joystick.OnPointerUp(new PointerEventData(null));
        Host.Run(2f);
        // Releasing the stick sets the axis back to 0, and the camera returns to the view point.
        Assert.Equal(0f, CrossPlatformInputManager.GetAxis("AimHorizontal"));
        Assert.True(Vector3.Distance(view.position, cam.position) < 0.05f);
    }

    // The menu's camera circles "Player" at a degree a second; the weather keeps ahead of it by
    // the view mode's offsets.
    [Fact]
    public void MenuCameraCirclesThePlayerAndTheWeatherKeepsAheadOfIt()
    {
        SettingsManager.enableThirdPersonMode = true;
        new GameObject("Player").transform.position = new Vector3(5f, 0f, 5f);
        Transform cam = new GameObject("Main Camera").transform;
        cam.gameObject.AddComponent<Camera>();
        cam.position = new Vector3(5f, 4f, -5f);
        cam.gameObject.AddComponent<CameraRotate>();
        FollowTheCamera rain = new GameObject("Rain").AddComponent<FollowTheCamera>();
        rain.offsetThirdPersonX = 10f;
        rain.offsetThirdPersonY = 6f;
        rain.offsetTwinStickX = 4f;
        rain.offsetTwinStickY = 12f;

        Host.Run(10f);
        // The camera starts 10 behind and 4 above the player. Ten seconds at a degree a second
        // turn that offset by -10 degrees about the vertical.
        Vector3 circled = new Vector3(5f, 0f, 5f) + Quaternion.Euler(0f, -10f, 0f) * new Vector3(0f, 4f, -10f);
        Assert.True(Vector3.Distance(circled, cam.position) < 0.01f);
        Vector3 ahead = cam.position + cam.forward * 10f;
        // In third person the rain sits 10 ahead along the camera's forward and 6 above the
        // camera.
        Assert.True(Vector3.Distance(new Vector3(ahead.x, cam.position.y + 6f, ahead.z), rain.transform.position) < 0.01f);

        SettingsManager.enableThirdPersonMode = false;
        // One frame after the switch, the twin-stick offsets apply: 4 ahead and 12 above.
        Host.Frame();
        ahead = cam.position + cam.forward * 4f;
        Assert.True(Vector3.Distance(new Vector3(ahead.x, cam.position.y + 12f, ahead.z), rain.transform.position) < 0.01f);
    }
}
