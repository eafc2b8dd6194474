using UnityEngine;

/// <summary>
/// Scrolls the track textures with the tank's speed.
/// </summary>
public class TankTrackControl : MonoBehaviour
{
	public Renderer[] tracks;
	public float scrollCoefficient = 0.5f;

	float speed;
	float offset;

	public float Speed { set { speed = value; } }

	void Update()
	{
		offset += speed * scrollCoefficient * Time.deltaTime;
		foreach (Renderer track in tracks)
		{
			track.material.mainTextureOffset = new Vector2(0, offset);
		}
	}
}
