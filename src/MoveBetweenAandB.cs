/*
 * Moves the object back and forth along the straight line between two points.
 */
using UnityEngine;

public class MoveBetweenAandB : MonoBehaviour {

	public float speed = 1f;
    public Transform pos1Transform;
    public Transform pos2Transform;

    private Transform myTransform;

    private Vector3 pos1;
    private Vector3 pos2;

	void Start () 
    {
        // Positions are read once, so moving those transforms later does not change the path.
        pos1 = pos1Transform.position;
        pos2 = pos2Transform.position;

        myTransform = transform;
	}
	
	void Update () 
    {
        // PingPong runs 0 to 1 and back; at speed 1 each leg takes one second.
        myTransform.position = Vector3.Lerp (pos1, pos2, Mathf.PingPong(Time.time * speed, 1.0f));
	}
}
