/*
 * Flashes the light in bursts of lightning pulses, each peaking at a random 5–10 times the base
 * intensity. After each burst it plays one random thunder clip if sounds are enabled. It then
 * rests at base intensity for 70–120% of maxStepTime before the next burst.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WeatherManagerStorm : MonoBehaviour {

	public float		maxStepTime;

	public Light		mainGameLight;
	public AudioSource[] thunderSounds;

	float	effectOffLightPower;
	float	effectOnLightPower;

	float	partTime;

	float	lifetime;
		float	ratio;
	float	lightningTime = 0.3f;
	float	sunTime;

	void OnEnable()
	{
		// Base intensity is read once on enable and restored after each burst and
		// on disable, so a disable mid-flash leaves no flash behind as the next base.
		effectOffLightPower = mainGameLight.intensity;
		StartCoroutine( StormEffectCor() );
	}

	void OnDisable()
	{
		StopAllCoroutines();
		mainGameLight.intensity = effectOffLightPower;
	}

	float GetNextRainTime()
	{
		return Random.Range(0.7f,1.2f)*maxStepTime;
	}
	IEnumerator StormEffectCor()
	{
		while ( true )
		{
			lifetime = 0;
			// The integer overload excludes the upper bound, so this yields 2 or 3 pulses.
			int numOfLightings = Random.Range(2,4);
			for (int i=0; i < numOfLightings; i++)
			{
				lifetime = 0;
				partTime = Random.Range(0.5f,1.5f) * lightningTime;
				effectOnLightPower = Random.Range(5f,10f) * effectOffLightPower;

				while	( lifetime < partTime )
				{
					// The ratio rises from about 0 at the start to 1 halfway through the pulse and
					// falls back, so each pulse is a smooth bump above the base intensity.
					ratio = 1f*Mathf.Cos(3.14f*(lifetime/partTime - 0.5f) );
					mainGameLight.intensity = effectOffLightPower + effectOnLightPower * ratio;
					lifetime += Time.deltaTime;
					yield return null;
				}
			}
// enable sound!
			if (SettingsManager.enableSounds && thunderSounds != null && thunderSounds.Length > 0)
			{
				int rnd = Random.Range(0,thunderSounds.Length);
				if (thunderSounds[rnd] != null)	thunderSounds[rnd].Play();
			}
//Cicle timer
			sunTime = GetNextRainTime();
			lifetime = 0;
//Light timer
			mainGameLight.intensity = effectOffLightPower;

			while	( lifetime < sunTime )
			{
				yield return null;
				lifetime += Time.deltaTime;
			}
		}
	}
}
