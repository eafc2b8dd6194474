/*
 * Each frame places this object on the camera's forward line, a set distance ahead and at a set
 * height relative to the camera. It uses the third-person or twin-stick offsets according to the
 * current setting.
 */
using UnityEngine;

public class FollowTheCamera : MonoBehaviour {
	public float offsetThirdPersonX;
	public float offsetThirdPersonY;
	public float offsetTwinStickX;
	public float offsetTwinStickY;


	Transform myTransform;
	Transform cameraTransform;
	float myYpos;
	bool thirdPersonMode;
	Vector3 virtualLookAt;

	// Use this for initialization
	void Start () {
		cameraTransform = ObjectFinder.GetCamera ().transform;
		myTransform = GetComponent<Transform> ();
		// Overwritten in every Update, so this starting value is never used for positioning.
		myYpos = myTransform.position.y;
	}
	
	// Update is called once per frame
	void Update () {
		thirdPersonMode = SettingsManager.enableThirdPersonMode;
		if(thirdPersonMode)
		{
			myYpos = cameraTransform.position.y + offsetThirdPersonY;
			virtualLookAt = cameraTransform.position + cameraTransform.forward * offsetThirdPersonX;
			// Only the horizontal part of the forward offset matters; the height comes from the Y
			// offset alone, so a camera at 12 with an offset of −10 puts this object at 2.
			virtualLookAt.y = myYpos;
			myTransform.position = new Vector3 (virtualLookAt.x, myYpos, virtualLookAt.z);
		}
		else
		{
			myYpos = cameraTransform.position.y + offsetTwinStickY;
			virtualLookAt = cameraTransform.position + cameraTransform.forward * offsetTwinStickX;
			virtualLookAt.y = myYpos;
			myTransform.position = new Vector3 (virtualLookAt.x, myYpos, virtualLookAt.z);
		}
	}
}
