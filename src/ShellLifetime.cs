/*
 * Each time the object is enabled, it clears its motion, gives itself a random impulse one frame
 * later, then calls Recycle after maxLifeTime seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShellLifetime : MonoBehaviour {

	public float maxLifeTime = 1;
	public float force = 0.2f;
	private Rigidbody rb;
	Vector3 dir;
	float lifetime = 0;

	void Awake(){
		rb = GetComponent<Rigidbody>();
	}

	void OnEnable () {
		rb.velocity = Vector3.zero;
		rb.angularVelocity = Vector3.zero;
		StartCoroutine(LifeTime());
    }

	void OnDisable(){
		// Stopping here keeps an old countdown from running on after re-enabling.
		StopAllCoroutines();
	}

	IEnumerator LifeTime(){
		yield return null;

		// With force 0.2, x and y land between 0.16 and 0.24 and z is 0.02, in local axes.
		dir = new Vector3 (
			force * Random.Range(0.8f,1.2f),
			force * Random.Range(0.8f,1.2f),
			force * 0.1f);

		rb.AddRelativeForce (dir, ForceMode.Impulse);


		lifetime = 0;
		while (lifetime < maxLifeTime) {
			lifetime += Time.deltaTime;
			yield return null;
		}

		gameObject.Recycle();
	}
}
