/*
 * One weighted entry for BonusSpawner: a prefab and its integer drop weight.
 */
using System;
using UnityEngine;

[Serializable]
public class BonusPrefab
{
    public GameObject bp;
    public int dropChance;

    public BonusPrefab()
    {
    }
}
