using UnityEngine;

public class TextureRepeater : MonoBehaviour 
{

	public float speedX;

	public float speedY;

	public float value = 4.0f;

    private Vector2 TS;
    private Vector2 SS;
    private Vector2 TSnext;
    private Material Mat;
    private float newX;
    private float newY;

	void Start() 
	{
		// .material gives this renderer its own material instance, so scrolling does not affect
		// other objects.
		Mat = GetComponent<Renderer>().material;
		TS = GetComponent<Renderer>().material.mainTextureOffset;
		SS = GetComponent<Renderer>().material.mainTextureScale;

		if (value != 0.0f)
		{
			// One texture repeat per `value` units of X and Z scale, e.g. scale 20 with value 4
			// repeats 5 times.
			SS.x = transform.localScale.x / value;
			SS.y = transform.localScale.z / value;
			GetComponent<Renderer>().material.mainTextureScale = SS;
		}
	}

	void Update() 
	{
		if (speedX != 0.0f || speedY != 0.0f)
		{
			newX = TS.x + speedX;
			newY = TS.y + speedY;
			TSnext = new Vector2(newX, newY);
			
			// Once either coordinate would pass 20, the offset jumps back to 1,1, which keeps it
			// bounded.
			if (newX > 20f || newY > 20f)
			{
				TS.x = 1.0f;
				TS.y = 1.0f;
				Mat.mainTextureOffset = new Vector2(1.0f, 1.0f);
			}
			else
			{
				// Each frame moves only a deltaTime fraction of one speed step toward the next
				// offset.
				TS = Vector2.Lerp(TS, TSnext, Time.deltaTime);
				Mat.mainTextureOffset = TS;
			}
		}
	}
}
