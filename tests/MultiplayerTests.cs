/*
 * Plays multiplayer matches through Forge's Networking API inside the test process. HostArena
 * clicks a level button that hosts a PVP arena; tests then add a remote player, call RPCs on the
 * PlayerSpawner as that player or as the server, and check the score counter, player count label,
 * kill feed and force field. Prefabs are built in code with Host.Prefab and the MatchSetup
 * helpers, and the arena's scene factory stores the spawner, count label and feed panel in fields
 * when the scene loads.
 */
using BeardedManStudios.Forge.Examples;
using BeardedManStudios.Network;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static MatchSetup;

// Games hosted (or joined) over the in-process Forge stand-in; remote players and their RPCs
// are the test's part (Networking.PlayerJoined / PlayerLeft / RemoteRPC).
public class MultiplayerTests
{
    PlayerSpawner spawner;
    Text playerCount;
    RectTransform feedPanel;

    public MultiplayerTests()
    {
        // xUnit creates a new instance for each test, so every test starts from Host.Reset.
        Host.Reset();
    }

    // A tank as the armory's models are: agent, stats, weapons, input, a battle platform and a shield.
    static GameObject Tank()
    {
        // The force field child has a trigger collider, a renderer and ForceFieldNetworked.
        // ComponentFinder points at it and at the battle platform, and the weapons array holds no
        // Shooter.
        GameObject tank = Host.Prefab("Tank");
        tank.AddComponent<SphereCollider>();
        GameObject shield = Child(tank, "ForceField");
        shield.AddComponent<SphereCollider>().isTrigger = true;
        shield.AddComponent<MeshRenderer>();
        shield.AddComponent<ForceFieldNetworked>();
        ComponentFinder parts = tank.AddComponent<ComponentFinder>();
        parts.battlePlatform = Child(tank, "BattlePlatform").transform;
        parts.forceField = shield.transform;
        tank.AddComponent<CharacterStats>().maxHealth = 100;
        tank.AddComponent<WeaponManager>().weapons = new Shooter[0];
        tank.AddComponent<NetworkAgent>();
        tank.AddComponent<PerksManager>();
        tank.AddComponent<PlayerController>();
        return tank;
    }

    static GameObject KillRow()
    {
        // Row prefab for the kill feed; the test reads the killer and killed names back from its
        // two Text fields.
        GameObject row = Host.Prefab("KillRow");
        KillMessage message = row.AddComponent<KillMessage>();
        message.killerText = Child(row, "Killer").AddComponent<Text>();
        message.killedText = Child(row, "Killed").AddComponent<Text>();
        return row;
    }

    // The menu's level button for a PVP level, clicked: it hosts the level, whose spawner has the score
    // counter, director and tank prefabs, a spawn point, the player count label and the kill feed.
    void HostArena()
    {
        // The prefabs are made before the scene is registered, so the factory closure hands these
        // same objects to the spawner it creates.
        GameObject scoreCounter = Host.Prefab("ScoreCounter");
        scoreCounter.AddComponent<ScoreCounter>();
        GameObject director = Host.Prefab("DirectorPVP");
        director.tag = "Director";
        director.AddComponent<Director>();
        GameObject tank = Tank();
        GameObject row = KillRow();
        Host.RegisterScene("arena", () =>
        {
            new GameObject("PlayerSpawnPosPVE");
            playerCount = new GameObject("PlayerCountText").AddComponent<Text>();
            feedPanel = new GameObject("KillFeed").AddComponent<RectTransform>();
            NetworkMsgVisualizer feed = new GameObject("NetworkMsgVisualizer").AddComponent<NetworkMsgVisualizer>();
            // One panel and one row prefab serve every kind of kill, so each kill row lands in
            // feedPanel.
            feed.killMessagePanelRegular = feed.killMessagePanelPlayer = feedPanel;
            feed.killRowPrefabRegular = feed.killRowPrefabMyFrag = feed.killRowPrefabMeFragged = row;
            spawner = Spawner();
            spawner.scoreCounter = scoreCounter;
            spawner.directorPVP = director;
            spawner.playerModel = 1;
            spawner.models = new[] { tank };
        });

        // StartGame exists before the button is clicked. The four frames give the scene load and
        // the owner's spawn time to finish before tests assert.
        new GameObject("StartGame").AddComponent<StartGame>();
        LevelButton level = new GameObject("LevelButton").AddComponent<LevelButton>();
        level.sceneName = "arena";
        level.GameMode = "PVP";
        level.GetComponent<Button>().onClick.Invoke();
        Host.Frames(4);
    }

