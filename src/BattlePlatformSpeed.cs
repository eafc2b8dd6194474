/*
 * Drives a unit's movement visuals from its root NetworkAgent's linear speed: animator speed or
 * blend value, track speed, and dust or engine particles. A coroutine smooths the speed every
 * frame and applies it every 0.25 s through CheckSpeed. Units flagged static, or with no
 * NetworkAgent on the root, get a frozen animator and hidden particles and never poll.
 */
using System.Collections;
using UnityEngine;

public class BattlePlatformSpeed : MonoBehaviour {

	public float coefficient = 0.9f;
	public bool isStatic;
	public bool animMultipleStates;
	
	public int walkAnimType;

	int speedId;

	Transform battlePlatform;
	NetworkAgent networkAgent;
	TankTrackControl tankTrackControl;
	GameObject moveParticles;
	Animator animator;

	bool ownerPlayer;
	float linearSpeed;
	float stwaitTime;

	float checkSpeedCdTime;
	float checkSpeedCurTime;


	void Awake ()
	{
		checkSpeedCdTime = 0.25f;

		animator = GetComponent<Animator> ();
		ComponentFinder comFinder = GetComponent<ComponentFinder>();
		if(comFinder != null)
		{
			battlePlatform = comFinder.BattlePlatform ();
		}
		else
		{
			battlePlatform = transform.Find ("BattlePlatform");
		}
		networkAgent = transform.root.gameObject.GetComponent<NetworkAgent>();
		tankTrackControl = GetComponent<TankTrackControl>();

		// Static handlers;

		if(networkAgent == null)
		{
			isStatic = true;
		}
		// Dust, engine particles:
		if(battlePlatform != null)
		{
			// Only direct children are searched, and the first one named "MovingDust" or "Engine"
			// wins.
			foreach(Transform child in battlePlatform)
			{
				if(child.name == "MovingDust" || child.name == "Engine")
				{
					moveParticles = child.gameObject;
					break;
				}
			}
		}
	}
	
	void OnEnable ()
	{
		if(animator != null)
		{
			speedId = Animator.StringToHash ("Speed");
			if(walkAnimType != 0)
			{
				animator.SetInteger("WalkType", walkAnimType);
			}

			// Both modes start the animator at zero whether static or not; moving units get their
			// real value from the first CheckSpeed, 0.25 s later.
			if(isStatic)
			{
				if(animMultipleStates)
				{
					animator.SetFloat(speedId, 0f);
				}
				else
				{
					animator.speed = 0f;
				}
			}
			else
			{
				if(animMultipleStates)
				{
					animator.SetFloat(speedId, 0f);
				}
				else
				{
					animator.speed = 0f;
				}
			}
		}
        
		if(!isStatic)
		{
			StartCoroutine (CheckSpeedCor ());
		}
		else
		{
			if(moveParticles != null)
			{
				moveParticles.gameObject.SetActive(false);
			}
		}
	}
	
	void OnDisable()
	{
        StopAllCoroutines ();
    }

    IEnumerator CheckSpeedCor()
    {
		while(true)
		{
			checkSpeedCurTime = 0;
			while(checkSpeedCurTime < checkSpeedCdTime)
			{
				checkSpeedCurTime += Time.deltaTime;
				// Mathf.Lerp clamps its factor to 1, so at 60 fps (a factor of about 1.7) this
				// copies the network speed outright; smoothing only applies above 100 fps.
				linearSpeed = Mathf.Lerp(linearSpeed, networkAgent.LinearMovingSpeed, Time.deltaTime * 100f);
				yield return null;
			}

			CheckSpeed();
		}
	}

    void CheckSpeed ()
    {
        // Control movement part animation if exist
        if (animator != null) {
            if (animMultipleStates) {
                // With the blend-tree mode, speeds below 1.01 give the animator 0.99 so the idle
                // value is constant; the tracks and dust still get the real speed.
                animator.SetFloat (speedId, (linearSpeed < 1.01f ? 0.99f : linearSpeed) * coefficient);
            } else {
                // Example: speed 2 with the default coefficient 0.9 plays the animation at 1.8
                // times normal speed.
                animator.speed = linearSpeed * coefficient;
            }
        }

        // Control TankTrackControl
        if (tankTrackControl != null) {
            tankTrackControl.Speed = linearSpeed;
        }

        // Control movement particles
        if (moveParticles != null) {
            // Particles turn on at once above 0.15, but turn off only through
            // DisableMoveParticles.
            if (linearSpeed > .15f) {
                if (!moveParticles.activeSelf) {
                    moveParticles.SetActive (true);
                }
            } else if (moveParticles.activeSelf) {
                StartCoroutine (DisableMoveParticles ());
            }
        }
    }

	IEnumerator DisableMoveParticles ()
	{
		// Waits one check period and then rechecks the speed, so a brief slowdown does not hide
		// the particles.
		float disableTime = 0;
		while(disableTime < checkSpeedCdTime)
		{
			disableTime += Time.deltaTime;
			yield return null;
		}

		if (linearSpeed <= .15f)
			moveParticles.gameObject.SetActive (false);
	}
}
