/*
 * Each frame stretches the line to one unit past whatever the forward ray hits, or to 30 units
 * when it hits nothing.
 */
using UnityEngine;

public class LaserSight : MonoBehaviour
{

    LineRenderer lr;


    void Start ()
    {

        lr = GetComponent<LineRenderer> ();

    }


    // Update is called once per frame
    void Update ()
    {

        RaycastHit hit;

        if (Physics.Raycast (transform.position, transform.forward, out hit)) {

            if (hit.collider) {
                lr.SetPosition (1, new Vector3 (0, 0, hit.distance+1));
            }
        }
        else
            lr.SetPosition (1, new Vector3 (0, 0, 30));
    }
}
