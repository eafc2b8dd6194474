/*
 * Runs a shield that grows from zero to fullSize over prewarmTime, holds, shrinks back over
 * prewarmTime and then deactivates itself, so one cycle lasts totalLifeTime. Each enable restarts
 * the cycle and sets the team layer.
 */
using UnityEngine;
using System.Collections;

public class ForceFieldSimple : ForceField {

    public float fullSize = 1.0f;
    public float totalLifeTime = 5.0f;
    public float prewarmTime = 0.5f;

    private float lifetime;

    private float size;
    private Transform myTransform;
    private NetworkAgent networkAgent;

    private void Awake() {
        myTransform = transform;

        // Registers itself on the root NetworkAgent when one exists.
        networkAgent = transform.root.GetComponent<NetworkAgent>();
        if (networkAgent != null)
        {
            networkAgent.ForceFieldSimple = this;
        }
    }

    public override void CheckLocalControl()
    {
        base.CheckLocalControl();

        if (networkAgent != null)
        {
            // A shield on the local player's team goes to layer 21 and any other goes to layer 22.
            if (networkAgent.TeamId == PlayerSpawner.TeamId)
            {
                gameObject.layer = 21;
            }
            else
            {
                gameObject.layer = 22;
            }
        }
    }


	private void OnEnable()
	{
		StartCoroutine(ForceFieldLifetime());
        // The layer is set on every enable as well as in CheckLocalControl.
        if (networkAgent != null)
        {
            if (networkAgent.TeamId == PlayerSpawner.TeamId)
            {
                gameObject.layer = 21;
            }
            else
            {
                gameObject.layer = 22;
            }
        }
	}


	protected IEnumerator ForceFieldLifetime() {
		lifetime = 0;

		while (lifetime < prewarmTime)
		{
			lifetime += Time.deltaTime;
			// With prewarmTime 0.5 and fullSize 1, the size is 0.5 at 0.25 s.
			size = lifetime / prewarmTime * fullSize;
			myTransform.localScale = new Vector3(size, size, size);
			yield return null;
		}

		lifetime = 0;
		// The hold phase takes whatever the two ramps leave: 5 - 2*0.5 = 4 s.
		while (lifetime < (totalLifeTime - (2 * prewarmTime))) {
			lifetime += Time.deltaTime;
			yield return null;
		}

		lifetime = 0;
		while (lifetime < prewarmTime)
		{
			lifetime += Time.deltaTime;
			// Mirrors the grow phase, going from fullSize down to zero.
			size = (prewarmTime - lifetime) / prewarmTime * fullSize;
			myTransform.localScale = new Vector3(size, size, size);
			yield return null;
		}
		gameObject.SetActive(false);
	}
	

	public override void RecieveDamage(float damage)
	{
		base.RecieveDamage(damage);
	}


	private void OnDisable()
	{
		StopAllCoroutines();
	}
}
