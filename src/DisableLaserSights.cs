/*
 * Turns off every LaserSight under this object, inactive ones included, and sets each one's line
 * width to 0.075.
 */
using UnityEngine;

public class DisableLaserSights : MonoBehaviour
{

    LineRenderer lr;

	public void DisableLS() {
        LaserSight[] lss = GetComponentsInChildren<LaserSight>(true);
		foreach (LaserSight ls in lss) {
			ls.enabled = false;
			lr = ls.GetComponent<LineRenderer> ();
			if (lr != null) {
				lr.startWidth = 0.075f;
				lr.endWidth = 0.075f;
			}
		}
	}
}
