/*
 * Rolls once against overallDropChance as a percent. On success it picks bonusDropCount prefabs by
 * weight; on a failed roll it returns null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BonusSpawner : MonoBehaviour
{
	public float overallDropChance;
    public int bonusDropCount;
    public List<BonusPrefab> bonusPrefabs = new List<BonusPrefab>();

    private int totalDropChance;
    private int dropPointer;
    private int dropCounter;

    private List<GameObject> bonusPack = new List<GameObject>();

	void OnEnable ()
	{
		transform.position = new Vector3 (transform.position.x, transform.position.y + 1f, transform.position.z);
	}

    public List<GameObject> GetBonusPack ()
    {
        if (UnityEngine.Random.Range (0, 100f) > overallDropChance)
        {
            return null;
        }

        // The same list is cleared and returned on every call, so a list kept from an earlier call
        // changes too.
        bonusPack.Clear();
        totalDropChance = 0;
        foreach (BonusPrefab bp in bonusPrefabs)
        {
            totalDropChance += bp.dropChance;
        }

        for (int i = 0; i < bonusDropCount; i++)
        {
            dropCounter = 0;
            // Example: weights 50, 30 and 20 give a pointer from 1 to 100. A pointer of 60 passes
            // 50 and stops at 80, picking the second prefab. With a total weight of 0, nothing is
            // picked.
            dropPointer = UnityEngine.Random.Range (0, totalDropChance) + 1;

            for (int j = 0; j < bonusPrefabs.Count; j++)
            {
                dropCounter += bonusPrefabs [j].dropChance;
                if (dropPointer <= dropCounter)
                {
                    bonusPack.Add (bonusPrefabs[j].bp);
                    break;
                }
            }
        }

        return bonusPack;
    }
}
