/*
 * Runs a shield whose scale stands for its remaining strength. The locally controlled copy works
 * out the scale and writes it to the NetworkAgent, and other copies read it from there. Damage
 * shrinks the scale, it regrows after a delay since the last hit, and below disableSize the
 * renderer and collider are switched off. Each enable restarts StartTimer, which settles
 * localControl and, for the local copy only, runs LifeTime to collapse the shield at the end of
 * maxLifeTime.
 */
using System.Collections;
using UnityEngine;

public class ForceFieldNetworked : ForceField
{
    public float maxLifeTime = 10.0f;
	public float timeUntillRegen;
	public float startSize = 1.0f;
	public float disableSize = 0.05f;
	public float startHp = 300.0f;
    public float startDelay;
    
	private AudioSource audioEffect;
	private Renderer rend;
	private Collider col;
	private Transform myTransform;

	private float halfDamage;
	private float timeBeforeCollapse = 0.5f;
	private float collapseCoef;
	private float lifetime;
	private float timeFromLastHit;
	private float forceFieldScale;
	private float localForceFieldScale;
	private float startFFScale;
	private NetworkAgent networkAgent;
	private bool localControl;
	private bool lastScaleChecked;
	private bool forceFieldEnabled;
	private bool lifeTimeIncreased;
	private bool collapsing;
	private Vector3 startSizeV3;


