using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

// A level's parts as its scene and prefabs hold them. Characters stand on layer 11 with a sphere
// collider on the root, as the AI's sight expects; their gun fires a plain tagged shell.
static class MatchSetup
{
    public static GameObject Child(GameObject parent, string name, Vector3 localPosition = default(Vector3))
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        child.transform.localPosition = localPosition;
        return child;
    }

    public static T Add<T>(GameObject parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }

    // A UI element: a RectTransform with the component.
    public static T Ui<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        go.AddComponent<RectTransform>();
        return go.AddComponent<T>();
    }

    // A file that a stand-in keeps beside the PlayerPrefs file.
    public static string BesidePlayerPrefs(string fileName)
    {
        string prefsPath = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "PlayerPrefs.txt";
        return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(prefsPath)), fileName);
    }

    // The remote settings that the stand-in reads, RemoteSettings.txt; null removes them.
    public static void RemoteSettingsFile(string text)
    {
        string path = BesidePlayerPrefs("RemoteSettings.txt");
        if (text == null)
            File.Delete(path);
        else
            File.WriteAllText(path, text);
    }

    // What every level has for PlayerSpawner to read the player's rank from.
    public static PlayerSpawner Spawner()
    {
        new GameObject("ExperienceVisualizer").AddComponent<ExperienceVisualizer>().rankSprites = new Sprite[1];
        new GameObject("CrystalsManager").AddComponent<CrystalsManager>();
        return new GameObject("PlayerSpawner").AddComponent<PlayerSpawner>();
    }

    // A character prefab: stats, agent, the parts that AI and stats look up, a gun and a health bar.
    public static GameObject Character(string name, ulong team, float health, int power = 1)
    {
        GameObject go = Host.Prefab(name);
        go.layer = 11;
        go.AddComponent<SphereCollider>().radius = 1f;
        CharacterStats stats = go.AddComponent<CharacterStats>();
        stats.maxHealth = health;
        stats.power = power;
        stats.healthBarPrefab = Host.Prefab("HealthBar");
        Add<Slider>(stats.healthBarPrefab, "Slider");
        stats.healthBarPrefab.AddComponent<HealthSlider>();
        NetworkAgent agent = go.AddComponent<NetworkAgent>();
        agent.playerId = team;
        agent.teamId = team;
        ComponentFinder parts = go.AddComponent<ComponentFinder>();
        parts.battlePlatform = Child(go, "BattlePlatform").transform;
        parts.weaponPlatform = parts.eyePoint = Child(go, "WeaponPlatform", new Vector3(0f, 1.5f, 0f)).transform;
        GameObject shell = Host.Prefab("Shell");
        shell.tag = "Shell";
        Shooter gun = Add<Shooter>(parts.weaponPlatform.gameObject, "Weapon_0");
        gun.bulletPrefab = shell;
        go.AddComponent<WeaponManager>().weapons = new[] { gun };
        return go;
    }

    // The player's tank: controls, a (disabled) demo AI, camera points and tracks that roll with its speed.
    public static GameObject Tank()
    {
        GameObject tank = Character("Tank", 0, 100f);
        tank.GetComponent<CharacterStats>().healthBarPrefab = null;
        tank.AddComponent<PerksManager>();
        tank.AddComponent<PlayerController>();
        tank.AddComponent<Ai>();
        ComponentFinder parts = tank.GetComponent<ComponentFinder>();
        parts.cameraPosThirdPerson = Child(tank, "CameraPosThirdPerson", new Vector3(0f, 3f, -6f)).transform;
        parts.cameraPosTwinStick = Child(Child(tank, "CameraRig"), "CameraPosTwinStick").transform;
        MeshRenderer tracks = Add<MeshRenderer>(tank, "Tracks");
        tracks.sharedMaterial = new Material();
        tank.AddComponent<TankTrackControl>().tracks = new Renderer[] { tracks };
        tank.AddComponent<BattlePlatformSpeed>();
        return tank;
    }

    // A screen of the level's HUD, not shown until the GameManager changes to it.
    public static T Screen<T>(GameObject hud, UIScreen.UIScreenType type) where T : UIScreen
    {
        GameObject go = Child(hud, type.ToString());
        go.SetActive(false);
        go.AddComponent<CanvasGroup>();
        T screen = go.AddComponent<T>();
        screen.screenType = type;
        return screen;
    }
}
