/*
 * Draws a visual-only bullet. A child object slides along local z until it covers hitDistance;
 * then its renderers hide while the trail expires or fades, after which the object resets its
 * rotation and is recycled. Update runs a state machine: 0 skips a frame, 1 takes the first step,
 * 2 travels and 3 waits. OnEnable rewinds position, renderers and trail so a recycled instance
 * starts fresh. FindComponents, run once in Awake, sets how long state 3 lasts and saves the
 * trail's original alphas.
 */
using UnityEngine;

public class FakeFastBullet : MonoBehaviour {
	public float fakeBuletSpeed = 300f, curveStep = 2f, curvePower = 0.2f, trailChance = 1f;
	float travelledDistance = 0;
	float trDistrtDist = 0;
	Transform myTransform;

    [Header("If >0f, trail disappears slowly in that time, if 0f, desappears in simple way")]
	public float fadeTime;
	GradientAlphaKey[] initialAlphaKeys;
	float[] initialAlphas;
	GradientAlphaKey[] tempAlphaKeys;
	Gradient gradient;
	int gradCount;

	float alphaProp;
    int stateId;

	public Transform fakeBullet;
	public TrailRenderer myTrailRenderer;
	public Transform trailTransform;
    public bool rotateTrail, curveTrail2d;
    public float rotateTrailSpeed;

	float hitDistance = 30;
	float waitBeforeDestroyTime, maxWaitBeforeDestroyTime;
    Vector3 fakeBuletSpeedVector;
    bool makeCurveTrail;

	Renderer myRenderer;
	LineRenderer myLineRenderer;

	void Awake () {
		FindComponents ();
	}

	/// <summary>
	/// Stops one unit short of the given range: SetDistance(50) ends travel after 49 units, about
	/// 0.16 s at the default speed of 300.
	/// </summary>
	public void SetDistance(float _distance) {
		hitDistance = _distance - 1f;
	}

	void OnEnable () {

		travelledDistance = 0f;
		fakeBullet.localPosition = Vector3.zero;
		fakeBullet.localRotation = Quaternion.identity;
		if (myRenderer != null) {
			myRenderer.enabled = true;
		}
		if (myLineRenderer != null)
		{
			myLineRenderer.enabled = true;
		}
		if (myTrailRenderer != null) {
			gradient = myTrailRenderer.colorGradient;
			// With trailChance below 1, the trail shows on that share of the shots.
			if (trailChance < 1f) {
				if (Random.Range(0f, 1f) < trailChance) {
					myTrailRenderer.enabled = true;		
					if (fadeTime > 0f) {
						ResetTrailGradient ();
					}
					myTrailRenderer.Clear ();
				} else {
					myTrailRenderer.enabled = false;				
				}
			} else {
				if (fadeTime > 0f) {
					ResetTrailGradient ();
				}
				myTrailRenderer.Clear ();
			}
		} 
		stateId = 0;
       
	}

