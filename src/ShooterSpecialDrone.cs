using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Ability that spawns helper drones through the network agent. Each spawned drone costs one ammo.
/// </summary>
public class ShooterSpecialDrone : ShooterSpecial
{
    public bool setDroneProtector = true;
    public GameObject spawnPrefab;

    private int activeDroneTier;

    //special weapon counter
    public int spawnCount = 1;
    public bool noCountLimit;
    public GameObject[] droneModels;
    private int maxBulletsOnScene = 3;


    //references
    private Light shootLight;

    private Transform barrelEndTransform;
    private void Awake()
    {
        FindComponents();
        SetBullet();

        StartCoroutine(FindNetworkAgent());

        // Clamped so that every shot spawns at least one drone.
        if (spawnCount < 1)
        {
            spawnCount = 1;
        }
    }

    public override bool Shoot(int _weaponId = -1)
    {
        if (cooldown) //prevent firing if weapon is on cooldown
        {
            if (myButton != null)
            {
                myButton.VisualiseError();
            }
            return false;
        }
        if (!gameObject.activeSelf) //prevent firing if weapon is not active (in UI customizer)
        {
            return false;
        }

        // Needs a network agent because spawning goes through ClientSpawn.
        if (networkAgent == null) //cant shoot for companions
        {
            return false;
        }

        StartCoroutine(SpawnCor());
        // The cooldown starts at once and reads ammo before the spawn loop has spent any, so its
        // length depends on ammo before this shot.
        StartCoroutine(WaitForCooldown());

        return true;
    }

    private IEnumerator SpawnCor()
    {
        int spawned = 0;
        while (spawned < spawnCount)
        {
            // Stops the batch once this player already has maxBulletsOnScene drones; drones
            // spawned earlier in the same batch still count.
            if (!noCountLimit) //if you dont want unlimited count, use max bullets rule
            {
                //check how many bullets are there already
                int myBullets = SearchableCharacter.CountSearchableCharacters(networkAgent.PlayerId, false); //IMPORTANT - if you change Id - you have to change it here!

                if (myBullets >= maxBulletsOnScene)
                {
                    if (myButton != null)
                    {
                        myButton.VisualiseError();
                    }
                    yield break; //interupt coroutine
                }
            }

            // Each extra drone is pushed one unit further along world Z, so a batch does not
            // overlap at the barrel.
            Vector3 spawnPos = new Vector3(barrelEndTransform.position.x, barrelEndTransform.position.y, barrelEndTransform.position.z + spawned);

            networkAgent.ClientSpawn(spawnPrefab.name, setDroneProtector, spawnPos, barrelEndTransform.rotation);

            if (startAmmo < 999 && localControl) //dont spend limited ammo when unlimited ammo is active with hack
            {
                ammo--;
                UpdateButton();
            }

            spawned++;
            // Half a second between drones in one batch.
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Uses the saved drone tier only when no prefab is set in the inspector. The tier must be a
    /// valid index into droneModels.
    /// </summary>
    protected void SetBullet() //assign drone prefab based on selected tier
    {
        activeDroneTier = PlayerPrefs.GetInt(ArmoryManager.droneKey, 0);
        if (spawnPrefab == null)
        {
            spawnPrefab = droneModels[activeDroneTier];
        }
    }

    protected override void FindComponents()
    {
        foreach (Transform child in transform.GetComponentsInChildren<Transform>(true))
        {

            // The first match for each name wins. Checks are in else-if order, so one transform
            // fills only one of the two fields.
            if (shootLight == null && child.name.IndexOf("ShootLight", System.StringComparison.OrdinalIgnoreCase) != -1) //in invisible drone model
            {
                shootLight = child.GetComponent<Light>();
            }
            else if (barrelEndTransform == null && child.name.IndexOf("BarrelEnd", System.StringComparison.OrdinalIgnoreCase) != -1) //in first person missile
            {
                barrelEndTransform = child;
            }
        }

        if (shootLight != null)
        {
            shootLight.enabled = false;
        }

        playerController = transform.root.GetComponent<PlayerController>();
        ownerGameManager = ObjectFinder.GetGameManager();
        if (playerController != null)
        {
            isPlayer = true;
        }

        Match myMatch;
        myMatch = Regex.Match(transform.name, @"(\d+)");
        if (myMatch.Success)
        {
            weaponSpecialNum = int.Parse(myMatch.Groups[1].Value);
        }
        ammo = startAmmo;
    }
}
