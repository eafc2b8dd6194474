/*
 * Builds small Unity scenes in code to check the game's weapons, special abilities, fields and
 * visual effects by their effects on health, positions and component state. Helper builders (Unit,
 * Prefab, Beam, Fire, Match and the HUD and melee helpers) assemble units, bullet prefabs and
 * guns, mostly with the GameObject inactive while fields are set, so that Unity's Awake and
 * OnEnable run on the finished setup. Each test then advances time through Host and checks numbers
 * traced from the damage, range, radius and timing values it set. xUnit makes a new instance per
 * test, so the constructor's Host.Reset runs before every test.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

// Weapons, specials and fields, and looks. Units stand on layer 11 with a
// sphere collider, as the bullets' masks expect; team 0 is the shooter's, team 1 the enemy.
public class WeaponTests
{
    public WeaponTests()
    {
        Host.Reset();
    }

    /// <summary>
    /// Creates a target or shooter of the given team. Components are added while the object is
    /// inactive, so their Awake and OnEnable run only at SetActive(true), after health, team and
    /// collider are in place. playerId and teamId both take the team number.
    /// </summary>
    static GameObject Unit(ulong team, Vector3 position, float health = 100f)
    {
        GameObject go = new GameObject("Unit" + team);
        go.SetActive(false);
        go.layer = 11;
        go.transform.position = position;
        // The radius of 1 sets where beams stop in the distance checks: a unit at z 5 presents its
        // surface at z 4 to a shot from the origin.
        go.AddComponent<SphereCollider>().radius = 1f;
        go.AddComponent<CharacterStats>().maxHealth = health;
        NetworkAgent na = go.AddComponent<NetworkAgent>();
        na.playerId = team;
        na.teamId = team;
        // battlePlatform points back at the unit's own transform.
        go.AddComponent<ComponentFinder>().battlePlatform = go.transform;
        go.SetActive(true);
        return go;
    }

    static float Health(GameObject unit)
    {
        // Tests compare this with the maxHealth given to Unit, 100 unless stated.
        return unit.GetComponent<CharacterStats>().currentHealth;
    }

    static T Prefab<T>(float damage) where T : Bullet
    {
        // The bullet script goes on a Host prefab named after its type, such as "BulletLaser", and
        // every bullet gets a hit effect prefab named Hit. The component is returned, so callers
        // set more fields and use its gameObject as the prefab to spawn or fire.
        T bullet = Host.Prefab(typeof(T).Name).AddComponent<T>();
        bullet.damage = damage;
        bullet.hitEffectPrefab = Host.Prefab("Hit");
        return bullet;
    }

    // A hitscan bullet, drawn by its line.
    static T Beam<T>(float damage, float range) where T : Bullet
    {
        T bullet = Prefab<T>(damage);
        bullet.gameObject.AddComponent<LineRenderer>();
        // shootDistance is the beam's reach; in the tests, units beyond it keep full health.
        bullet.shootDistance = range;
        return bullet;
    }

    // A gun on the owner, aimed along dir, fired once as a start and stop in one frame.
    static Shooter Fire(Component bullet, GameObject owner, Vector3 dir)
    {
        // The gun stays inactive while its rotation and bulletPrefab are set, so the Shooter is
        // enabled with both in place. The returned Shooter can be fired again with StartFire and
        // StopFire, as the healing and force field tests do.
        GameObject gun = MatchSetup.Child(owner, "Gun");
        gun.SetActive(false);
        gun.transform.rotation = Quaternion.LookRotation(dir);
        Shooter shooter = gun.AddComponent<Shooter>();
        shooter.bulletPrefab = bullet.gameObject;
        gun.SetActive(true);
        // A start and stop in the same frame is expected to let out one shot, which the single-hit
        // damage checks rely on.
        shooter.StartFire();
        shooter.StopFire();
        return shooter;
    }

    // ---- weapons ----

    // The player spawned by the match: a rifle (primary), shrapnel (energy) and a laser (explosive
    // slot), the drone of button 1 and the ability of button 2, a burst of its own laser.
    static GameObject Match()
    {
        // Builds a tank prefab rather than a live unit: it becomes the spawner's only model, and
        // callers work on the player the spawner makes from it, not on this object.
        GameObject player = Host.Prefab("Tank");
        player.layer = 11;
        player.AddComponent<SphereCollider>().radius = 1f;
        player.AddComponent<CharacterStats>().maxHealth = 100f;
        player.AddComponent<NetworkAgent>();
        player.AddComponent<ComponentFinder>().battlePlatform = player.transform;
        WeaponManager weaponManager = player.AddComponent<WeaponManager>();
        player.AddComponent<PerksManager>();
        player.AddComponent<PlayerController>();
        BulletShrapnel shrapnel = Prefab<BulletShrapnel>(10f);
        // The shrapnel is a travelling shot, so it gets a trigger collider, a speed and a range
        // instead of a line.
        shrapnel.gameObject.AddComponent<SphereCollider>().isTrigger = true;
        shrapnel.bulletSpeed = 30f;
        shrapnel.shootDistance = 30f;
        BulletLaser laser = Beam<BulletLaser>(30f, 30f);
        BulletRifle rifle = Beam<BulletRifle>(10f, 30f);
        // Slot order rifle, shrapnel, laser makes Weapon_0 the rifle and Weapon_2 the laser. Each
        // slot fires at most once per 0.5 s, which sets the shot times in the first test.
        weaponManager.weapons = new Shooter[3];
        Component[] bullets = { rifle, shrapnel, laser };
        for (int i = 0; i < 3; i++)
        {
            weaponManager.weapons[i] = MatchSetup.Add<Shooter>(player, "Weapon_" + i);
            weaponManager.weapons[i].bulletPrefab = bullets[i].gameObject;
            weaponManager.weapons[i].cooldownTime = 0.5f;
        }
        GameObject special = MatchSetup.Child(player, "Special_2");
        // The burst holds 2 charges with a 3 s regular and a 10 s regen cooldown; it charges for
        // 0.1 s and then shoots for 0.6 s from its own Gun, a 20 damage laser with a 0.25 s
        // cooldown, so its shots fall at 0.1 and 0.35 s.
        ShooterSpecialBullet burst = special.AddComponent<ShooterSpecialBullet>();
        burst.startAmmo = 2;
        burst.regularCooldownTime = 3f;
        burst.regenCooldownTime = 10f;
        burst.prewarmTime = 0.1f;
        burst.shootingTime = 0.6f;
        Shooter burstGun = MatchSetup.Add<Shooter>(special, "Gun");
        burstGun.bulletPrefab = Beam<BulletLaser>(20f, 30f).gameObject;
        burstGun.cooldownTime = 0.25f;
        burstGun.specialWeapon = true;
        // The drone is built on team 0 and registered under the resource name Drone. The
        // launcher's BarrelEnd sits 3 units behind Special_1, which is where the special button
        // test finds the spawned drone, at (0, 0, -3).
        GameObject drone = MatchSetup.Character("Drone", 0, 50f);
        drone.AddComponent<Ai>();
        Host.RegisterResource("Drone", drone);
        GameObject droneSpecial = MatchSetup.Child(player, "Special_1");
        MatchSetup.Child(droneSpecial, "BarrelEnd", new Vector3(0, 0, -3));
        ShooterSpecialDrone droneLauncher = droneSpecial.AddComponent<ShooterSpecialDrone>();
        droneLauncher.spawnPrefab = drone;
        droneLauncher.startAmmo = 1;

        // Scene objects created before the spawner is enabled; the experience visualizer gets a
        // one-element rankSprites array.
        new GameObject("ExperienceVisualizer").AddComponent<ExperienceVisualizer>().rankSprites = new Sprite[1];
        new GameObject("CrystalsManager").AddComponent<CrystalsManager>();
        new GameObject("PlayerSpawnPosPVE");
        GameObject director = Host.Prefab("Director");
        director.AddComponent<Director>();
        // The spawner is configured while inactive: PVE is forced, the Director object is its
        // director and the tank is its model. Three frames after enabling, OwnerPlayer is expected
        // to hold the player made from that model.
        GameObject spawnerGo = new GameObject("PlayerSpawner");
        spawnerGo.SetActive(false);
        PlayerSpawner spawner = spawnerGo.AddComponent<PlayerSpawner>();
        spawner.forcedGameMode = "PVE";
        spawner.directorPVE = director;
        spawner.models = new[] { player };
        spawner.playerModel = 1;
        spawnerGo.SetActive(true);
        Host.Frames(3);
        return spawner.OwnerPlayer;
    }

    [Fact]
    public void SlotButtonChangesTheWeaponAndFireShootsTheEnemy()
    {
        GameObject player = Match();
        GameObject enemy = Unit(1, new Vector3(0, 0, 10), 200f);
        ButtonsListener hud = new GameObject("HUD").AddComponent<ButtonsListener>();
        Host.Frames(3);

        // Held fire from the HUD starts the active rifle; its single 10 damage shot in 0.2 s takes
        // the enemy from 200 to 190.
        hud.PlayerWeaponFireAuto(true);
        Host.Run(0.2f);
        Assert.Equal(190f, Health(enemy), 3);

        // The held fire goes on with the new gun, once per cooldown: shots at 0, 0.5 and 1 s.
        hud.PlayerWeaponChange(3);
        Assert.False(player.transform.Find("Weapon_0").gameObject.activeSelf);
        Assert.True(player.transform.Find("Weapon_2").gameObject.activeSelf);
        Host.Run(1.2f);
        // Three laser shots of 30 take the enemy from 190 to 100; the extra second after fire is
        // released checks that no further shot lands.
        hud.PlayerWeaponFireAuto(false);
        Host.Run(1f);
        Assert.Equal(100f, Health(enemy), 3);
    }

    [Fact]
    public void GunRunsOutOfAmmoUntilTheAmmoBonus()
    {
        GameObject me = Unit(0, Vector3.zero);
        GameObject enemy = Unit(1, new Vector3(0, 0, 10));
        // The unit is switched off while the WeaponManager and its three slots are added, so the
        // manager wakes with its weapons set.
        me.SetActive(false);
        WeaponManager weaponManager = me.AddComponent<WeaponManager>();
        weaponManager.weapons = new Shooter[3];
        for (int i = 0; i < 3; i++)
        {
            weaponManager.weapons[i] = MatchSetup.Add<Shooter>(me, "Weapon_" + i);
            weaponManager.weapons[i].bulletPrefab = Beam<BulletLaser>(20f, 30f).gameObject;
            weaponManager.weapons[i].cooldownTime = 0.3f;
        }
        // Only the third slot is limited, to two rounds.
        weaponManager.weapons[2].maxAmmo = 2;
        me.SetActive(true);
        Host.Frames(3);

        // WeaponType.Explosive, cast to int, selects slot 2, the one with two rounds. In 1.5 s the
        // 0.3 s cooldown would allow about five shots, yet only two shots of 20 land: 100 to 60.
        weaponManager.WeaponChange((int)WeaponManager.WeaponType.Explosive);
        weaponManager.StartFire(true);
        Host.Run(1.5f);
        Assert.Equal(60f, Health(enemy), 3);
        // With fire still held, the bonus is expected to refill the slot, and two more shots land:
        // 60 to 20.
        weaponManager.RecieveAmmoBonus(WeaponManager.WeaponType.Explosive, true);
        Host.Run(1.5f);
        Assert.Equal(20f, Health(enemy), 3);
    }

    [Fact]
    public void LaserFallsOffPastSixtyPercentAndRailgunPierces()
    {
        GameObject me = Unit(0, Vector3.zero);
        GameObject near = Unit(1, new Vector3(0, 0, 5));
        GameObject far = Unit(1, new Vector3(0, 0, 9));
        Host.Frames(3);

        // The 5 unit range leaves the far unit at z 9 out of reach, so only the falloff on the
        // near unit is tested.
        BulletLaser laser = Beam<BulletLaser>(40f, 5f);
        laser.reduceDamageWithDistance = true;
        Fire(laser, me, Vector3.forward);
        Host.Frames(2);
        // The beam stops at the near unit's surface, 4 of its 5 units of range: (1 - 0.8) / 0.4.
        Assert.Equal(80f, Health(near), 3);
        // That falloff factor is 0.5, so the 40 damage lands as 20, leaving 80; the far unit keeps
        // 100.
        Assert.Equal(100f, Health(far));

        BulletRailgun railgun = Beam<BulletRailgun>(30f, 50f);
        // With up to three hits and a range of 50 the railgun passes through both units in line:
        // each loses 30, near 80 to 50 and far 100 to 70.
        railgun.maxHitCount = 3;
        Fire(railgun, me, Vector3.forward);
        Host.Frames(4);
        Assert.Equal(50f, Health(near), 3);
        Assert.Equal(70f, Health(far), 3);

        // Shot back from z 20 the nearer unit is the one made last: a cap of one hit takes it and
        // stops the beam at it.
        BulletRailgun back = railgun.gameObject.Spawn(new Vector3(0, 0, 20), Quaternion.LookRotation(-Vector3.forward)).GetComponent<BulletRailgun>();
        back.maxHitCount = 1;
        Host.Frames(4);
        Assert.Equal(50f, Health(near), 3);
        Assert.Equal(40f, Health(far), 3);
        // The far unit's surface facing z 20 is at z 10, so the line ending there shows the beam
        // stopped at its one hit; far drops 70 to 40 and near keeps 50.
        Assert.Equal(new Vector3(0, 0, 10), back.GetComponent<LineRenderer>().GetPosition(1));
    }

    [Fact]
    public void ExplosionSplashFallsOffAndSparesItsTeam()
    {
        GameObject ally = Unit(0, new Vector3(0, 0, 1));
        GameObject centre = Unit(1, Vector3.zero, 200f);
        GameObject side = Unit(1, new Vector3(2, 0, 0));
        GameObject outside = Unit(1, new Vector3(9, 0, 0));
        Host.Frames(3);

        BulletExplosion explosion = Prefab<BulletExplosion>(100f);
        explosion.explosionRadius = 4f;
        // SetBullet receives 0, the same number as the ally's team, and the ally is expected to
        // take nothing from the blast.
        explosion.gameObject.Spawn(Vector3.zero, Quaternion.identity).GetComponent<Bullet>().SetBullet(0, -999f);
        Host.Frames(2);

        // The splash falls off linearly over the 4 unit radius: the centre unit at distance 0
        // takes the full 100 (200 to 100), the side unit at 2 takes 100 × (1 − 2/4) = 50, and the
        // unit at 9 is outside the radius.
        Assert.Equal(100f, Health(centre), 3);
        Assert.Equal(50f, Health(side), 3);
        Assert.Equal(100f, Health(outside));
        Assert.Equal(100f, Health(ally));
    }

    [Fact]
    public void KamikazeDestroysItsOwnUnit()
    {
        GameObject drone = Unit(1, Vector3.zero);
        Host.Frames(3);
        BulletKamikadze kamikaze = Prefab<BulletKamikadze>(0f);
        // Spawned onto the drone's transform, the kamikaze is expected to have destroyed the drone
        // within two frames; Unity's overloaded == reports a destroyed object as null.
        kamikaze.Spawn(drone.transform);
        Host.Frames(2);
        Assert.True(drone == null);
    }

    [Fact]
    public void HomingNapalmMissileTurnsOntoTheEnemyAndKeepsBurning()
    {
        GameObject me = Unit(0, Vector3.zero);
        // A straight shot along +z would pass 6 units to the side of this radius 1 unit, so any
        // damage shows that the missile turned onto it.
        GameObject enemy = Unit(1, new Vector3(6, 0, 12), 500f);
        Host.Frames(3);

        BulletNapalmMissile missile = Prefab<BulletNapalmMissile>(50f);
        missile.gameObject.AddComponent<SphereCollider>().isTrigger = true;
        missile.bulletSpeed = 15f;
        missile.shootDistance = 40f;
        missile.homingSensitivity = 6f;
        missile.explosionRadius = 3f;
        missile.destroyWithDelay = true;
        missile.maxBurnTime = 2f;
        missile.burnEverySec = 0.5f;
        Fire(missile, me, Vector3.forward);

        float health = 500f;
        // Steps up to 120 frames until the first hit lands, keeping that health as the start point
        // for the burn check.
        for (int i = 0; i < 120 && health == 500f; i++)
        {
            Host.Frame();
            health = Health(enemy);
        }
        Assert.True(health < 500f);
        // With burn ticks every 0.5 s for up to 2 s, the next 2 s must take more than 20 off; the
        // shooter at the origin keeps full health.
        Host.Run(2f);
        Assert.True(Health(enemy) < health - 20f);
        Assert.Equal(100f, Health(me));
    }

    [Fact]
    public void ShrapnelPassesItsTeamAndStopsAtTheEnemy()
    {
        GameObject me = Unit(0, Vector3.zero);
        GameObject ally = Unit(0, new Vector3(0, 0, 4));
        GameObject enemy = Unit(1, new Vector3(0, 0, 9));
        GameObject behind = Unit(1, new Vector3(0, 0, 13));
        Host.Frames(3);

        BulletShrapnel shrapnel = Prefab<BulletShrapnel>(25f);
        shrapnel.gameObject.AddComponent<SphereCollider>().isTrigger = true;
        shrapnel.bulletSpeed = 20f;
        shrapnel.shootDistance = 20f;
        // Speed 20 and range 20 give one second of flight. It passes the team 0 ally at z 4, deals
        // 25 to the enemy at z 9 (100 to 75) and stops there, so the unit at z 13 behind keeps
        // 100.
        Fire(shrapnel, me, Vector3.forward);
        Host.Run(1.5f);

        Assert.Equal(100f, Health(ally));
        Assert.Equal(75f, Health(enemy), 3);
        Assert.Equal(100f, Health(behind));
    }

    [Fact]
    public void SmartBulletTurnsOntoTheNearestEnemy()
    {
        GameObject me = Unit(0, Vector3.zero);
        // At (5, 0, 8) the enemy is off the straight line from the gun, so a hit needs the bullet
        // to turn.
        GameObject enemy = Unit(1, new Vector3(5, 0, 8));
        Host.Frames(3);

        BulletSmart smart = Prefab<BulletSmart>(25f);
        smart.gameObject.AddComponent<SphereCollider>().isTrigger = true;
        smart.bulletSpeed = 10f;
        smart.shootDistance = 20f;
        smart.homingSensitivity = 5f;
        Fire(smart, me, Vector3.forward);
        // At 10 units a second, 2 s is enough to cover the sqrt(5² + 8²), about 9.4 units, plus
        // the turn; one hit of 25 leaves 75.
        Host.Run(2f);
        Assert.Equal(75f, Health(enemy), 3);
    }

    // The blades grow around their owner, hit each enemy that comes in once, then fold back.
    [Fact]
    public void BladesCutEnemiesAroundTheirOwner()
    {
        GameObject me = Unit(0, Vector3.zero);
        GameObject ally = Unit(0, new Vector3(-2.5f, 0, 0));
        GameObject enemy = Unit(1, new Vector3(2.5f, 0, 0));
        // The blades hang under a WeaponPlatform child of the owner; the last check expects them
        // back under this holder after they fold.
        GameObject holder = MatchSetup.Child(me, "WeaponPlatform");
        GameObject blades = MatchSetup.Child(holder, "Blades");
        blades.SetActive(false);
        // A trigger radius of 2 reaches the enemy at x 2.5 through its radius 1 collider; the ally
        // at the same distance on the other side is on the owner's team.
        blades.AddComponent<SphereCollider>().isTrigger = true;
        blades.GetComponent<SphereCollider>().radius = 2f;
        BulletBlades cut = blades.AddComponent<BulletBlades>();
        cut.damage = 30f;
        cut.totalDamageTime = 1f;
        Host.Frames(3);

        // Enabling the blades starts them. Within the 1 s totalDamageTime the enemy is cut once
        // for 30, leaving 70, and a further 1.5 s later the blades are expected switched off.
        blades.SetActive(true);
        Host.Run(1f);
        Assert.Equal(70f, Health(enemy), 3);
        Assert.Equal(100f, Health(ally));
        Host.Run(1.5f);
        Assert.False(blades.activeSelf);
        Assert.Same(holder.transform, blades.transform.parent);
    }

    [Fact]
    public void ShockWaveWeakensWithDistanceAndPiercesEnemies()
    {
        GameObject me = Unit(0, Vector3.zero);
        GameObject near = Unit(1, new Vector3(0, 0, 4), 300f);
        GameObject far = Unit(1, new Vector3(0, 0, 10), 300f);
        Host.Frames(3);

        // Only the relation between the two losses is checked: the far unit loses more than 50 but
        // less than the near one, which loses under 200; both start at 300, so neither dies.
        BulletShockWave wave = Prefab<BulletShockWave>(0f);
        wave.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        wave.bulletSpeed = 10f;
        wave.shootDistance = 12f;
        Fire(wave, me, Vector3.forward);
        Host.Run(2f);

        float nearDamage = 300f - Health(near), farDamage = 300f - Health(far);
        Assert.True(farDamage > 50f && farDamage < nearDamage && nearDamage < 200f, nearDamage + " " + farDamage);
    }

    [Fact]
    public void MineWaitsForAnEnemyThenBlasts()
    {
        GameObject me = Unit(0, Vector3.zero);
        GameObject ally = Unit(0, new Vector3(0, 0, 20));
        GameObject enemy = Unit(1, new Vector3(0, 0, -20));
        Host.Frames(3);

        BulletMine mine = Prefab<BulletMine>(60f);
        mine.gameObject.AddComponent<SphereCollider>().isTrigger = true;
        mine.gameObject.AddComponent<UnityEngine.AI.NavMeshAgent>();
        mine.explosionRadius = 3f;
        mine.mineBody = MatchSetup.Child(mine.gameObject, "Body").transform;
        mine.jumpEffect = MatchSetup.Child(mine.gameObject, "Jump");
        // The mine is fired from the origin, then its owner moves to z 30, out of the way of the
        // units brought near it later.
        Fire(mine, me, Vector3.forward);
        me.transform.position = new Vector3(0, 0, 30);
        Host.Run(1f);

        // A team 0 ally standing on the mine for a second does not set it off.
        ally.transform.position = Vector3.zero;
        Host.Run(1f);
        Assert.Equal(100f, Health(ally));

        ally.transform.position = new Vector3(0, 0, 20);
        // An enemy 1.2 from the origin is untouched three frames later; after a second the blast
        // has dealt 60 × (1 − 1.2/3) = 36, leaving 64.
        enemy.transform.position = new Vector3(1.2f, 0, 0);
        Host.Frames(3);
        Assert.Equal(100f, Health(enemy));
        Host.Run(1f);
        Assert.Equal(100f - 60f * (1f - 1.2f / 3f), Health(enemy), 3);
    }

    // The tracer of a strike is the spawned copy: it stops one unit above the ground, not at the
    // prefab's 30.
    [Fact]
    public void MortarMarksTheSpotThenStrikesAndItsTracerStopsAtTheGround()
    {
        GameObject me = Unit(0, new Vector3(0, 0, -20));
        GameObject hit = Unit(1, Vector3.zero, 200f);
        GameObject side = Unit(1, new Vector3(3, 0, 0));
        Host.Frames(3);

        BulletMortar mortar = Prefab<BulletMortar>(100f);
        mortar.maxLifeTime = 1f;
        mortar.explosionRadius = 5f;
        // hitPlace and the Image marker are children of the shell; the tracer is the Tracer
        // helper's prefab.
        mortar.hitPlace = MatchSetup.Child(mortar.gameObject, "HitPlace").transform;
        mortar.targetingSystem = MatchSetup.Add<Image>(mortar.gameObject, "Marker").transform;
        mortar.fakeBullet = Tracer();
        GameObject mortarPrefab = mortar.gameObject;
        // From here mortar refers to the spawned copy, while mortarPrefab keeps the prefab for the
        // reuse check at the end.
        mortar = mortar.gameObject.Spawn(Vector3.zero, Quaternion.identity).GetComponent<BulletMortar>();
        mortar.SetBullet(0, -999f);
        Host.Frames(2);
        // Two frames after spawning, the marker's Image is expected in exactly this colour, half
        // transparent.
        Assert.Equal(new Color(0, 255, 0, 0.5f), mortar.targetingSystem.GetComponent<Image>().color);

        Host.Run(1.1f);
        // By 1.1 s, past the 1 s maxLifeTime, the strike has landed: the unit under the marker, on
        // 200, takes the full 100. The side unit at x 3 is sqrt(3² + 1²) = sqrt(10), about 3.16,
        // from the landing point, so it loses 100 × (1 − 3.16/5), about 36.8.
        Assert.Equal(100f, Health(hit), 3);
        // The shell lands on top of the unit below the marker, a unit above the ground.
        Assert.Equal(100f - 100f * (1f - (float)System.Math.Sqrt(10) / 5f), Health(side), 3);
        Host.Run(1f);
        // FindObjectOfType returns the one tracer in the scene; its shell child is expected
        // between 17 and 19.5 along its local z.
        Transform tracer = Object.FindObjectOfType<FakeFastBullet>().fakeBullet;
        Assert.InRange(tracer.localPosition.z, 17f, 19.5f);

        // Used again where its ray meets nothing, it spares the unit that it struck before.
        Assert.Same(mortar, mortarPrefab.Spawn(new Vector3(0, 0, 30), Quaternion.identity).GetComponent<BulletMortar>());
        // The reused shell at z 30 leaves the unit at 100, the health it had after the first
        // strike.
        Host.Run(1.2f);
        Assert.Equal(100f, Health(hit), 3);
    }

    // A sight reaches one unit past what it points at, or 30 units into the open; switching the
    // sights off leaves the beams thin and still.
    [Fact]
    public void LaserSightReachesPastWhatItAimsAtUntilSwitchedOff()
    {
        GameObject gun = new GameObject("Gun");
        LineRenderer line = MatchSetup.Add<LineRenderer>(gun, "Sight");
        LaserSight sight = line.gameObject.AddComponent<LaserSight>();
        gun.AddComponent<DisableLaserSights>();
        Host.Frame();
        Assert.Equal(new Vector3(0, 0, 30), line.GetPosition(1));

        GameObject wall = new GameObject("Wall");
        wall.transform.position = new Vector3(0, 0, 10);
        // The wall's front face is at z 9.5 (centre 10, depth 1), so the end one unit past it is z
        // 10.5.
        wall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 1);
        Host.Frame();
        Assert.Equal(new Vector3(0, 0, 10.5f), line.GetPosition(1));

        // Once DisableLS has run, the sight stops updating: its end stays at 10.5 after the wall
        // is gone, and its width is set to 0.075.
        gun.GetComponent<DisableLaserSights>().DisableLS();
        wall.SetActive(false);
        Host.Frame();
        Assert.False(sight.enabled);
        Assert.Equal(0.075f, line.startWidth);
        Assert.Equal(new Vector3(0, 0, 10.5f), line.GetPosition(1));
    }

    // An older bullet's prefab: its line and its own script.
    static T OldBullet<T>(string name) where T : Component
    {
        // The line is added before the bullet script, on a prefab named by the caller.
        GameObject prefab = Host.Prefab(name);
        prefab.AddComponent<LineRenderer>();
        return prefab.AddComponent<T>();
    }

    static GameObject Tracer()
    {
        // A tracer prefab whose FakeFastBullet moves at 60, with a TrailRenderer child as its
        // visible shell; the strike tests read that child's local z.
        GameObject tracer = Host.Prefab("Tracer");
        FakeFastBullet fake = tracer.AddComponent<FakeFastBullet>();
        fake.fakeBuletSpeed = 60f;
        fake.fakeBullet = MatchSetup.Add<TrailRenderer>(tracer, "Shell").transform;
        return tracer;
    }

    [Fact]
    public void ArtilleryShellsFallOnEachPositionInTurn()
    {
        GameObject first = Unit(1, new Vector3(0, 0, 10));
        GameObject second = Unit(1, new Vector3(0, 0, 20));
        Host.Frames(3);

        BulletArtStrike strike = Prefab<BulletArtStrike>(40f);
        strike.timeBetweenHits = 0.5f;
        strike.fakeBullet = Tracer();
        // The third shell falls on empty ground at z 30, clear of both units.
        strike.hitPositions = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            // Three positions under the strike prefab, at z 10, 20 and 30.
            strike.hitPositions[i] = MatchSetup.Child(strike.gameObject, "Pos", new Vector3(0, 0, 10 * (i + 1))).transform;
        }
        strike.gameObject.Spawn(Vector3.zero, Quaternion.identity).GetComponent<Bullet>().SetBullet(0, -999f);

        // With 0.5 s between hits, by 0.6 s the first position has been struck, 40 off the unit at
        // z 10, while the unit at z 20 is untouched until the next half second.
        Host.Run(0.6f);
        Assert.Equal(60f, Health(first), 3);
        Assert.Equal(100f, Health(second));
        Host.Run(0.5f);
        Assert.Equal(60f, Health(second), 3);
        Host.Run(1f);
        Assert.Equal(60f, Health(second), 3);
        // Three tracers exist, one for each shell, and each is checked for the same travel along
        // its local z.
        Assert.Equal(3, Object.FindObjectsOfType<FakeFastBullet>().Length);
        foreach (FakeFastBullet fake in Object.FindObjectsOfType<FakeFastBullet>())
        {
            Assert.InRange(fake.fakeBullet.localPosition.z, 17f, 19.5f);
        }
    }

    [Fact]
    public void AirStrikeHitsAroundItselfAsItFliesOver()
    {
        // A 100 by 1 by 100 box on layer 8, its top face at y 0.
        GameObject ground = new GameObject("Ground");
        ground.layer = 8;
        ground.transform.position = new Vector3(0, -0.5f, 0);
        ground.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
        GameObject ally = Unit(0, new Vector3(0, 0, 5));
        GameObject first = Unit(1, new Vector3(2, 0, 5));
        GameObject second = Unit(1, new Vector3(0, 0, 10));
        Host.Frames(3);

        BulletAirStrike strike = Prefab<BulletAirStrike>(30f);
        strike.bulletSpeed = 10f;
        strike.maxLifeTime = 1.2f;
        strike.fakeBullet = Tracer();
        // Upper is 20 units up and turned 90 degrees about x, so its forward points down.
        GameObject upper = MatchSetup.Child(strike.gameObject, "Upper", new Vector3(0, 20, 0));
        upper.transform.rotation = Quaternion.Euler(90, 0, 0);
        strike.upperHitPositions = new[] { upper.transform };
        strike.hitPositions = new[] { MatchSetup.Child(strike.gameObject, "Pos").transform };
        strike.gameObject.Spawn(Vector3.zero, Quaternion.identity).GetComponent<Bullet>().SetBullet(0, -999f);

        // The checks are timed for speed 10: the unit at z 5 has lost 30 by 0.75 s, while the unit
        // at z 10 is hit only by 1.25 s, and no unit is hit twice.
        Host.Run(0.75f);
        Assert.Equal(70f, Health(first), 3);
        Assert.Equal(100f, Health(second));
        Host.Run(0.5f);
        Assert.Equal(70f, Health(second), 3);
        Assert.Equal(70f, Health(first), 3);
        // The ally at (0, 0, 5) stands beside the first enemy but is on the shooter's team 0.
        Assert.Equal(100f, Health(ally));
        Host.Run(0.5f);
        // Two tracers remain by 1.75 s.
        Assert.Equal(2, Object.FindObjectsOfType<FakeFastBullet>().Length);
        foreach (FakeFastBullet fake in Object.FindObjectsOfType<FakeFastBullet>())
        {
            Assert.InRange(fake.fakeBullet.localPosition.z, 17f, 19.5f);
        }
    }

    // The old bullets deal their damage by their own type: lightning is energy, the rifle ballistic.
    // The rifle looks only at layers 0 and 8, so it shoots through a pane on another layer.
    [Fact]
    public void OldBulletsDamageByTheirType()
    {
        GameObject target = Unit(0, new Vector3(0, 0, 5));
        // Layer 0 is one of the layers the older rifle looks at, so the rifle finds the target
        // through the pane on layer 11.
        target.layer = 0;
        GameObject pane = new GameObject("Pane");
        pane.layer = 11;
        pane.transform.position = new Vector3(0, 0, 2.5f);
        pane.AddComponent<BoxCollider>().size = new Vector3(4, 4, 0.2f);
        Host.Frames(3);
        // aEn is set after the start-up frames. The rifle's 20 then lands whole (100 to 80), while
        // the lightning's 20 lands as 10 (80 to 70).
        target.GetComponent<CharacterStats>().aEn = 0.5f;

        RifleBullet rifleBullet = OldBullet<RifleBullet>("RifleBullet");
        rifleBullet.damage = 20f;
        rifleBullet.hitEffectPrefab = Host.Prefab("Hit");
        rifleBullet.gameObject.Spawn(Vector3.zero, Quaternion.identity);
        Host.Frames(2);
        Assert.Equal(80f, Health(target), 3);
        // The pane is switched off before the lightning, so only the rifle's shot is checked
        // against it.
        pane.SetActive(false);

        Lightning lightning = OldBullet<Lightning>("Lightning");
        lightning.damage = 20f;
        lightning.maxHitDistance = 30f;
        lightning.hitEffectPrefab = Host.Prefab("Hit");
        lightning.gameObject.Spawn(Vector3.zero, Quaternion.identity);
        Host.Frames(2);
        Assert.Equal(70f, Health(target), 3);
    }

    // The older rocket splashes each unit it can see from where it bursts, less with distance; a
    // wall (layer 8) shields what stands behind it, a pane on a layer it does not look at (11) does
    // not. The older plasma ball stops at a ForceField shield.
    [Fact]
    public void OldRocketSplashesWhatItSeesAndPlasmaBallStopsAtAShield()
    {
        GameObject hit = Unit(1, new Vector3(0, 0, 10));
        GameObject side = Unit(1, new Vector3(3, 0, 8));
        GameObject hidden = Unit(1, new Vector3(-3, 0, 8));
        hit.layer = side.layer = hidden.layer = 0;
        GameObject wall = new GameObject("Wall");
        wall.layer = 8;
        wall.transform.position = new Vector3(-1.6f, 0, 8);
        wall.AddComponent<BoxCollider>().size = new Vector3(0.2f, 4, 4);
        // The pane is a copy of the wall at x 1.6, moved to layer 11, between the origin and the
        // side unit.
        GameObject pane = Object.Instantiate(wall, new Vector3(1.6f, 0, 8), Quaternion.identity);
        pane.layer = 11;
        Host.Frames(3);

        GameObject rocket = Host.Prefab("Rocket");
        rocket.AddComponent<SphereCollider>().isTrigger = true;
        Rocket rocketShell = rocket.AddComponent<Rocket>();
        rocketShell.explosionEffect = Host.Prefab("Blast");
        rocketShell.shellSpeed = 10f;
        rocketShell.damage = 100f;
        rocketShell.explosionRadius = 5f;
        rocket.Spawn(Vector3.zero, Quaternion.identity);
        // By 1.5 s at 10 units a second the rocket has burst. The hit unit is 1.2 from the burst
        // point, losing 100 × (1 − 1.2/5) = 76 and leaving 24.
        Host.Run(1.5f);
        // It touches the unit at z 8.6 and bursts a step later, at 8.8.
        Assert.Equal(100f - 100f * (1f - 1.2f / 5f), Health(hit), 3);
        // The side unit at (3, 0, 8) is sqrt(3² + 0.8²) = sqrt(9.64), about 3.10, from the burst
        // at z 8.8, so it loses about 38; the hidden unit at x -3 keeps 100 behind the wall.
        Assert.Equal(100f - 100f * (1f - (float)System.Math.Sqrt(9.64) / 5f), Health(side), 3);
        Assert.Equal(100f, Health(hidden));

        GameObject ball = Host.Prefab("PlasmaBall");
        ball.AddComponent<SphereCollider>().isTrigger = true;
        SlowBullet plasma = ball.AddComponent<SlowBullet>();
        plasma.hitEffectPrefab = Host.Prefab("Hit");
        plasma.shellSpeed = 10f;
        plasma.shootDistance = 20f;
        plasma.damage = 20f;
        GameObject shield = MatchSetup.Child(side, "Shield");
        shield.tag = "ForceField";
        shield.AddComponent<SphereCollider>().radius = 2f;
        float health = Health(side);
        // On the first pass the ForceField-tagged sphere around the side unit stops the ball and
        // health is unchanged; the shield is then switched off, and the second ball, aimed at the
        // unit's position, takes 20.
        for (int shot = 0; shot < 2; shot++)
        {
            ball.Spawn(Vector3.zero, Quaternion.LookRotation(side.transform.position));
            Host.Run(1.5f);
            Assert.Equal(health - 20f * shot, Health(side), 3);
            shield.SetActive(false);
        }
    }

    // The older homing missile turns onto the nearest unit tagged as its target and splashes only
    // such units; a laser beam across its way shoots it down.
    [Fact]
    public void OldHomingMissileSeeksItsTargetAndALaserBeamShootsItDown()
    {
        // The player is tagged Player and the bystander is not, so only the player should draw the
        // missile and take its splash.
        GameObject player = Unit(0, new Vector3(8, 0, 12));
        player.tag = "Player";
        GameObject bystander = Unit(1, new Vector3(10, 0, 14));
        Host.Frames(3);

        GameObject missile = Host.Prefab("Missile");
        missile.AddComponent<SphereCollider>().isTrigger = true;
        HomingMissle homing = missile.AddComponent<HomingMissle>();
        homing.explosionEffect = Host.Prefab("Blast");
        homing.maxLifeTime = 5f;
        homing.timeBeforeLock = 0.2f;
        homing.homingSensitivity = 4f;
        homing.shellSpeed = 10f;
        homing.damage = 60f;
        homing.explosionRadius = 6f;
        homing.startHealth = 10f;
        missile.Spawn(Vector3.zero, Quaternion.identity);
        // The missile locks after 0.2 s and turns with sensitivity 4. A burst 1.5 from the
        // player's centre deals 60 × (1 − 1.5/6) = 45, giving the upper bound of 55; a burst at
        // the centre deals the full 60, giving the lower bound of 40.
        Host.Run(3f);
        // It bursts on touching the player, at most 1.5 from its centre.
        Assert.InRange(Health(player), 40f, 55f);
        Assert.Equal(100f, Health(bystander));

        LaserBeam laser = OldBullet<LaserBeam>("LaserBeam");
        laser.damage = 10f;
        laser.maxLifeTime = 2f;
        laser.hitEffectPrefab = Host.Prefab("Hit");
        float health = Health(player);
        // The second missile starts at (8, 0, -8). The laser from (4, 0, 0) runs along +x across
        // its way, its 10 damage meeting the missile's startHealth of 10, and the missile is
        // expected to stop within a unit of z 0 without reaching the player.
        GameObject second = missile.Spawn(new Vector3(8, 0, -8), Quaternion.identity);
        laser.gameObject.Spawn(new Vector3(4, 0, 0), Quaternion.LookRotation(Vector3.right));
        Host.Run(3f);
        Assert.Equal(health, Health(player));
        Assert.InRange(second.transform.position.z, -1f, 1f);

        // A reused missile that touches something in its first frame is not yet armed.
        GameObject third = missile.Spawn(player.transform.position, Quaternion.identity);
        Host.Frame(0.02f);
        Assert.False(third.activeSelf);
        Assert.Equal(health, Health(player));
    }

    // The older railgun's ray pierces the units on it; the older laser beam burns the first thing
    // it meets once every hetEverySeconds while it lasts, and nothing through a ForceField shield.
    [Fact]
    public void OldRailgunPiercesAndLaserBeamBurnsInTicks()
    {
        GameObject near = Unit(1, new Vector3(0, 0, 5));
        GameObject far = Unit(1, new Vector3(0, 0, 9));
        Host.Frames(3);

        RailgunBullet railgun = OldBullet<RailgunBullet>("Railgun");
        railgun.damage = 30f;
        railgun.maxHitCount = 3;
        railgun.hitEffectPrefab = Host.Prefab("Hit");
        // Both units in line lose 30, each left at 70.
        railgun.gameObject.Spawn(Vector3.zero, Quaternion.identity);
        Host.Frames(4);
        Assert.Equal(70f, Health(near), 3);
        Assert.Equal(70f, Health(far), 3);

        LaserBeam laser = OldBullet<LaserBeam>("LaserBeam");
        laser.damage = 10f;
        laser.hetEverySeconds = 0.3f;
        laser.hitEffectPrefab = Host.Prefab("Hit");
        // Over 1.5 s, with a tick every 0.3 s, the near unit, the first thing on the beam, loses
        // 40, four ticks of 10 (70 to 30), and the far unit none.
        laser.gameObject.Spawn(Vector3.zero, Quaternion.identity);
        Host.Run(1.5f);
        Assert.Equal(30f, Health(near), 3);
        Assert.Equal(70f, Health(far), 3);

        GameObject shield = MatchSetup.Child(near, "Shield");
        shield.tag = "ForceField";
        shield.AddComponent<SphereCollider>().radius = 2f;
        // With a ForceField-tagged sphere of radius 2 around the near unit, a second beam leaves
        // it at 30.
        laser.gameObject.Spawn(Vector3.zero, Quaternion.identity);
        Host.Run(1.5f);
        Assert.Equal(30f, Health(near), 3);

        // Shot back from z 20, the railgun's one hit goes to the nearer unit, not the first made.
        railgun.gameObject.Spawn(new Vector3(0, 0, 20), Quaternion.LookRotation(-Vector3.forward)).GetComponent<RailgunBullet>().maxHitCount = 2;
        Host.Frames(4);
        // Near keeps 30 while far drops from 70 to 40.
        Assert.Equal(30f, Health(near), 3);
        Assert.Equal(40f, Health(far), 3);
    }

    // The shots' looks play out on their own: a spent shell is kicked out to its right a frame after
    // it is thrown and goes back to the pool after its lifetime; a strike's fake rocket turns upward
    // and climbs ever faster until its lifetime ends; a burst's targeting mark grows to its size and
    // fills its ring over the burst's charge, then goes; a tracer whose fading trail this shot does
    // not show goes after its fade time without a fault.
    [Fact]
    public void ShellFakeRocketAndTargetingMarkPlayOutAndGo()
    {
        GameObject shell = Host.Prefab("Shell");
        // Gravity is off, so the shell's velocity shows only its kick.
        shell.AddComponent<Rigidbody>().useGravity = false;
        shell.AddComponent<ShellLifetime>().maxLifeTime = 1f;
        GameObject rocket = Host.Prefab("FakeRocket");
        rocket.AddComponent<FakeRocketFlyUp>().maxLifeTime = 2f;
        // The turret is inactive while the burst and its mark are set up, and the mark itself
        // starts switched off.
        GameObject turret = new GameObject("Special_1");
        turret.SetActive(false);
        ShooterSpecialBullet burst = turret.AddComponent<ShooterSpecialBullet>();
        burst.prewarmTime = 1f;
        burst.disableGeAfterPrewarm = true;
        burst.graphicsEffect = MatchSetup.Child(turret, "Mark");
        burst.graphicsEffect.SetActive(false);
        TargetingSystemEffect mark = burst.graphicsEffect.AddComponent<TargetingSystemEffect>();
        mark.expandTime = 0.5f;
        mark.targetSize = 4f;
        mark.indicator = MatchSetup.Add<Image>(mark.gameObject, "Ring");
        turret.SetActive(true);
        Host.Frame();

        // With forward along +x the shell's right is -z, so the kick shows as positive y and
        // negative z velocity.
        Rigidbody spent = shell.Spawn(Vector3.zero, Quaternion.LookRotation(Vector3.right)).GetComponent<Rigidbody>();
        Transform climbing = rocket.Spawn(Vector3.zero, Quaternion.identity).transform;
        // Shoot starts the 1 s charge. The mark grows over expandTime 0.5 to size 4, so at 0.25 s
        // its scale is 2, and its ring fills with the charge, 0.25 of the way.
        burst.Shoot();
        Host.Run(0.25f);
        Assert.InRange(spent.velocity.y, 0.16f, 0.24f);
        Assert.InRange(-spent.velocity.z, 0.16f, 0.24f);
        Assert.Equal(2f, mark.transform.localScale.x, 3);
        Assert.Equal(0.25f, mark.indicator.fillAmount, 3);
        // By 1.1 s the charge is over and, with disableGeAfterPrewarm, the mark is off near its
        // full size. The shell's 1 s lifetime is over too: spawning again hands back the same
        // pooled body with its velocity cleared.
        Host.Run(0.85f);
        Assert.False(mark.gameObject.activeSelf);
        Assert.InRange(mark.transform.localScale.x, 3.8f, 4f);
        Assert.False(spent.gameObject.activeSelf);
        Assert.Same(spent, shell.Spawn(Vector3.zero, Quaternion.identity).GetComponent<Rigidbody>());
        Assert.Equal(Vector3.zero, spent.velocity);
        // Speed 10 grows e-fold a second: about 10 (e^1.1 - 1) = 20 up by now, less the turn.
        Assert.True(climbing.forward.y > 0.99f);
        Assert.InRange(climbing.position.y, 18f, 20.5f);
        // The fake rocket's 2 s lifetime has ended by 2.1 s.
        Host.Run(1f);
        Assert.False(climbing.gameObject.activeSelf);

        FakeFastBullet tracer = Tracer().GetComponent<FakeFastBullet>();
        tracer.fadeTime = 0.5f;
        // trailChance 0 means this shot shows no trail. Standard error is captured while the
        // tracer plays out and restored before the checks, and nothing may have been written to
        // it.
        tracer.trailChance = 0f;
        System.IO.TextWriter errors = System.Console.Error;
        System.IO.StringWriter logged = new System.IO.StringWriter();
        System.Console.SetError(logged);
        GameObject traced = tracer.gameObject.Spawn(Vector3.zero, Quaternion.identity);
        Host.Run(1.5f);
        System.Console.SetError(errors);
        Assert.False(traced.activeSelf);
        Assert.Equal("", logged.ToString());
    }

    // ---- specials and fields ----

    [Fact]
    public void MeleeSpecialWithoutAWeaponIdSwingsTheFirstWeapon()
    {
        GameObject player = Unit(0, Vector3.zero);
        player.SetActive(false);
        player.AddComponent<MaterialManager>().renderers = new List<Transform>();
        Shooter gun = MatchSetup.Add<Shooter>(player, "Weapon_0");
        gun.bulletPrefab = Host.Prefab("Shell");
        // A single weapon in Weapon_0 whose bullet prefab is a bare Shell prefab.
        player.AddComponent<WeaponManager>().weapons = new[] { gun };
        player.AddComponent<PerksManager>();
        player.AddComponent<PlayerController>();
        GameObject special = MatchSetup.Child(player, "Special_2");
        ShooterSpecialMelee melee = special.AddComponent<ShooterSpecialMelee>();
        // The player's own transform is the connection point; the first melee weapon has an
        // Animator on its model and the second has none.
        melee.meleeWeaponConnectionPoint = player.transform;
        melee.shootersMelee = new[] { MeleeWeapon(), MeleeWeapon(false) };
        player.SetActive(true);
        GameObject ally = Unit(0, new Vector3(0, 0, -2));
        // The blow's capsule runs 3 units along its forward axis with radius 1.5, wide enough for
        // all three enemies at z 2 across x -1.5 to 1.5; the ally stands behind at z -2.
        GameObject[] enemies = { Unit(1, new Vector3(0, 0, 2)), Unit(1, new Vector3(1.5f, 0, 2)), Unit(1, new Vector3(-1.5f, 0, 2)) };
        Host.Frames(3);

        // The blow cuts all three enemies, its cap of three; past its damage cap (the ally counts
        // too) it halves, and the pooled blow of the next swing starts whole again.
        for (int swing = 1; swing <= 2; swing++)
        {
            // Shoot with no weapon id uses the first melee weapon; each swing takes 35 off every
            // enemy, leaving 65 and then 30.
            Assert.True(melee.Shoot());
            Host.Run(1.5f);
            foreach (GameObject enemy in enemies)
            {
                Assert.Equal(100f - 35f * swing, Health(enemy), 3);
            }
        }
        Assert.Equal(100f, Health(ally));

        // A weapon whose model has no animator of its own swings all the same, and kills them.
        Assert.True(melee.Shoot(1));
        Host.Run(1.5f);
        // The third blow's 35 exceeds the first enemy's remaining 30, so it is destroyed and reads
        // as null.
        Assert.True(enemies[0] == null);
    }

    [Fact]
    public void SpecialButtonFiresItsAbilityThenWaitsOutItsCooldown()
    {
        // The GameManager and the two special buttons exist before Match spawns the player.
        HudGameManager();
        SpecialButton(1);
        WeaponSpecialButtonHelper helper = SpecialButton(2);
        Match();
        GameObject enemy = Unit(1, new Vector3(0, 0, 10));
        ButtonsListener hud = new GameObject("HUD").AddComponent<ButtonsListener>();
        Host.Frames(3);
        // The button for special 2 shows the burst's startAmmo of 2.
        Assert.Equal("2", helper.ammoText.text);

        // After 0.1 s of charging the burst fires for 0.4 s: two shots of 20.
        hud.PlayerWeaponSpecialFire(2);
        Host.Run(1f);
        // Two shots of 20 take the enemy from 100 to 60; one charge is left, and a second into the
        // 3 s regular cooldown the cooldown image is more than half full.
        Assert.Equal(60f, Health(enemy), 3);
        Assert.Equal("1", helper.ammoText.text);
        Assert.True(helper.cooldownImage.fillAmount > 0.5f);

        // A press during the cooldown shows the error sign and deals nothing.
        hud.PlayerWeaponSpecialFire(2);
        Host.Frame();
        Assert.True(helper.errorSign.activeSelf);
        Host.Run(1f);
        Assert.Equal(60f, Health(enemy), 3);

        // By 3.5 s after the first burst the cooldown is over and its image is empty; the last
        // charge deals another 40 (60 to 20), and the ammo text shows a dash with none left.
        Host.Run(1.5f);
        Assert.Equal(0f, helper.cooldownImage.fillAmount);
        hud.PlayerWeaponSpecialFire(2);
        Host.Run(1f);
        Assert.Equal(20f, Health(enemy), 3);
        Assert.Equal("-", helper.ammoText.text);

        // Special 1 is the drone launcher with one charge; its drone appears at BarrelEnd, (0, 0,
        // -3), on team 0.
        hud.PlayerWeaponSpecialFire(1);
        Host.Frames(3);
        Ai companion = Object.FindObjectOfType<Ai>();
        Assert.Equal(new Vector3(0, 0, -3), companion.transform.position);
        Assert.Equal(0ul, companion.GetComponent<NetworkAgent>().TeamId);
    }

    // Bonus ammo in the middle of a burst ends only the cooldown: the burst still stops at its end.
    // An ability with no button takes bonus ammo in its cooldown too, and one that has only just
    // come, before it has found its player's agent, shows the bonus once it is bound.
    [Fact]
    public void BonusAmmoEndsASpecialsCooldownButNotItsBurst()
    {
        HudGameManager();
        WeaponSpecialButtonHelper helper = SpecialButton(2);
        WeaponSpecialButtonHelper third = SpecialButton(3);
        GameObject player = Match();
        GameObject enemy = Unit(1, new Vector3(0, 0, 10), 200f);
        ButtonsListener hud = new GameObject("HUD").AddComponent<ButtonsListener>();
        WeaponManager weapons = player.GetComponent<WeaponManager>();
        player.GetComponentInChildren<ShooterSpecialDrone>().regenCooldownTime = 5f;
        Host.Frames(3);

        // Shots of 20 at 0.1 and 0.35 s, the bonus at 0.3 s.
        hud.PlayerWeaponSpecialFire(2);
        Host.Run(0.3f);
        weapons.RecieveSpecialBonusAmmo(2, true);
        // The bonus brings the shown ammo back to 2 and empties the cooldown image, yet the burst
        // runs to its end: both shots land, 40 in all, 200 to 160, and no more.
        Assert.Equal("2", helper.ammoText.text);
        Assert.Equal(0f, helper.cooldownImage.fillAmount);
        Host.Run(1f);
        Assert.Equal(160f, Health(enemy), 3);

        // The launcher's only charge is spent, the bonus gives another at once, and a second press
        // sends a second drone.
        hud.PlayerWeaponSpecialFire(1);
        Host.Frame();
        weapons.RecieveSpecialBonusAmmo(1, true);
        hud.PlayerWeaponSpecialFire(1);
        Host.Frames(3);
        Assert.Equal(2, Object.FindObjectsOfType<Ai>().Length);

        // The bonus arrives in the same frame that the ability is added; three frames later button
        // 3 shows 1.
        MatchSetup.Child(player, "Special_3").AddComponent<ShooterSpecialBullet>();
        weapons.RecieveSpecialBonusAmmo(3, true);
        Host.Frames(3);
        Assert.Equal("1", third.ammoText.text);
    }

    // A healing hit shows its effect on the unit for the effect's time; a second hit while it shows
    // starts its time again, and then it goes back to the pool.
    [Fact]
    public void HealingHitShowsItsEffectARepeatHitProlongsItAndALaterOneShowsItAgain()
    {
        GameObject me = Unit(0, Vector3.zero);
        GameObject enemy = Unit(1, new Vector3(0, 0, 5));
        GameObject glow = Host.Prefab("HealGlow");
        glow.AddComponent<HitEffect>().maxLifeTime = 5f;
        // The glow's own lifetime is 5 s, longer than the laser's 1 s effect time, so the effect
        // time is what ends it.
        enemy.AddComponent<SpecialBulletEffectApplyer>().healingEffectPrefab = glow;
        Host.Frames(3);

        BulletLaser laser = Beam<BulletLaser>(0f, 20f);
        laser.specialEffect = Bullet.BulletSpecialEffect.Healing;
        laser.specialEffectTime = 1f;
        // A laser with 0 damage, so only the healing effect reaches the enemy.
        Shooter gun = Fire(laser, me, Vector3.forward);
        Host.Frames(2);
        HitEffect shown = enemy.GetComponentInChildren<HitEffect>();
        Assert.NotNull(shown);
        Host.Run(0.8f);
        // The second hit at 0.8 s restarts the 1 s time: the glow still shows at 1.6 s, which the
        // first hit alone would have passed at 1.0 s, and is gone by 2.0 s, after the restarted
        // end at 1.8 s.
        gun.StartFire();
        gun.StopFire();
        Host.Run(0.8f);
        Assert.True(shown.gameObject.activeSelf);
        Host.Run(0.4f);
        Assert.False(shown.gameObject.activeSelf);

        // A heal after the glow went back to its pool shows it again.
        gun.StartFire();
        gun.StopFire();
        Host.Frames(2);
        Assert.NotNull(enemy.GetComponentInChildren<HitEffect>());
    }

    // The drone special sends out its batch half a second apart beside the barrel, on its owner's
    // side, a drone for each ammo; once its owner has three drones it sends no more and shows the
    // error.
    [Fact]
    public void DroneSpecialSendsItsBatchButNoMoreThanThreeDrones()
    {
        // The level's spawner, for the drones to know their owner; its match is not started.
        MatchSetup.Spawner().enabled = false;
        HudGameManager();
        WeaponSpecialButtonHelper button = SpecialButton(1);
        GameObject drone = MatchSetup.Character("Drone", 1, 50f);
        drone.AddComponent<Ai>();
        Host.RegisterResource("Drone", drone);
        // The player is made on team 0 with no health bar prefab.
        GameObject player = MatchSetup.Character("Player", 0, 100f);
        player.GetComponent<CharacterStats>().healthBarPrefab = null;
        player.AddComponent<PerksManager>();
        player.AddComponent<PlayerController>();
        GameObject special = MatchSetup.Child(player, "Special_1");
        // BarrelEnd is 3 units ahead, where the first drone appears.
        MatchSetup.Child(special, "BarrelEnd", new Vector3(0, 0, 3));
        ShooterSpecialDrone launcher = special.AddComponent<ShooterSpecialDrone>();
        launcher.spawnPrefab = drone;
        launcher.startAmmo = 5;
        launcher.spawnCount = 2;
        launcher.regularCooldownTime = 1f;
        // The controls come from a copy of the player, which Instantiate copies along with its
        // Special_1 child and launcher.
        PlayerController controls = Object.Instantiate(player).GetComponent<PlayerController>();
        Host.Frames(3);

        // With spawnCount 2, the first drone appears in the next frame and the second half a
        // second later, one unit further along at z 4, on the owner's team 0 although the prefab
        // was made on team 1; two of the five charges are spent, so 3 is shown.
        controls.WeaponSpecialFire(1);
        Host.Frame();
        Assert.Single(Object.FindObjectsOfType<Ai>());
        Host.Run(0.6f);
        Ai[] drones = Object.FindObjectsOfType<Ai>();
        Assert.Equal(new Vector3(0, 0, 3), drones[0].transform.position);
        Assert.Equal(new Vector3(0, 0, 4), drones[1].transform.position);
        Assert.Equal(0ul, drones[1].GetComponent<NetworkAgent>().TeamId);
        Assert.Equal("3", button.ammoText.text);

        // After the 1 s cooldown a second press sends only one drone, which reaches the cap of
        // three: one charge is spent (2 shown), and the error sign shows for the drone that was
        // not sent.
        Host.Run(1f);
        controls.WeaponSpecialFire(1);
        Host.Run(0.6f);
        Assert.Equal(3, Object.FindObjectsOfType<Ai>().Length);
        Assert.Equal("2", button.ammoText.text);
        Assert.True(button.errorSign.activeSelf);
    }

    static void HudGameManager()
    {
        // A GameManager whose ScreenFlash sits on an Image child, built inactive so the manager
        // starts with screenFlash set.
        GameObject level = new GameObject("GameManager");
        level.SetActive(false);
        GameObject flash = MatchSetup.Child(level, "Flash");
        flash.AddComponent<Image>();
        level.AddComponent<GameManager>().screenFlash = flash.AddComponent<ScreenFlash>();
        level.SetActive(true);
    }

    static WeaponSpecialButtonHelper SpecialButton(int num)
    {
        // A HUD button named SpecialButton_ plus the special's number, with ammo text, a cooldown
        // image and a hidden error sign, which the tests read to see the special's state.
        GameObject button = new GameObject("SpecialButton_" + num);
        button.SetActive(false);
        WeaponSpecialButtonHelper helper = button.AddComponent<WeaponSpecialButtonHelper>();
        helper.ammoText = MatchSetup.Add<Text>(button, "Ammo");
        helper.cooldownImage = MatchSetup.Add<Image>(button, "Cooldown");
        helper.errorSign = MatchSetup.Child(button, "Error");
        helper.errorSign.SetActive(false);
        button.SetActive(true);
        return helper;
    }

    static ShooterMelee MeleeWeapon(bool animated = true)
    {
        // A sword prefab whose ShooterMelee hits at 0.2 s in a 0.4 s action. Its model gets a
        // renderer and, unless animated is false, an Animator; its Gun fires a 35 damage
        // BulletMelee.
        GameObject weapon = Host.Prefab("Sword");
        weapon.AddComponent<WeaponCustomizerMelee>();
        ShooterMelee shooterMelee = weapon.AddComponent<ShooterMelee>();
        shooterMelee.hitTime = 0.2f;
        shooterMelee.maxActionTime = 0.4f;
        shooterMelee.meleeWeaponModel = MatchSetup.Child(weapon, "Model");
        shooterMelee.meleeWeaponModel.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        if (animated)
            shooterMelee.meleeWeaponModel.AddComponent<Animator>();

        BulletMelee blow = Prefab<BulletMelee>(35f);
        blow.hitCapsuleRadius = 1.5f;
        blow.hitCapsulePoint1 = blow.transform;
        blow.hitCapsulePoint2 = MatchSetup.Child(blow.gameObject, "Tip", new Vector3(0, 0, 3)).transform;

        Shooter shooter = MatchSetup.Add<Shooter>(weapon, "Gun");
        shooter.bulletPrefab = blow.gameObject;
        shooter.specialWeapon = true;
        return shooterMelee;
    }

    [Fact]
    public void DamagingAndHealingFieldsActOnlyOnThoseInside()
    {
        GameObject ally = Unit(0, new Vector3(1, 0, 0));
        GameObject allyOutside = Unit(0, new Vector3(9, 0, 0));
        GameObject enemy = Unit(1, new Vector3(-1, 0, 0));
        GameObject enemyOutside = Unit(1, new Vector3(-9, 0, 0));
        Host.Frames(3);
        // Both allies drop to 50 first, so any healing shows.
        ally.GetComponent<CharacterStats>().TakeDamage(50f, Vector3.zero, Bullet.BulletType.Ballistic, 1);
        allyOutside.GetComponent<CharacterStats>().TakeDamage(50f, Vector3.zero, Bullet.BulletType.Ballistic, 1);

        HealingField heal = Prefab<HealingField>(0f);
        heal.healingDistance = 5f;
        heal.healingPower = 10f;
        // A healing field at the origin for team 0, with reach 5 and power 10.
        heal.gameObject.Spawn(Vector3.zero, Quaternion.identity).GetComponent<Bullet>().SetBullet(0, -999f);
        DamagingForceField burn = Prefab<DamagingForceField>(10f);
        // A damaging field of 10 for team 0, its reach set through shootDistance 5.
        burn.myTeamId = 0;
        burn.shootDistance = 5f;
        burn.gameObject.Spawn(Vector3.zero, Quaternion.identity);
        Host.Run(2.5f);

        // Over 2.5 s the ally at distance 1 heals 20 (50 to 70) and is not burned; the enemy at
        // distance 1 loses 20 (100 to 80); the units at distance 9 are outside both 5 unit
        // reaches.
        Assert.Equal(70f, Health(ally), 3);
        Assert.Equal(50f, Health(allyOutside), 3);
        Assert.Equal(80f, Health(enemy), 3);
        Assert.Equal(100f, Health(enemyOutside));
    }

    [Fact]
    public void HackFieldTurnsEnemyBotsInsideForAWhile()
    {
        GameObject bot = MatchSetup.Character("Bot", 1, 100f);
        bot.AddComponent<Ai>();
        GameObject inside = Object.Instantiate(bot, new Vector3(2, 0, 0), Quaternion.identity);
        GameObject outside = Object.Instantiate(bot, new Vector3(20, 0, 0), Quaternion.identity);
        Host.Frames(3);

        HackField hack = Prefab<HackField>(0f);
        hack.hackTime = 1f;
        // A hack field at the origin for team 0. Within three frames the bot 2 away takes team 0
        // as its AI team while the bot 20 away keeps 1; after hackTime 1 s the hacked bot is back
        // on 1.
        hack.gameObject.Spawn(Vector3.zero, Quaternion.identity).GetComponent<Bullet>().SetBullet(0, -999f);
        Host.Frames(3);
        Assert.Equal(0ul, inside.GetComponent<NetworkAgent>().TeamIdAi);
        Assert.Equal(1ul, outside.GetComponent<NetworkAgent>().TeamIdAi);
        Host.Run(1f);
        Assert.Equal(1ul, inside.GetComponent<NetworkAgent>().TeamIdAi);
    }

    // A switched-off networked shield of radius 3 on the shield layer, as its character's child.
    static ForceFieldNetworked NetworkedShield(GameObject character)
    {
        GameObject shield = MatchSetup.Child(character, "ForceField");
        shield.SetActive(false);
        shield.layer = 22;
        shield.AddComponent<SphereCollider>().radius = 3f;
        shield.AddComponent<MeshRenderer>();
        return shield.AddComponent<ForceFieldNetworked>();
    }

    [Fact]
    public void ForceFieldIsUpAtSpawnAndTakesTheHitInsteadOfItsCharacter()
    {
        GameObject me = Unit(0, Vector3.zero);
        GameObject enemy = Unit(1, new Vector3(0, 0, 10));
        // The shield is registered as the enemy's force field and given 0.5 s to come up before
        // the shot.
        GameObject shield = NetworkedShield(enemy).gameObject;
        enemy.GetComponent<ComponentFinder>().forceField = shield.transform;
        shield.SetActive(true);
        Host.Run(0.5f);

        BulletLaser laser = Beam<BulletLaser>(120f, 20f);
        Fire(laser, me, Vector3.forward);
        Host.Run(0.5f);

        // The 120 damage beam would kill the 100 health enemy; the shield takes it instead and
        // shrinks below a scale of 0.9.
        Assert.Equal(100f, Health(enemy));
        Assert.True(shield.transform.localScale.x < 0.9f);
    }

    // A networked shield grows back at 0.2 a second once no hit has come for timeUntillRegen, and
    // at the end of its lifetime it shrinks away over half a second and lets bullets through.
    [Fact]
    public void NetworkedShieldRegrowsAfterAQuietSpellAndCollapsesAtItsEnd()
    {
        GameObject me = Unit(0, Vector3.zero);
        GameObject enemy = Unit(1, new Vector3(0, 0, 10));
        ForceFieldNetworked field = NetworkedShield(enemy);
        GameObject shield = field.gameObject;
        field.maxLifeTime = 4f;
        field.timeUntillRegen = 2f;
        shield.SetActive(true);
        Host.Run(0.5f);

        // A hit of 120 takes 60 / 360 of the shield; it grows back from 2 s after the hit.
        Fire(Beam<BulletLaser>(120f, 20f), me, Vector3.forward);
        NetworkAgent agent = enemy.GetComponent<NetworkAgent>();
        Host.Run(1.5f);
        Assert.Equal(5f / 6f, agent.ForceFieldScale, 3);
        Host.Run(1f);
        // Regrowth starts 2 s after the hit at 0.2 a second: 0.5 s in, the scale is 5/6 + 0.1.
        Assert.Equal(5f / 6f + 0.1f, agent.ForceFieldScale, 2);
        // Full by 3.3 s, then halfway through falling to nothing over the last half second of its
        // 4 s, which began a few frames after it was switched on; off at the end until a recharge.
        Host.Run(0.8f);
        Assert.Equal(0.5f, agent.ForceFieldScale, 1);
        Host.Run(0.25f);
        // A quarter second later the collider and renderer are off.
        Assert.False(shield.GetComponent<Collider>().enabled);
        Assert.False(shield.GetComponent<MeshRenderer>().enabled);
        Host.Run(1f);
        Assert.False(shield.GetComponent<Collider>().enabled);
        // RechargeForceField brings the collider back within a frame.
        field.RechargeForceField();
        Host.Frame();
        Assert.True(shield.GetComponent<Collider>().enabled);
    }

    [Fact]
    public void SimpleForceFieldComesWithTheBonusAndBlocksForItsLifetime()
    {
        GameObject me = Unit(0, Vector3.zero);
        GameObject enemy = Unit(1, new Vector3(0, 0, 10), 200f);
        GameObject shield = MatchSetup.Child(enemy, "ForceField");
        shield.SetActive(false);
        shield.tag = "ForceField";
        shield.AddComponent<SphereCollider>().radius = 3f;
        ForceFieldSimple field = shield.AddComponent<ForceFieldSimple>();
        field.totalLifeTime = 2f;
        enemy.GetComponent<ComponentFinder>().forceField = shield.transform;
        Host.Frames(3);

        // Turning the force field on through the agent raises the shield before the rifle's 50
        // damage shot, which leaves the enemy at 200.
        enemy.GetComponent<NetworkAgent>().TurnOnForceField();
        Host.Run(0.6f);
        BulletRifle rifle = Beam<BulletRifle>(50f, 20f);
        Shooter gun = Fire(rifle, me, Vector3.forward);
        Host.Frames(2);
        Assert.Equal(200f, Health(enemy));

        // After the 2 s totalLifeTime the shield object is off, and the same gun's next shot,
        // started without a stop, takes 50 (200 to 150).
        Host.Run(2f);
        Assert.False(shield.activeSelf);
        gun.StartFire();
        Host.Frames(2);
        Assert.Equal(150f, Health(enemy), 3);
    }

    [Fact]
    public void FrozenFieldSlowsEnemiesInsideOnly()
    {
        // A virtual Vertical axis held at 1 makes both target players walk forward; it is removed
        // at the end of the test.
        CrossPlatformInputManager.VirtualAxis axis = new CrossPlatformInputManager.VirtualAxis("Vertical");
        CrossPlatformInputManager.RegisterVirtualAxis(axis);
        axis.Update(1f);
        GameObject inside = FrostTarget(new Vector3(2, 0, 0));
        GameObject outside = FrostTarget(new Vector3(-20, 0, 0));
        Host.Frames(3);

        FrozenField frost = Prefab<FrozenField>(0f);
        // The field uses the same Ice prefab as the applyer on the targets.
        frost.iceCubePrefab = inside.GetComponent<SpecialBulletEffectApplyer>().iceCubePrefab;
        frost.gameObject.Spawn(Vector3.zero, Quaternion.identity).GetComponent<Bullet>().SetBullet(0, -999f);
        Host.Frames(3);
        Vector3 insideStart = inside.transform.position, outsideStart = outside.transform.position;
        Host.Run(1f);
        axis.Remove();

        // Unslowed, the outside player covers about 5 units in the second; the player inside moves
        // at most 0.2.
        Assert.InRange((inside.transform.position - insideStart).magnitude, 0f, 0.2f);
        Assert.InRange((outside.transform.position - outsideStart).magnitude, 4.5f, 5.5f);
    }

    // A character taken out of play while frozen comes back at full speed, and a later frost
    // freezes it again until it thaws.
    [Fact]
    public void ACharacterDisabledWhileFrozenComesBackWholeAndFreezesAgain()
    {
        CrossPlatformInputManager.VirtualAxis axis = new CrossPlatformInputManager.VirtualAxis("Vertical");
        CrossPlatformInputManager.RegisterVirtualAxis(axis);
        axis.Update(1f);
        GameObject unit = FrostTarget(Vector3.zero);
        SpecialBulletEffectApplyer effects = unit.GetComponent<SpecialBulletEffectApplyer>();
        Host.Frames(3);
        // Frost is applied and one frame passes before the unit is switched off and on again.
        effects.ApplyEffect(Bullet.BulletSpecialEffect.Frost, 1f, 5f, 0);
        Host.Frame();
        unit.SetActive(false);
        unit.SetActive(true);
        Vector3 start = unit.transform.position;
        Host.Run(0.5f);
        // It then moves 2 to 3 units in 0.5 s, about the 5 a second of an unslowed unit.
        Assert.InRange((unit.transform.position - start).magnitude, 2f, 3f);

        // This frost differs from the first only in its third argument, 0.5 against 5; the unit is
        // expected to stay still for 0.4 s and then move more than a unit by 1 s.
        effects.ApplyEffect(Bullet.BulletSpecialEffect.Frost, 1f, 0.5f, 0);
        start = unit.transform.position;
        Host.Run(0.4f);
        Assert.InRange((unit.transform.position - start).magnitude, 0f, 0.1f);
        Host.Run(0.6f);
        axis.Remove();
        Assert.True((unit.transform.position - start).magnitude > 1f);
    }

    // An enemy player, so that frost slows the player's own speed.
    static GameObject FrostTarget(Vector3 position)
    {
        // An enemy on team 1 with an empty weapon list; the Ice prefab gets a HitEffect, as the
        // frost effect uses.
        GameObject unit = Unit(1, position);
        unit.SetActive(false);
        unit.AddComponent<WeaponManager>().weapons = new Shooter[0];
        unit.AddComponent<PerksManager>();
        unit.AddComponent<PlayerController>();
        unit.AddComponent<SpecialBulletEffectApplyer>().iceCubePrefab = Host.Prefab("Ice");
        unit.GetComponent<SpecialBulletEffectApplyer>().iceCubePrefab.AddComponent<HitEffect>();
        unit.SetActive(true);
        return unit;
    }

    [Fact]
    public void FireBulletKeepsBurningItsTarget()
    {
        GameObject me = Unit(0, Vector3.zero);
        GameObject enemy = Unit(1, new Vector3(0, 0, 5));
        enemy.AddComponent<SpecialBulletEffectApplyer>().fireEffectPrefab = Host.Prefab("Fire");
        enemy.GetComponent<SpecialBulletEffectApplyer>().fireEffectPrefab.AddComponent<HitEffect>();
        Host.Frames(3);

        BulletLaser laser = Beam<BulletLaser>(10f, 20f);
        laser.specialEffect = Bullet.BulletSpecialEffect.Fire;
        laser.specialEffectPower = 5f;
        laser.specialEffectTime = 3.5f;
        Fire(laser, me, Vector3.forward);
        Host.Frames(2);
        // The hit itself takes 10 at once, leaving 90.
        Assert.Equal(90f, Health(enemy), 3);
        // Over the 3.5 s burn at power 5 the enemy loses 15 more, three ticks of 5, ending at 75.
        Host.Run(4f);
        Assert.Equal(75f, Health(enemy), 3);
    }

    [Fact]
    public void InvisibilityFieldHidesItsPlayersCharactersForItsLifetime()
    {
        Material invisible = new Material();
        GameObject me = Unit(0, Vector3.zero);
        me.SetActive(false);
        MeshRenderer body = me.AddComponent<MeshRenderer>();
        Material paint = new Material();
        body.sharedMaterial = paint;
        MaterialManager mm = me.AddComponent<MaterialManager>();
        // activateImmediately makes the material manager take its renderers at once instead of
        // over several frames.
        mm.activateImmediately = true;
        mm.renderers = new List<Transform> { me.transform };
        GameObject cloak = MatchSetup.Child(me, "Invisibility");
        cloak.SetActive(false);
        InvisibilityField field = cloak.AddComponent<InvisibilityField>();
        field.invisibleMaterial = invisible;
        field.totalLifeTime = 1f;
        me.SetActive(true);
        GameObject enemy = Unit(1, new Vector3(3, 0, 0));
        Host.Frames(3);

        // Enabling the cloak starts its 1 s lifetime. During it the owner's SearchableCharacter
        // reports invisible and its renderer wears the invisible material with shadows off, while
        // the enemy's does not; afterwards the paint and shadows are restored.
        cloak.SetActive(true);
        Host.Run(0.5f);
        Assert.True(me.GetComponent<SearchableCharacter>().IsInvisible);
        Assert.False(enemy.GetComponent<SearchableCharacter>().IsInvisible);
        Assert.Same(invisible, body.sharedMaterial);
        Assert.Equal(ShadowCastingMode.Off, body.shadowCastingMode);
        Host.Run(1f);
        Assert.False(me.GetComponent<SearchableCharacter>().IsInvisible);
        Assert.Same(paint, body.sharedMaterial);
        Assert.Equal(ShadowCastingMode.On, body.shadowCastingMode);
    }

    // ---- looks ----

    [Fact]
    public void ColourSetPaintsMeshesAndLaserSights()
    {
        Material mesh = new Material();
        Material laser = new Material { color = Color.red };
        Host.RegisterResource("Materials/Mesh2", mesh);
        Host.RegisterResource("Materials/Laser2", laser);
        // Set 2 selects Materials/Mesh2 and Materials/Laser2, which the test registers as
        // resources.
        PlayerPrefs.SetInt(ArmoryManager.matSetKey, 2);

        GameObject tank = Unit(0, Vector3.zero);
        tank.SetActive(false);
        MeshRenderer hull = tank.AddComponent<MeshRenderer>();
        LineRenderer line = MatchSetup.Add<LineRenderer>(tank, "Sight");
        LaserSight sight = line.gameObject.AddComponent<LaserSight>();
        MaterialManager mm = tank.AddComponent<MaterialManager>();
        mm.activateImmediately = true;
        mm.renderers = new List<Transform> { tank.transform };
        tank.SetActive(true);
        // After SetMyMaterial the hull wears the mesh material, the sight wears the laser
        // material, and the line's second alpha key is 0, so it fades to clear at its end.
        tank.GetComponent<NetworkAgent>().SetMyMaterial();

        Assert.Same(mesh, hull.sharedMaterial);
        Assert.Same(laser, line.sharedMaterial);
        Assert.Equal(0f, line.colorGradient.alphaKeys[1].alpha);

        // DisableLS on a component added later still reaches the tank's sight, switching it off at
        // width 0.075.
        tank.AddComponent<DisableLaserSights>().DisableLS();
        Assert.False(sight.enabled);
        Assert.Equal(0.075f, line.startWidth);
    }

    // Without activateImmediately a unit's renderers are gathered over a few frames, one listed part
    // a frame; the colour set chosen at its spawn is put on all of them once the gathering ends.
    [Fact]
    public void ColourSetChosenAtSpawnWaitsForTheRenderersToBeGathered()
    {
        Material mesh = new Material();
        Host.RegisterResource("Materials/Mesh3", mesh);
        Host.RegisterResource("Materials/Laser3", new Material());
        PlayerPrefs.SetInt(ArmoryManager.matSetKey, 3);
        GameObject tank = Unit(0, Vector3.zero);
        tank.SetActive(false);
        Material paint = new Material();
        MeshRenderer hull = MatchSetup.Add<MeshRenderer>(tank, "Hull");
        MeshRenderer tower = MatchSetup.Add<MeshRenderer>(tank, "Tower");
        hull.sharedMaterial = tower.sharedMaterial = paint;
        tank.AddComponent<MaterialManager>().renderers = new List<Transform> { hull.transform, tower.transform };
        tank.SetActive(true);
        tank.GetComponent<NetworkAgent>().SetMyMaterial();

        // With two listed parts gathered one a frame, three frames in the hull still has its
        // paint; one frame more, both parts wear Mesh3.
        Host.Frames(3);
        Assert.Same(paint, hull.sharedMaterial);
        Host.Frame();
        Assert.Same(mesh, hull.sharedMaterial);
        Assert.Same(mesh, tower.sharedMaterial);
    }

    [Fact]
    public void TextureScrollsAndWrapsBack()
    {
        GameObject water = new GameObject("Water");
        water.SetActive(false);
        water.transform.localScale = new Vector3(20, 1, 8);
        water.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        TextureRepeater repeater = water.AddComponent<TextureRepeater>();
        repeater.speedX = 30f;
        water.SetActive(true);
        Host.Frames(2);

        Material mat = water.GetComponent<MeshRenderer>().material;
        // The tiling follows the object's scale divided by 4: 20/4 = 5 along x and 8/4 = 2 from
        // its z.
        Assert.Equal(new Vector2(5, 2), mat.mainTextureScale);
        Assert.True(mat.mainTextureOffset.x > 0f && mat.mainTextureOffset.x < 20f);
        // After 40 more frames the offset is expected to be exactly (1, 1).
        Host.Frames(40);
        Assert.Equal(new Vector2(1, 1), mat.mainTextureOffset);
    }

    [Fact]
    public void RainDimsTheLightAndStormFlashesIt()
    {
        GameObject sun = new GameObject("Sun");
        Light light = sun.AddComponent<Light>();
        GameObject rain = new GameObject("Rain");
        ParticleSystem drops = rain.AddComponent<ParticleSystem>();
        GameObject weather = new GameObject("Weather");
        weather.SetActive(false);
        WeatherManager manager = weather.AddComponent<WeatherManager>();
        manager.maxStepTime = 10f;
        manager.weatherEffect = rain;
        manager.mainGameLight = light;
        manager.effectOffLightPower = 1f;
        manager.effectOnLightPower = 0.4f;
        weather.SetActive(true);

        // Dry and rainy spells last 6 to 10 s; the light fades over a tenth of the rain.
        Host.Run(11.2f);
        Assert.True(rain.activeSelf && drops.isPlaying && drops.emission.enabled);
        // Rain is falling by 11.2 s and the light has dimmed to near 0.4.
        Assert.InRange(light.intensity, 0.4f, 0.45f);
        // 9.3 s later the rain has ended, its emission is off and the light is back near 1.
        Host.Run(9.3f);
        Assert.InRange(light.intensity, 0.95f, 1f);
        Assert.False(drops.emission.enabled);

        // The rain manager is switched off before a storm manager is added to the same object.
        manager.EnableWeatherManager(false);
        weather.SetActive(false);
        WeatherManagerStorm storm = weather.AddComponent<WeatherManagerStorm>();
        storm.maxStepTime = 5f;
        storm.mainGameLight = light;
        weather.SetActive(true);
        float brightest = 0f;
        // Within 30 frames a flash is expected brighter than 5; 2 s later the light is back at its
        // base of 1.
        for (int i = 0; i < 30; i++)
        {
            Host.Frame();
            brightest = Mathf.Max(brightest, light.intensity);
        }
        Assert.True(brightest > 5f);
        Host.Run(2f);
        Assert.Equal(1f, light.intensity, 2);

        // Switched off mid-flash, the storm puts the light back to its base.
        for (int i = 0; i < 600 && light.intensity < 2f; i++)
            Host.Frame();
        Assert.True(light.intensity > 2f);
        // Disabling is expected to restore the light at once, with no frame run in between.
        storm.enabled = false;
        Assert.Equal(1f, light.intensity, 2);
    }

    [Fact]
    public void ScreenFlashFadesOut()
    {
        GameObject screen = new GameObject("Flash");
        Image image = screen.AddComponent<Image>();
        ScreenFlash flash = screen.AddComponent<ScreenFlash>();

        // One frame after VisualiseFlash(1) the image is on at alpha 0.2; a second later it is
        // about 0.1, and by 2.1 s the image is off.
        flash.VisualiseFlash(1);
        Host.Frames(1);
        Assert.True(image.enabled);
        Assert.Equal(0.2f, image.color.a, 2);
        Host.Run(1f);
        Assert.Equal(0.1f, image.color.a, 1);
        Host.Run(1.1f);
        Assert.False(image.enabled);
    }
}
