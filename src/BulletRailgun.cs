/*
 * A railgun shot that, one frame after it is enabled, raycasts along its forward axis up to 50
 * units and damages what it hits, one hit per frame, nearest first. After that it fades its beam
 * and returns itself to a pool. FindComponents caches the LineRenderer, its position count and the
 * starting alpha of each gradient key. OnEnable restores those alphas and restarts the Hit
 * coroutine, so a reused bullet starts fresh. Hit sets the beam end to shootDistance and trims it
 * to the last damaged hit when maxHitCount is reached.
 */
using UnityEngine;
using System.Collections;

public class BulletRailgun : Bullet
{
	public float maxHitCount;
	public float maxBeamPower = 0.7f; //Defines the power of laser beam. Not currently used.
	public float fadeTime = 2f;
	/// <summary>
	/// FindComponents replaces this with fadeTime when fadeTime is above zero, so the fade lasts
	/// that long. Otherwise the beam stays 0.5 seconds without fading.
	/// </summary>
	private float maxLifeTime = 0.5f;
	
	private LineRenderer lineRenderer;
	private float beamPower;
	private Quaternion rotation;
	private RaycastHit[] hits;
	private RaycastHit rcHit;
	
	private GradientAlphaKey[] initialAlphaKeys;
	/// <summary>
	/// Starting alpha of each gradient key, read once so every reuse of the pooled bullet can
	/// restore it after a fade.
	/// </summary>
	private float[] initialAlphas;
	private GradientAlphaKey[] tempAlphaKeys;
	private Gradient gradient; 
	private int gradCount;
	private float alphaProp;
	
	private float minDist;
	private float hitDistance;
	private int lineRendererPosCount;

	protected override void FindComponents() {
		base.FindComponents();
		myTransform = gameObject.GetComponent<Transform>();
		lineRenderer = gameObject.GetComponent<LineRenderer>();
		
		
		if(fadeTime > 0){
			this.maxLifeTime = fadeTime;
			initialAlphaKeys = lineRenderer.colorGradient.alphaKeys;
			gradCount = initialAlphaKeys.Length;
			initialAlphas = new float[gradCount];
			for(int i = 0; i < initialAlphas.Length; i++){
				initialAlphas[i] = initialAlphaKeys[i].alpha;
			}
		}
		
		if(lineRenderer != null){
			lineRendererPosCount = lineRenderer.positionCount;
		}
	}
	
	void Start() {
		// Pools ten instances of the hit effect up front.
		hitEffectPrefab.CreatePool(10);
	}

	void OnEnable() {
		if(lineRenderer != null){
			gradient = lineRenderer.colorGradient;
			lineRenderer.enabled = true;
			
			if(fadeTime > 0){
				ResetLineGradient();
			}
		}
		
		// Stopping first keeps a reused bullet from running two Hit coroutines at once.
		StopAllCoroutines();
		
		StartCoroutine(Hit());
	}

	void OnDisable() {
		StopAllCoroutines();
	}
	
	private void ResetLineGradient(){
		gradient = lineRenderer.colorGradient;
		tempAlphaKeys = gradient.alphaKeys;
		for(int i = 0; i < tempAlphaKeys.Length; i++){
			tempAlphaKeys[i].alpha = initialAlphas[i];
		}
		gradient.alphaKeys = tempAlphaKeys;
		lineRenderer.colorGradient = gradient;
	}

	IEnumerator Hit() {
		//Wait a single frame. When line renderer has no position yet correctly, it doesn't set its rotation, so wait a single frame
		yield return null;
		
		hits = Physics.RaycastAll(myTransform.position, myTransform.forward, 50f, layerMask);
		// RaycastAll gives the hits in no set order; nearest first, the cap stops at the nearest.
		System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
		rcHit = new RaycastHit();
		int counter = 0;
		float distProportion = 0f;
		if(hits.Length > 0){
			rcHit = hits[hits.Length - 1];
		}
		// The beam starts at full shootDistance, its inner points again at most 1 unit from each end,
		// and is shortened only when the hit cap is reached.
		lineRenderer.SetPosition(lineRendererPosCount - 1, new Vector3(0, 0, shootDistance));
		if(lineRendererPosCount > 2){
			minDist = Mathf.Min(shootDistance/2f, 1f);
			lineRenderer.SetPosition(1, new Vector3(0, 0, minDist));
			lineRenderer.SetPosition(lineRendererPosCount - 2, new Vector3(0, 0, shootDistance - minDist));
		}
		// Waits one frame between hits, so each frame damages one collider, nearest first.
		while(counter <= hits.Length -1){
			try{
				rcHit = hits[counter];
				if(damage > 0f && reduceDamageWithDistance){
					distProportion= Vector3.Distance(hits[counter].point, myTransform.position) / shootDistance;
					
					if(distProportion < 0.6f){
						distanceDamageReduceCoeff = 1f;
					}
					else{
						// Past 60% of shootDistance, damage falls linearly. At 0.8 the coefficient
						// is (1 - 0.8) / 0.4 = 0.5, and the clamp keeps it from dropping below
						// 0.1.
						distanceDamageReduceCoeff = (1f - distProportion) / 0.4f;
						distanceDamageReduceCoeff = Mathf.Clamp(distanceDamageReduceCoeff, 0.1f, 1f);
					}
				}
				else{
					distanceDamageReduceCoeff = 1f;
				}
				SetDamage(rcHit.collider, rcHit.point, distanceDamageReduceCoeff, true, false, false);
			}
			catch{
			}
			
			yield return null;
			counter++;
			if(counter == maxHitCount){
				
				// rcHit is the last hit damaged, so the beam ends there. At 1.5 units, minDist is
				// 0.75 and both inner points sit at 0.75.
				hitDistance = rcHit.distance;
				lineRenderer.SetPosition(lineRendererPosCount - 1, new Vector3(0, 0, hitDistance));
				
				if(lineRendererPosCount > 2){
					minDist = Mathf.Min(hitDistance/2f, 1f);
					lineRenderer.SetPosition(1, new Vector3(0, 0, minDist));
					lineRenderer.SetPosition(lineRendererPosCount - 2, new Vector3(0, 0, hitDistance - minDist));
				}
		        
		        break;
			}
		}

		float lifeTime = 0;
		while(lifeTime < maxLifeTime){
			if(fadeTime > 0){
				// Halfway through maxLifeTime, alphaProp is 0.5, so each inner key is at half its
				// starting alpha.
				alphaProp = 1 - lifeTime / maxLifeTime;
				for(int i = 0; i < tempAlphaKeys.Length; i++){
					if(i != 0 && i != gradCount - 1){ // It's bugged for first and last alphaKeys therefore except that.
						tempAlphaKeys[i].alpha = initialAlphas[i] * alphaProp;
					}
				}
				gradient.alphaKeys = tempAlphaKeys;
				lineRenderer.colorGradient = gradient;
			}
			lifeTime += Time.deltaTime;
			
			yield return null;
		}
		
		// Returns the bullet to its pool once the fade ends.
		gameObject.Recycle();
	}
	
	
}