	private void Awake() 
    {
		col = GetComponent<Collider>();
		audioEffect = GetComponent<AudioSource>();
		rend = GetComponentInChildren<MeshRenderer>();
		myTransform = GetComponent<Transform>();

		startSizeV3 = new Vector3(startSize, startSize, startSize);

		// Registers itself on the root NetworkAgent, which is where PerksManager picks it up.
		networkAgent = transform.root.GetComponent<NetworkAgent>();
		if (networkAgent != null)
		{
			networkAgent.ForceFieldNetworked = this;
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


	private void Update()
	{
		if (networkAgent == null)
		{
			return;
		}

		if (localControl)
		{
			timeFromLastHit -= Time.deltaTime;
			// Clamped to zero so that the exact comparison with 0f below can become true.
			timeFromLastHit = (timeFromLastHit < 0) ? 0 : timeFromLastHit;

			// Regrows at 0.2 scale per second, so going from 0 to full takes 5 seconds. A zero
			// timeUntillRegen turns regrowth off, and so does the collapse at the end of the lifetime,
			// until a recharge.
			if (timeFromLastHit == 0f && timeUntillRegen != 0f && !collapsing)
			{
				forceFieldScale = forceFieldScale + (0.2f * Time.deltaTime);
			}

			forceFieldScale = (forceFieldScale > 1) ? 1 : forceFieldScale;
			networkAgent.ForceFieldScale = forceFieldScale;
		}
		else
		{
			forceFieldScale = networkAgent.ForceFieldScale;
		}

		// Remote copies follow the same enable and disable rule, using the scale read from the
		// agent.
		if (forceFieldScale < disableSize)
		{
			EnableForceField(false);
		}
		else
		{
			if (!forceFieldEnabled)
			{
				EnableForceField(true);
			}

			if (localForceFieldScale != forceFieldScale)
			{
				// Eases the shown scale toward the target by a deltaTime*10 fraction each frame.
				// At 60 fps that closes about a sixth of the gap per frame, so the shown scale
				// approaches the target over several frames instead of jumping.
				localForceFieldScale = Mathf.Lerp(localForceFieldScale, forceFieldScale, Time.deltaTime * 10);
				ApplyScale(localForceFieldScale);
			}
		}
	}


	public void SetInvisible(bool invisible)
	{
		// When unhiding, the renderer comes back only if the field is enabled, so a collapsed
		// shield stays hidden.
		if (invisible)
		{
			rend.enabled = false;
		}
		else if (forceFieldEnabled)
		{
			rend.enabled = true;
		}
	}

	
	public void IncreaseMaxLifetime(float _coeff)
	{
		// Applies once per instance: 10 s with a coefficient of 0.5 becomes 15 s, and later calls
		// change nothing.
		if (!lifeTimeIncreased)
		{
			maxLifeTime = maxLifeTime * (1.0f + _coeff);
			lifeTimeIncreased = true;
		}
	}


	private void OnEnable()
	{
		if (SettingsManager.enableSounds && audioEffect != null)
		{
			audioEffect.Play();
		}

		// Every enable recharges the shield after startDelay, and OnDisable stops that wait.
		StartCoroutine(RechargeCor());
	}


	private IEnumerator RechargeCor()
	{
		yield return new WaitForSeconds(startDelay);
		RechargeForceField();
	}


	private void OnDisable()
	{
		StopAllCoroutines();
	}


	public override void RechargeForceField()
	{
		// Clearing collapsing lets Update's regrowth run again.
		collapsing = false;
		EnableForceField(true);
		forceFieldScale = startSize;
	}


	public override void RecieveDamage(float damage)
	{
		if (localControl)
		{
			halfDamage = damage * 0.5f;
			// Damage is halved and measured against 1.2 times startHp. With damage 100, startHp
			// 300 and startSize 1, the scale drops by 50/360, about 0.139, so a full shield
			// absorbs 720 raw damage.
			forceFieldScale = forceFieldScale - startSize * (halfDamage / (startHp * 1.2f));
			forceFieldScale = (forceFieldScale < 0f) ? 0f : forceFieldScale;

			// Each hit adds 3 s to the regrowth delay, and the total is capped at timeUntillRegen.
			timeFromLastHit += 3f;
			timeFromLastHit = (timeFromLastHit > timeUntillRegen) ? timeUntillRegen : timeFromLastHit;
		}
	}


	private void EnableForceField(bool enable)
	{
		if (enable)
		{
			// These coroutines are started and stopped by name, so a re-enable restarts the timer
			// and the lifetime instead of stacking copies.
			StopCoroutine("StartTimer");
			StopCoroutine("LifeTime");
			StartCoroutine("StartTimer");
			rend.enabled = true;
			col.enabled = true;
			forceFieldEnabled = true;
		}
		else
		{
			// Disabling stops LifeTime but leaves a pending StartTimer running.
			StopCoroutine("LifeTime");
			rend.enabled = false;
			col.enabled = false;
			forceFieldEnabled = false;
		}
	}


	private void ApplyScale(float scale)
	{
		myTransform.localScale = startSizeV3 * scale;
	}


	private IEnumerator LifeTime()
	{
		// A maxLifeTime of zero means the shield never times out.
		if (maxLifeTime == 0f)
		{
			yield break;
		}

		lifetime = 0f;
		lastScaleChecked = false;
		
		while (lifetime < maxLifeTime)
		{
			lifetime += Time.deltaTime;
		
			// With maxLifeTime 10 and timeBeforeCollapse 0.5, from 9.5 s the scale is captured
			// once and then falls linearly: at 9.75 s it is half the captured value, and at 10 s
			// it is zero.
			if (lifetime > (maxLifeTime - timeBeforeCollapse))
			{
				if (!lastScaleChecked)
				{
					startFFScale = forceFieldScale;
					lastScaleChecked = true;
					collapsing = true;
				}

				forceFieldScale = startFFScale * ((maxLifeTime - lifetime) / timeBeforeCollapse);
			}

			yield return null;
		}

		EnableForceField(false);
	}


	private IEnumerator StartTimer()
	{
		// Two frames pass before the agent is looked up and its LocalControl is read.
		yield return null;
		yield return null;

		if (networkAgent == null)
		{
			networkAgent = transform.root.GetComponent<NetworkAgent>();
		}

		if (networkAgent != null)
		{
			localControl = networkAgent.LocalControl;
		}
		else
		{
			// Without an agent the shield is treated as remote, so LifeTime never starts.
			localControl = false;
		}

		if (localControl)
		{
			StartCoroutine("LifeTime");
		}
	}
}
