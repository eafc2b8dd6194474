using UnityEngine;

public class CameraRotate : MonoBehaviour {
    Transform target;
	// Use this for initialization
	void Awake () {
        target = GameObject.Find("Player").transform;
	}
	
	// Update is called once per frame
	void Update () {
        if (target != null)
        {
            // Orbits the player at one degree per second around the world up axis.
            transform.RotateAround(target.transform.position, Vector3.up, -1 * Time.deltaTime);
        }
    }
}