    void Update()
    {
        // The first enabled frame only advances the state, so movement starts a frame later.
        if (stateId == 0)
        {
            stateId = 1;
            return;
        }
        if (stateId == 1)
        {
            if (makeCurveTrail)
            {
                // Gives the trail a random roll between 0 and 90 degrees for each shot and centres
                // it before jitter begins.
                trailTransform.localRotation = Quaternion.Euler(0f, 0f, Random.Range(0f, 90f));
                trailTransform.localPosition = Vector3.zero;
            }
            fakeBullet.localPosition += fakeBuletSpeedVector * Time.deltaTime;
            travelledDistance += Time.deltaTime * fakeBuletSpeed;
            stateId = 2;
        }
        else if (stateId == 2)
		{
			if (travelledDistance < hitDistance) {
                fakeBullet.localPosition += fakeBuletSpeedVector * Time.deltaTime;
				travelledDistance += Time.deltaTime * fakeBuletSpeed;
				if (makeCurveTrail) {
                    // Every curveStep units of travel, the trail moves to a new random offset.
                    // With curveTrail2d it is within ±curvePower in x and y; otherwise it is in x
                    // only. With rotateTrail, the bullet also rolls by rotateTrailSpeed degrees
                    // and the offset stays between 0.75 and 1 × curvePower.
                    if (trDistrtDist > curveStep)
                    {
                        trDistrtDist = 0f;
                        if (curveTrail2d)
                        {
                            trailTransform.localPosition = new Vector3(Random.Range(-curvePower, curvePower), Random.Range(-curvePower, curvePower), 0f);
                        }
                        else if (rotateTrail)
                        {
                            fakeBullet.Rotate(0f, 0f, rotateTrailSpeed);
                            trailTransform.localPosition = new Vector3(Random.Range(curvePower*0.75f, curvePower), 0f, 0f);
                        }
                        else {
                        trailTransform.localPosition = new Vector3(Random.Range(-curvePower, curvePower), 0f, 0f);
                        }
                    }
					trDistrtDist += Time.deltaTime * fakeBuletSpeed;
				
				}

			} else {
                
				// Reaching hitDistance hides the body but keeps the trail, so the trail can finish
				// on screen during state 3.
				if (myRenderer != null) {
					myRenderer.enabled = false;
				}
				if (myLineRenderer != null) {
					myLineRenderer.enabled = false;
				}
				waitBeforeDestroyTime = 0f;
                stateId = 3;
			}

		} else if (stateId == 3){
            if (waitBeforeDestroyTime < maxWaitBeforeDestroyTime)
            {
				waitBeforeDestroyTime += Time.deltaTime;
				if (fadeTime > 0f && myTrailRenderer.enabled) {
					// Inner alpha keys scale down linearly while the first and last keys stay
					// unchanged: with fadeTime 0.5, at 0.25 s a key that started at 0.8 is at 0.4.
					alphaProp = 1f - (waitBeforeDestroyTime / maxWaitBeforeDestroyTime);
					for (int i = 0; i < tempAlphaKeys.Length; i++) {
						if (i != 0 && i != (gradCount - 1)) {
							tempAlphaKeys [i].alpha = initialAlphas [i] * alphaProp;
						}
					}
					gradient.alphaKeys = tempAlphaKeys; 
					myTrailRenderer.colorGradient = gradient;

				}

			} else {
                myTransform.rotation = Quaternion.identity;
                gameObject.Recycle ();
            }

		}
	}

	/// <summary>
	/// Restores the saved alphas so the previous shot's fade does not carry over. It expects
	/// initialAlphas, filled in FindComponents when fadeTime &gt; 0, to have one entry per key.
	/// </summary>
	void ResetTrailGradient() {
		gradient = myTrailRenderer.colorGradient;
		tempAlphaKeys = gradient.alphaKeys;
		for (int i=0;i<tempAlphaKeys.Length;i++)
		{
			tempAlphaKeys[i].alpha = initialAlphas[i];
		}
		gradient.alphaKeys = tempAlphaKeys; 
		myTrailRenderer.colorGradient = gradient;
	}

    void OnDisable()
    {
   }
	 
	void FindComponents() {
		myTransform = transform;

		if (myTrailRenderer == null) {
			myTrailRenderer = fakeBullet.GetComponentInChildren<TrailRenderer> ();
		}  


		myRenderer = fakeBullet.GetComponent<Renderer> ();
        myLineRenderer = fakeBullet.GetComponent<LineRenderer>();
		// A renderer that starts disabled is treated as absent, so OnEnable never switches it on.
		if (myRenderer != null && !myRenderer.enabled) {
			myRenderer = null;
		}

		if (myTrailRenderer != null) {
			// Without fading, state 3 waits for the trail's own lifetime. With fading, the trail
			// lives twice fadeTime, so the fade, which lasts fadeTime, runs while the trail is
			// still visible.
			maxWaitBeforeDestroyTime = myTrailRenderer.time;
			if (fadeTime > 0f) {
				myTrailRenderer.time = fadeTime * 2f;
				maxWaitBeforeDestroyTime = fadeTime;
				initialAlphaKeys = myTrailRenderer.colorGradient.alphaKeys;			
				gradCount = initialAlphaKeys.Length;
				initialAlphas = new float[gradCount];
				for (int i = 0; i<initialAlphas.Length; i++) {
					initialAlphas [i] =  initialAlphaKeys [i].alpha;
				}
			}


		} else {
			maxWaitBeforeDestroyTime = 0f;
		}

        // Built once here. Update counts distance with fakeBuletSpeed but moves the bullet by this
        // vector.
        fakeBuletSpeedVector = new Vector3(0f, 0f, fakeBuletSpeed);

        makeCurveTrail = trailTransform != null;
	}

}
