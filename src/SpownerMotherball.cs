/*
 * Launches pooled enemies from SpownPoint with a flash at BarrelEnd, one per cooldown, while
 * spawning is on and resource remains. Each cooldown also turns the spawner a quarter turn about
 * the vertical axis. Director's start and stop events switch spawning. Enabling hooks those
 * events, refills the resource and starts spawning.
 */
using UnityEngine;
using System.Collections;

public class SpownerMotherball : MonoBehaviour {
    public GameObject enemyPrefab;
    public GameObject flashPrefab;
    public int startSpownResource;
    public float spownRate = 400;

    private int spownResource;

    private Transform barrelEndTransform;
    private Transform spownPointTransform;

    private bool spowning = false;
    private bool cooldown = false;
    private float angle;
    private float fromAngle=0;
    void Start () {

        barrelEndTransform = transform.Find("BarrelEnd").GetComponent<Transform>();
        spownPointTransform = transform.Find("SpownPoint").GetComponent<Transform>();

        // Sets and saves the soundEffects preference to 1 on every Start.
        PlayerPrefs.SetInt("soundEffects",1);
        PlayerPrefs.Save();

    }

    void Update () {
       if (spowning & !cooldown & spownResource>0){
            flashPrefab.Spawn(barrelEndTransform.position, barrelEndTransform.rotation);
            enemyPrefab.Spawn(spownPointTransform.position,spownPointTransform.rotation);
            spownResource--;
            StartCoroutine(WaitForCooldown());
        }
    }

    public void StartSpown(){
        if (!spowning){
            spowning = true;
        }
    }
    public void StopSpown(){
        if (spowning){
            spowning = false;
        }
    }

    IEnumerator WaitForCooldown(){
        cooldown=true;

        StartCoroutine(RotateAround());
        float cooldownTimePassed = 0;
        // spownRate is per minute: 400 gives 60/400 = 0.15 s between spawns.
        while (cooldownTimePassed < 60/spownRate){
            cooldownTimePassed+=Time.deltaTime;
            yield return 0;

        }
        cooldown=false;
    }
    IEnumerator RotateAround(){
        float cooldownTimePassed = 0;
                fromAngle = angle;
        // The turn waits 20/spownRate (0.05 s at 400) and then turns for the same time, so it ends
        // before the 0.15 s cooldown does.
        while (cooldownTimePassed < 20/spownRate){
            cooldownTimePassed+=Time.deltaTime;
            yield return 0;
        }

        cooldownTimePassed = 0;
        while (cooldownTimePassed < 20/spownRate){
            cooldownTimePassed+=Time.deltaTime;
            // The lerp factor reaches 1 as the turning time ends, so each turn is a full quarter.
            angle = Mathf.LerpAngle(fromAngle, fromAngle + 90, cooldownTimePassed*spownRate/20);
            transform.eulerAngles = new Vector3(0, angle, 0);
            yield return 0;
        }
    }
    void OnEnable () {
        StopAllCoroutines ();
        spownResource=startSpownResource;
        fromAngle = transform.rotation.z;
        spowning = true;
        cooldown = false;
        Director.OnStartSpown += StartSpown;
        Director.OnStopSpown += StopSpown;
    }

    /// <summary>
    /// Unsubscribing stops Director's events from calling into a disabled spawner.
    /// </summary>
    void OnDisable(){
        Director.OnStartSpown -= StartSpown;
        Director.OnStopSpown -= StopSpown;
        spowning = false;
        cooldown = false;
    }
}
