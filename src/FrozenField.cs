/*
 * Acts as a one-shot freeze fired as a Bullet. One frame after enabling, it collects every
 * searchable character not on playerId's team within freezeDistance. It applies a Frost effect to
 * each, one target per frame, then stays active for totalLifetime before deactivating itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class FrozenField : Bullet
{
    public float freezeDistance = 10f;
    public float freezeTime = 10f;
    public float totalLifetime = 2.0f;
    public GameObject iceCubePrefab;

    private float lifetime;

    private CharacterStats cs;


    private List<SearchableCharacter> searchableCharacters = new List<SearchableCharacter>();
    private List<SearchableCharacter> frozenSc = new List<SearchableCharacter>();

    

    protected override void FindComponents()
    {
        myTransform = GetComponent<Transform>();
    }


    protected override void CreatePool() 
	{
		// Pre-creates a pool of 10 ice cube instances.
		iceCubePrefab.CreatePool(10);
	}


    private void OnEnable()
    {
        StartCoroutine(Freeze());
    }


    private IEnumerator Freeze()
    {
        yield return null;

        // Takes a reference to the shared static list, not a copy.
        searchableCharacters = CharacterStats.searhableCharacters;
        frozenSc.Clear();

        for (int i = 0; i < searchableCharacters.Count; i++)
        {
            // Team ids are compared against the shooter's playerId.
            if ((searchableCharacters[i].scTeamId != playerId) && (Vector3.Distance(myTransform.position, searchableCharacters[i].scTransform.position) < freezeDistance))
            {
                frozenSc.Add(searchableCharacters[i]);
            }
        }

        for (int i = 0; i < frozenSc.Count; i++)
        {
            if (frozenSc[i] != null)
            {
                specialBulletEffectApplyer = frozenSc[i].GetComponent<SpecialBulletEffectApplyer>();
                if (specialBulletEffectApplyer != null)
                {
                    // Passes 0.99 and freezeTime as the effect's values, with playerId as the
                    // source.
                    specialBulletEffectApplyer.ApplyEffect(BulletSpecialEffect.Frost, 0.99f, freezeTime, playerId);
                }
            }
            // Yields after each target, spreading the work over frames.
            yield return null;
        }

        lifetime = 0f;
        while (lifetime < totalLifetime)
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        gameObject.SetActive(false);
    }


    private void OnDisable()
    {
        // Clearing on disable means the next enable starts with no leftover targets.
        frozenSc.Clear();
        StopAllCoroutines();
    }

}