    [Fact]
    public void HostedGameCountsPlayersNamesTheirKillsAndDropsOneWhoLeaves()
    {
        HostArena();
        Assert.True(Networking.PrimarySocket.IsServer);
        // Hosting makes this process the server, with its own tank named Player_0 and the score
        // name "Player".
        Assert.Equal("Player_0", spawner.OwnerPlayer.name);
        Assert.Equal("Player", ScoreCounter.GetMyName(0));

        // The joined player asks for the scene, then requests its score counter with the name Bob
        // and rank 3, which raises the count label to ": 2".
        NetworkingPlayer bob = Networking.PlayerJoined();
        Networking.RemoteRPC(bob, spawner, "GetSceneFromServer");
        Networking.RemoteRPC(bob, spawner, "RequestScoreCounterSpawn", "Bob", 3);
        Assert.Equal(": 2", playerCount.text);
        Assert.Equal(2, ScoreCounter.playersCount);
        Assert.Equal(3, ScoreCounter.GetMyRank(bob.NetworkId));

        // Two players give an enemy unit 1.4 times its health, once, however often it is set up.
        NetworkAgent enemy = null;
        // The enemy is created with 100 health. With two players it becomes 100 × 1.4 = 140, and
        // the second SetCharacter call leaves it at 140 rather than 196.
        Networking.Instantiate(Character("Enemy", 777, 100f), Vector3.zero, Quaternion.identity, NetworkReceivers.AllBuffered, na => enemy = (NetworkAgent)na);
        enemy.SetCharacter(777, 777);
        enemy.SetCharacter(777, 777);
        Assert.Equal(140f, enemy.GetComponent<CharacterStats>().maxHealth);

        // A 1000 damage hit credited to Bob's NetworkId kills the host tank and adds a feed row
        // naming Bob as killer and Player as killed.
        spawner.OwnerPlayer.GetComponent<CharacterStats>().TakeDamage(1000f, Vector3.zero, Bullet.BulletType.Ballistic, bob.NetworkId);
        KillMessage kill = feedPanel.GetComponentInChildren<KillMessage>();
        Assert.Equal("Bob", kill.killerText.text);
        Assert.Equal("Player", kill.killedText.text);

        // After Bob leaves and one frame passes, the count returns to 1 and his name lookup gives
        // null.
        Networking.PlayerLeft(bob);
        Host.Frame();
        Assert.Equal(": 1", playerCount.text);
        Assert.Equal(1, ScoreCounter.playersCount);
        Assert.Null(ScoreCounter.GetMyName(bob.NetworkId));
    }

    [Fact]
    public void ForceFieldPickupReachesTheTankByRpc()
    {
        HostArena();
        NetworkAgent tank = spawner.OwnerPlayer.GetComponent<NetworkAgent>();
        // A 1000 hit on the shield brings its scale to 0 after one frame.
        tank.ForceFieldNetworked.RecieveDamage(1000f);
        Host.Frame();
        Assert.Equal(0f, tank.ForceFieldScale);

        GameObject bonus = Host.Prefab("Bonus");
        bonus.AddComponent<Rigidbody>().isKinematic = true;
        bonus.AddComponent<SphereCollider>().isTrigger = true;
        bonus.AddComponent<Bonus>().bonus_type = Bonus.Bonus_type.force_field;
        Bonus dropped = null;
        // A force-field bonus dropped 0.6 units from the tank must reach it within 30 frames and
        // restore scale 1. Assert.True with == is used because a destroyed Unity object compares
        // equal to null through Unity's overloaded operator while the reference itself is not
        // null.
        Networking.Instantiate(bonus, tank.transform.position + new Vector3(0.6f, 0f, 0f), Quaternion.identity, NetworkReceivers.All, b => dropped = (Bonus)b);
        Host.Frames(30);

        Assert.Equal(1f, tank.ForceFieldScale);
        Assert.True(dropped == null);
    }

