/*
 * Acts as a damage aura. While enabled, a coroutine accumulates frame time, and each time the
 * total exceeds maxDamageCooldown it hits every character in the shared CharacterStats list that
 * is neither this object nor on team myTeamId and lies within shootDistance. Disabling stops the
 * loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class DamagingForceField: Bullet
{
    public ulong myTeamId = 777;
    public float maxDamageCooldown = 1f;
    float hitDistance;
    float distance;
    List<SearchableCharacter> searchableCharacters = new List<SearchableCharacter>();
    SearchableCharacter sc;
    Collider otherCol;

    void OnEnable()
    {
        
        StartCoroutine(DamageAllInCollider());
        SetBullet(777, -999f);
        // hitDistance is copied from shootDistance after SetBullet, so a later change to
        // shootDistance only takes effect on the next enable.
        hitDistance = shootDistance;
    }

    IEnumerator DamageAllInCollider() {
        float damageCooldown = 0f;
        while (true) {
            damageCooldown += Time.deltaTime;
            if (damageCooldown > maxDamageCooldown) {
                DemageAllInCol();
                // Resetting to zero drops any overshoot past the cooldown.
                damageCooldown = 0f;
            }
            yield return 0;
        }
    }

    void DemageAllInCol() {
        // This refers to the shared list itself, not a copy.
        searchableCharacters = CharacterStats.searhableCharacters;
        for (int i = 0; i < searchableCharacters.Count; i++)
        {
            if (searchableCharacters[i].scTransform == myTransform) {
                continue;
            }
            if (searchableCharacters[i].scTeamId == myTeamId) {
                continue;
            }
            distance = Vector3.Distance(searchableCharacters[i].scTransform.position, myTransform.position);
            if (distance < hitDistance)
            {
                otherCol = searchableCharacters[i].GetComponent<Collider>();
                SetDamage(otherCol, myTransform.position, 1f, false, false, false);
            }
        }
    }

    protected override void FindComponents()
    {
        base.FindComponents();
        myTransform = transform;
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

}
