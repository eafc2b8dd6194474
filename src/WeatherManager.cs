/*
 * Runs an endless dry/wet cycle from a coroutine started on enable. The light holds its dry
 * intensity for a random interval. A second random interval is then split into tenths: one tenth
 * fades the light toward the wet intensity, eight tenths run the particle effect, and one tenth
 * fades back. After emission stops, it waits out the longest particle lifetime and then hides the
 * effect. EnableWeatherManager resets the cycle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WeatherManager : MonoBehaviour {

	public float		maxStepTime;

	public GameObject	weatherEffect;
	public Light		mainGameLight;
	public float		effectOffLightPower;
	public float		effectOnLightPower;


	bool	isRain;
	bool	controlLight;

	float	nextRainTime;
	float	partTime;
	float	endTime;

	float	lifetime;

	float	rainTime;
	float	sunTime;

	float	LightPower;
	float	difLightPower;

	float	psDisableLifetime;
	float	maxPsLifeTime;

	List<MyParticleSystem> particleEmitters = new List<MyParticleSystem>();

	void OnEnable()
	{
		difLightPower = effectOffLightPower - effectOnLightPower;

		var pss = weatherEffect.GetComponentsInChildren<ParticleSystem>(true);

		foreach( var emmitter in pss)
		{
			particleEmitters.Add( new MyParticleSystem(emmitter) );
			// Only constant start lifetimes are read; the largest bounds how long emitted
			// particles can outlive their emission.
			if (emmitter.main.startLifetime.constant > maxPsLifeTime)
				maxPsLifeTime = emmitter.main.startLifetime.constant;
		}
		
		controlLight = mainGameLight != null;

		weatherEffect.SetActive(false);
		StartCoroutine( WeatherChangeCor() );
	}

// Yield control
	IEnumerator WeatherChangeCor()
	{
		while ( true )
		{
//Cicle timer
			sunTime = GetNextRainTime();
			lifetime = 0;
//Light timer
			LightPower = effectOffLightPower;

			if (controlLight)	mainGameLight.intensity = LightPower;

			yield return new WaitForSeconds(sunTime);
//Cicle timer
			rainTime = GetNextRainTime();
			lifetime = 0;
//Light on timer
			partTime = rainTime/10;

			while	( lifetime < partTime )
			{
				// At lifetime = partTime/2 this gives the midpoint between the two intensities.
				LightPower = effectOffLightPower - difLightPower * (lifetime/partTime);
				if (controlLight)	mainGameLight.intensity = LightPower;
				yield return null;
				lifetime += Time.deltaTime;
			}

			foreach( var emmitter in particleEmitters )
				emmitter.EnablePS();				//enable effect!
			weatherEffect.SetActive(true);
//Rain timer
			lifetime = 0;
			partTime = rainTime/10;

			while	( lifetime < partTime*8 )
			{
				yield return null;
				lifetime += Time.deltaTime;
			}
//Light off timer
			lifetime = 0;
			partTime = rainTime/10;

			while	( lifetime < partTime )
			{
				LightPower = effectOnLightPower + difLightPower * (lifetime/partTime);
				if (controlLight)	mainGameLight.intensity = LightPower;
				yield return null;
				lifetime += Time.deltaTime;
			}
// disable effect!
			foreach( var emmitter in particleEmitters )
				emmitter.DisableEmission();
//Off effect time
			lifetime = 0;

			// Hiding the object before this wait would cut off particles still in flight.
			while	( lifetime < maxPsLifeTime )
			{
				yield return null;
				lifetime += Time.deltaTime;
			}
//	VERY BIG OPTIMIZATION!
			weatherEffect.SetActive(false);
		}
	}

	public void	EnableWeatherManager(bool enable)
	{
		if ( !enable && enabled )
		{
			StopAllCoroutines();
			weatherEffect.SetActive(false);
			if (controlLight)	mainGameLight.intensity = effectOffLightPower;
			enabled = false;
		}

		// Setting enabled makes Unity call OnEnable, which restarts the cycle from its dry phase.
		if ( enable && !enabled )
			enabled = true;
	}

	float GetNextRainTime()
	{
		// Each interval is 60–100% of maxStepTime.
		nextRainTime = Random.Range(0.6f,1f)*maxStepTime;
		return nextRainTime;
	}


}
