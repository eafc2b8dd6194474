/*
 * Drops bonus pickups once per call and then recycles its own object. setPower stores the power
 * and runs spownBonuses. That method builds a weighted table from each prefab's Bonus drop chance,
 * with health weighted ten times when the Player's health is under 0.4. It then rolls whether one
 * to three drops happen, picks each one by weight and throws it sideways.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bonus_Spawner : MonoBehaviour {
    public List<GameObject> bonuses;
    private List<int> dropChances = new List<int>();
    private int bonusCount;
    private bool extraHealth;
    private int bonusPower = 1;
    private int totalDropChance;
    // Use this for initialization
    void Start () {
        if (bonuses!=null){
            foreach (GameObject bonus in bonuses){
                bonus.CreatePool(3);
            }
        }    
    }

    public void setPower(int npcPower){
        bonusPower = npcPower;
        spownBonuses();
    }

    public void spownBonuses(){
        totalDropChance = 0;
        // if_player_have_low_health_spown_health
        try{
            float health=GameObject.Find("Player").GetComponent<CharacterStats>().getHealth();
            if (health<0.4f){extraHealth=true;}else{extraHealth=false;}
        }catch{
            extraHealth=false;
        }
        for (int i =0; i < bonuses.Count; i++){
            string type=bonuses[i].GetComponent<Bonus>().getType();
            int dropChance=bonuses[i].GetComponent<Bonus>().getDropChance();
            if (extraHealth && type=="health"){dropChance=10*dropChance;}
            dropChances.Add(dropChance);
            totalDropChance+=dropChance;
        }

        // A roll in [0,12) drops only if it is at most bonusPower. With power 5, a roll of 2 gives
        // one drop, 3.2 gives two and 4.6 gives three.
        float power = Random.Range(0f, 12f);
        if (power <= bonusPower) {
            // setCountOfBonus
            bonusCount = 1;
            if (power >= bonusPower * 0.6f)
                bonusCount = 2;
            if (power >= bonusPower * 0.9f)
                bonusCount = 3;

            for (int i = 0; i < bonusCount; i++) {
                // chooseBonusByDropChance
                int rand = Random.Range(0, totalDropChance);
                int checkedBonus = 0;
                int bonusToSpown = 0;
                // This walks the cumulative weights. With chances 5, 3, 2 and rand 6, index 0
                // covers 0–4 and index 1 covers 5–7, so index 1 wins.
                for (int j=0;j<dropChances.Count;j++){
                    if (rand>=checkedBonus && rand < checkedBonus+dropChances[j]){
                        bonusToSpown=j;
                        break;
                    }
                    checkedBonus+=dropChances[j];
                }



                Vector3 velocity = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f)).normalized * 10;
                GameObject dropedBonus = bonuses[bonusToSpown].Spawn(transform.position, transform.rotation);
                dropedBonus.GetComponent<Rigidbody>().AddForce(velocity, ForceMode.Impulse);
            }
        }
        // The list is a field reused on every call, so it must be emptied or the next table would
        // append to old weights.
        dropChances.Clear();
        gameObject.Recycle();
    }
    void OnDisable(){
        StopAllCoroutines();
    }
}
