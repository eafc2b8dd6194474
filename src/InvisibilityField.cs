/*
 * Hides every searchable character whose scPlayerId matches the owner's once prewarmTime has
 * passed. It sets the character's IsInvisible flag, hides its health slider and shield, and swaps
 * its materials. When totalLifeTime is up the object deactivates, and OnDisable undoes all of
 * this. The owner comes from the CharacterStats on the root object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InvisibilityField : MonoBehaviour {

    public float totalLifeTime = 5f;
    public float prewarmTime = 0.3f;
    public Material invisibleMaterial;

    private float lifetime;
    private MaterialManager mm;
    private ComponentFinder cf;
    private CharacterStats cs;
    private HealthSlider hs;
    private Transform forceFieldTransform;
    private SearchableCharacter searchableCharacter;
    private Transform myTransform;
    private ForceFieldNetworked ffn;
    private ulong myPlayerId;

    private List<SearchableCharacter> searchableCharacters = new List<SearchableCharacter>();

    private void Awake()
    {
        myTransform = transform;
        mm = myTransform.root.GetComponent<MaterialManager>();
        cs = myTransform.root.GetComponent<CharacterStats>();
    }

    private void OnEnable()
    {
        StartCoroutine(ForceFieldLifetime());
        // The owner id is read on each enable, so it follows the character this field sits under.
        myPlayerId = cs.MySearchableCharacter.scPlayerId;
    }

    protected IEnumerator ForceFieldLifetime()
    {
        lifetime = 0;
        while (lifetime < prewarmTime)
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        SetInvisibility(true);

        lifetime = 0;
        // The visible phase is what remains after prewarm: 5 - 0.3 = 4.7 s.
        while (lifetime < (totalLifeTime - prewarmTime))
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        gameObject.SetActive(false);
    }

    private void SetInvisibility(bool isInvisible)
    {
        searchableCharacters = CharacterStats.searhableCharacters;

        for (int i = 0; i < searchableCharacters.Count; i++)
        {
            searchableCharacter = searchableCharacters[i];
            if (searchableCharacter.scPlayerId == myPlayerId)
            {
                searchableCharacter.IsInvisible = isInvisible;

                hs = searchableCharacter.GetComponent<CharacterStats>().HealthSlider;
                if (hs != null)
                {
                    hs.SetInvisible(isInvisible);
                }

                cf = searchableCharacter.GetComponent<ComponentFinder>();
                if (cf != null)
				{
					// ComponentFinder supplies the character's shield transform, if it has one.
					forceFieldTransform = cf.ForceField();
					if (forceFieldTransform != null)
					{
						ffn = forceFieldTransform.GetComponent<ForceFieldNetworked>();
						if (ffn != null)
						{
							// On unhiding, the shield's own rule shows it again only if that
							// shield is still enabled.
							ffn.SetInvisible(isInvisible);
						}
					}
				}

                mm = searchableCharacter.GetComponent<MaterialManager>();
                // A missing MaterialManager skips only the material swap; the flag, slider and
                // shield have already been handled.
                if (mm == null)
                {
                    continue;
                }

                if (isInvisible)
                {
                    mm.ChangeMaterials(invisibleMaterial, true);
                }
                else
                {
                    mm.ResetMaterials();
                }
            }
        }
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        // Any deactivation, by timeout or otherwise, restores visibility.
        SetInvisibility(false);
    }
}
