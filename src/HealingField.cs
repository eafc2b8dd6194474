/*
 * Heals an area as a Bullet-fired effect. After one frame it starts healing every character on
 * playerId's team within healingDistance by healingPower. This repeats healingRate times per
 * minute until totalLifetime passes, then the object deactivates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HealingField : Bullet {

    public float healingDistance = 5f;
    public float healingPower = 50f;
    public float healingRate = 60f;
    public float totalLifetime = 5f;

    private float lifetime;

	private float maxCooldownTime;
	private float cooldownTime;
	private CharacterStats cs;

	private List<SearchableCharacter> searchableCharacters = new List<SearchableCharacter>();
	
	protected override void FindComponents() 
	{
		myTransform = GetComponent<Transform>();

		// healingRate counts heals per minute: 60 gives one every 1 s and 120 one every 0.5 s. A
		// rate of 0 makes this interval infinite, so no heal ever fires.
		maxCooldownTime = 60 / healingRate;
	}


	private void OnEnable()
    {
		StartCoroutine(Healing());
    }

    private IEnumerator Healing()
    {
        yield return null;

		lifetime = 0;
		cooldownTime = 0;

        while (lifetime < totalLifetime)
        {
            lifetime += Time.deltaTime;
			cooldownTime += Time.deltaTime;

            yield return null;

			if (cooldownTime > maxCooldownTime)
			{
				// The counter is reset to zero rather than reduced, so leftover time is dropped
				// and the real interval runs slightly longer than maxCooldownTime.
				cooldownTime = 0;
				Heal();
			}
        }
        gameObject.SetActive(false);
    }


    private void OnDisable()
    {
        StopAllCoroutines();
    }


	private void Heal()
	{
		searchableCharacters = CharacterStats.searhableCharacters;

		for (int i = 0; i < searchableCharacters.Count; i++)
		{
			// Only characters whose team id equals playerId are healed.
			if ((searchableCharacters[i].scTeamId == playerId) && (Vector3.Distance(myTransform.position, searchableCharacters[i].scTransform.position) < healingDistance))
			{
				cs = searchableCharacters[i].scTransform.GetComponent<CharacterStats>();
				if (cs != null)
				{
					cs.TakeHealth(healingPower);
				}
			}
		}
	}

}
