/*
 * Keeps components of named scene objects in static fields, so repeated lookups skip a name
 * search. Initialise empties those fields and fills them again. Each named getter goes through
 * Find, which searches only while its field is null. The type-based getters keep nothing and scan
 * the scene on every call.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using BeardedManStudios.Forge.Examples;

/// <summary>
/// Finds the scene's shared objects. The named ones are looked up when the scene starts, while
/// the screens holding them are still active, and again whenever the one kept is gone.
/// </summary>
public static class ObjectFinder
{
    static Camera mainCamera;
    static Text crystalCountText;
    static HealthSlider healthSlider;
    static HealthSlider allyHealthSlider;
    static HealthSlider enemyBaseHealthSlider;
    static Transform healthBarCanvasTransform;
    static Transform textCanvasTransform;

    public static void Initialise()
    {
        // Without this reset, an object kept from an earlier scene that is still alive would be
        // returned instead of this scene's one.
        mainCamera = null;
        crystalCountText = null;
        healthSlider = null;
        allyHealthSlider = null;
        enemyBaseHealthSlider = null;
        healthBarCanvasTransform = null;
        textCanvasTransform = null;

        // The results are dropped; these calls only fill the fields, because GameObject.Find sees
        // active objects only.
        GetCamera();
        CrystalCountText();
        GetHealthSlider();
        GetAllyHealthSlidery();
        GetEnemyBaseHealthSlider();
        GetHealthBarCanvasTransform();
        GetTextCanvasTransform();
    }

    /// <summary>
    /// The ref parameter lets one helper fill any of the fields. Unity's null check also treats a
    /// destroyed object as null, so a field holding one is searched for again. A missing object or
    /// component leaves null, and the next call retries; with no "Main Camera", GetCamera returns
    /// null each time until one appears.
    /// </summary>
    static T Find<T>(ref T found, string objectName) where T : Component
    {
        if (found == null)
        {
            GameObject go = GameObject.Find(objectName);
            found = go != null ? go.GetComponent<T>() : null;
        }
        return found;
    }

    public static Camera GetCamera() { return Find(ref mainCamera, "Main Camera"); }

    public static Text CrystalCountText() { return Find(ref crystalCountText, "CrystalsCountText"); }

    public static HealthSlider GetHealthSlider() { return Find(ref healthSlider, "PlayerHealthSlider"); }

    public static HealthSlider GetAllyHealthSlidery() { return Find(ref allyHealthSlider, "AllyBaseHealthSlider"); }

    public static HealthSlider GetEnemyBaseHealthSlider() { return Find(ref enemyBaseHealthSlider, "EnemyBaseHealthSlider"); }

    public static Transform GetHealthBarCanvasTransform() { return Find(ref healthBarCanvasTransform, "HealthBarsCanvas"); }

    public static Transform GetTextCanvasTransform() { return Find(ref textCanvasTransform, "TextCanvas"); }

    /// <summary>
    /// Nothing is kept, so this may return null when the scene has no UIManager.
    /// </summary>
    public static UIManager GetUIManager() { return Object.FindObjectOfType<UIManager>(); }

    public static MenuManager GetMenuManager() { return Object.FindObjectOfType<MenuManager>(); }

    public static PlayerSpawner GetPlayerSpawner() { return Object.FindObjectOfType<PlayerSpawner>(); }

    public static GameManager GetGameManager() { return Object.FindObjectOfType<GameManager>(); }

    public static Director GetDirector() { return Object.FindObjectOfType<Director>(); }

    public static StartGame GetStartGame() { return Object.FindObjectOfType<StartGame>(); }

    public static ArmoryManager GetArmorymanager() { return Object.FindObjectOfType<ArmoryManager>(); }

    public static GameModePanelHelper GetGameModePanelHelper() { return Object.FindObjectOfType<GameModePanelHelper>(); }

    /// <summary>
    /// With no such helpers in the scene, the result is an empty array, not null.
    /// </summary>
    public static WeaponSpecialButtonHelper[] WeaponSpecialButtonHelpers() { return Object.FindObjectsOfType<WeaponSpecialButtonHelper>(); }

    /// <summary>
    /// The menu plays a demo battle behind its screens.
    /// </summary>
    public static bool GetDemoMode() { return SceneManager.GetActiveScene().name == "menu"; }
}
