/*
 * Acts as a hack effect fired as a Bullet. One frame after enabling, it finds non-player
 * characters of other teams within hackDistance. Each one with an active Ai is hacked for a time
 * that shrinks with its power, and gets a hit effect parented to it that lasts as long. After
 * totalLifeTime the object deactivates itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class HackField : Bullet
{
    public float hackDistance = 5f;
    public float hackTime = 15f;

    public float totalLifeTime;

	private float actHackTime;
	private float lifeTime;
	private int actorPower;

    private GameObject hackEffect;

    private Ai ai;
    private HitEffect hackEffectHE;

    private List<SearchableCharacter> searchableCharacters = new List<SearchableCharacter>();
    private List<SearchableCharacter> hackedSc = new List<SearchableCharacter>();


    private void OnEnable()
    {
        StartCoroutine(Hack());
    }


    private IEnumerator Hack()
    {
        yield return null;
        searchableCharacters = CharacterStats.searhableCharacters;
        hackedSc.Clear();

        for (int i = 0; i < searchableCharacters.Count; i++)
        {
            if ((searchableCharacters[i].scTeamId != playerId) && (!searchableCharacters[i].scIsPlayer) && (Vector3.Distance(myTransform.position, searchableCharacters[i].scTransform.position) < hackDistance))
            {
                hackedSc.Add(searchableCharacters[i]);
            }
        }

		for (int i = 0; i < hackedSc.Count; i++)
		{
			if (hackedSc[i] != null)
			{
				ai = hackedSc[i].GetComponent<Ai>();
				
				if (ai != null && ai.isActiveAndEnabled)
				{
					actorPower = hackedSc[i].scPower;
					// A power of zero is treated as 1, so the divisor below is 1 and not 0.
					if (actorPower == 0)
					{
						actorPower = 1;
					}

					// Stronger targets are hacked for less time: with hackTime 15, power 1 gives
					// 15 s and power 100 gives 15 / 100^0.15, about 7.5 s.
					actHackTime = hackTime / Mathf.Pow(actorPower, 0.15f);

					ai.Hack(playerId, actHackTime);
			
					hackEffect = hitEffectPrefab.Spawn(hackedSc[i].scTransform.position, Quaternion.Euler(0, Random.Range(0, 360), 0));
					hackEffectHE = hackEffect.GetComponent<HitEffect>();

					if (hackEffectHE != null)
					{
						// The effect's lifetime matches the hack duration.
						hackEffectHE.maxLifeTime = actHackTime;
					}
			
					// Parenting makes the effect follow the hacked character.
					hackEffect.transform.SetParent(hackedSc[i].scTransform);
				}
			}
			// Yields after each target, spreading the work over frames.
			yield return null;
		}

        lifeTime = 0f;
        while (lifeTime < totalLifeTime)
        {
            lifeTime += Time.deltaTime;
            yield return null;
        }
        gameObject.SetActive(false);
    }


    protected override void FindComponents()
    {
        myTransform = GetComponent<Transform>();
    }
}
