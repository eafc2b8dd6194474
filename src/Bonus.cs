/*
 * A pickup that settles one unit above the ground below it, gets pushed in a random flat direction
 * and destroys itself after 30 s. The first player to touch its trigger becomes the target. The
 * pickup then glides toward that player and, within 0.7 units, applies its effect once and
 * destroys itself. In a local game Update does this and calls RecieveBonus directly; when
 * networked, the owner's OwnerUpdate sends it as an RPC.
 */
using UnityEngine;
using System.Collections;
using BeardedManStudios.Network;

public class Bonus : NetworkedMonoBehavior {

	public int bonusValue = 1;
	public Bonus_type bonus_type;
	Transform target;
	Transform myTransform;
	GameObject reciever;
	CharacterStats characterStats;
    NetworkAgent targetNetworkAgent;
    WeaponManager weaponManager;
	float maxLifeTime = 30f;
	bool cooldown;
	bool bonusGiven;
	bool localGame;

	void Awake ()
	{
		myTransform = GetComponent <Transform> ();
	}

	void OnEnable ()
	{
		target = null;

		StopAllCoroutines ();
		StartCoroutine (LifeTime ());

		RaycastHit hit;
		if(Physics.Raycast(transform.position, -Vector3.up, out hit, 10f))
		{
			// Only a hit within 10 units below counts; otherwise the height is left unchanged.
			myTransform.position = new Vector3 (myTransform.position.x, hit.point.y + 1f, myTransform.position.z);
		}

		// A fixed impulse of 10 in a random horizontal direction.
		Vector3 randomVector = new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f)).normalized * 10f;
		GetComponent<Rigidbody>().AddForce(randomVector, ForceMode.Impulse);

		if(Networking.PrimarySocket == null)
		{
			localGame = true;
		}
	}

	public string StringBonusType ()
	{
		return bonus_type.ToString();
	}

	protected override void OwnerUpdate ()
	{
		base.OwnerUpdate ();
		if(localGame)
		{
			return;
		}

		if(target == null)
		{
			return;
		}

		// Moves a share of the remaining distance each frame: at 60 fps, about a sixth.
		myTransform.position = Vector3.Lerp (transform.position, target.position, Time.deltaTime * 10f);
		if(Vector3.Distance(transform.position, target.position) < 0.7f)
		{
			RPC ("RecieveBonus", StringBonusType());
			Networking.Destroy (this);
		}
	}

	void Update ()
	{
        if (!localGame)
        {
            return;
        }

		if(target == null)
		{
			return;
		}

		myTransform.position = Vector3.Lerp (transform.position, target.position, Time.deltaTime * 10f);
		if(Vector3.Distance(transform.position, target.position) < 0.7f)
		{
			RecieveBonus (StringBonusType());
			Networking.Destroy (this);
		}
	}

	void OnTriggerEnter (Collider other) {
		// Locks onto the first player's root only; later players are ignored until OnEnable clears
		// the target.
		if(other.GetComponent<PlayerController>() != null && target == null)
		{
			target = other.transform.root;
            targetNetworkAgent = target.GetComponent<NetworkAgent>();
            characterStats = target.GetComponent<CharacterStats> ();
            weaponManager = target.GetComponent<WeaponManager>();
        }
	}

	void OnDisable()
	{
		StopAllCoroutines ();
	}

	IEnumerator LifeTime ()
	{
		float lifetime = 0f;
		while (lifetime < maxLifeTime) 
		{
			lifetime += Time.deltaTime;
			yield return null;
		}
		Networking.Destroy (this);
	}

	[BRPC]
	void RecieveBonus (string bonusType)
	{
		// Stops the effect from being applied twice, for example if the RPC arrives more than
		// once.
		if(bonusGiven)
		{
			return;
		}

		// The strings match Bonus_type names through ToString. Any failure inside a case is
		// swallowed, and the bonus still counts as given.
		try {    
			switch(bonusType)
			{
			case "health":
				try {
					characterStats.TakeHealth();
				} catch {
					Debug.Log("can't recieve health bonus");
				}
				break;
			case "force_field":
				try {
                    if(!localGame)
                    {
					    targetNetworkAgent.RPC ("TurnOnForceField");
                    }
                    else
                    {
                        targetNetworkAgent.TurnOnForceField();
                    }
				} catch {
					Debug.Log("can't activate force field");
				}
				break;
			case "ammo_rocket":
				weaponManager.RecieveAmmoBonus(WeaponManager.WeaponType.Explosive, true);
				break;
			case "ammo_energy":
				weaponManager.RecieveAmmoBonus(WeaponManager.WeaponType.Energy, true);
				break;
			case "ammo_drone":
				weaponManager.RecieveSpecialBonusAmmo(1, true);
				break;
			case "crystals":
				characterStats.RecieveBonusCrystals(1);
				break;
			}
		} catch {}

		bonusGiven = true;
	}

	/// <summary>
	/// Member names are sent as strings and matched in RecieveBonus, so renaming one breaks its
	/// effect.
	/// </summary>
	public enum Bonus_type {
		health,
		ammo_rocket,
		ammo_energy,
		ammo_drone,
		force_field,
		crystals
	}
}