    [Fact]
    public void ClientInAnotherSceneRejoinsInTheServersAndANewerServerSendsItToTheMenu()
    {
        Host.RegisterScene("arena", () => Spawner());
        GameModePanelHelper modes = null;
        Host.RegisterScene("arena2", () =>
        {
            new GameObject("StartGame").AddComponent<StartGame>();
            modes = new GameObject("GameModePanel").AddComponent<GameModePanelHelper>();
            modes.singleplayerModePanel = Child(modes.gameObject, "Single");
            modes.multiplayerModeAssaultPanel = Child(modes.gameObject, "Assault");
            modes.multiplayerModeCoopPanel = Child(modes.gameObject, "Coop");
            modes.multiplayerModeDmPanel = Child(modes.gameObject, "Dm");
            Spawner();
        });
        SceneManager.LoadScene("arena");
        // The client starts on LAN in "arena"; two frames let it connect before the server's RPC.
        new GameObject("StartGame").AddComponent<StartGame>().StartClientLan();
        Host.Frames(2);

        // The server names "arena2" as its scene, so the client loads it and stays a client.
        Networking.RemoteRPC(null, ObjectFinder.GetPlayerSpawner(), "SetServerScene", "arena2", 2, "PVE");
        Host.Frames(5);
        Assert.Equal("arena2", SceneManager.GetActiveScene().name);
        Assert.False(Networking.PrimarySocket.IsServer);

        // The server's count update names the mode, which the mode panel shows.
        Networking.RemoteRPC(null, ObjectFinder.GetPlayerSpawner(), "ChangePlayerCountBRPC", 2, "PVP");
        Assert.True(modes.multiplayerModeDmPanel.activeSelf);
        Assert.False(modes.singleplayerModePanel.activeSelf);

        // This version call writes 1 to ClientsVersionsMismatch, closes the socket and loads the
        // menu. The menu tests show how a saved mismatch value picks the outdated panel.
        Networking.RemoteRPC(null, ObjectFinder.GetPlayerSpawner(), "SetServerVersion", "13");
        Assert.Equal(1, PlayerPrefs.GetInt("ClientsVersionsMismatch"));
        Assert.Null(Networking.PrimarySocket);
        Assert.Equal("menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void MultiplayerScreenShowsTheHackedPanelWhenItsCheckFails()
    {
        GameObject hacked = new GameObject("HackedPanel");
        hacked.AddComponent<CanvasGroup>();
        UISingleScreenBase hackedPanel = hacked.AddComponent<UISingleScreenBase>();
        // The panel starts inactive. Activating the multiplayer screen with these three network
        // values must both activate the panel and show its object.
        hacked.SetActive(false);
        GameObject screen = new GameObject("MultiplayerScreen");
        screen.AddComponent<CanvasGroup>();
        UIScreenMultiplayer multiplayer = screen.AddComponent<UIScreenMultiplayer>();
        multiplayer.hackedPanel = hackedPanel;
        multiplayer.NetworkDNSDataRequest = "AAAA";
        multiplayer.NetworkDNSData = "key";
        multiplayer.NetworkHTTPData = "scene data";

        multiplayer.ActivateScreen();

        Assert.True(hackedPanel.ScreenActivated);
        Assert.True(hacked.activeSelf);
    }
}
