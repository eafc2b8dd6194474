/*
 * Tiles the renderer's main texture in proportion to the object's x and z scale and, when a speed
 * is nonzero, scrolls the texture offset every frame.
 */
using UnityEngine;

public class TextureRepeater : MonoBehaviour 
{

	public float speedX;

	public float speedY;

	public float value = 4.0f;

    private Vector2 textureOffset;
    private Vector2 textureScale;
    private Vector2 nextTextureOffset;
    private Material Mat;
    private float newX;
    private float newY;

	void Start() 
	{
		// Reading material gives this renderer its own material instance, so other objects sharing
		// it are unaffected.
		Mat = GetComponent<Renderer>().material;
		textureOffset = GetComponent<Renderer>().material.mainTextureOffset;
		textureScale = GetComponent<Renderer>().material.mainTextureScale;

		if (value != 0.0f)
		{
			// The repeat count is object size divided by value: an x scale of 20 with value 4
			// gives 5 tiles. The z scale drives the texture's y.
			textureScale.x = transform.localScale.x / value;
			textureScale.y = transform.localScale.z / value;
			GetComponent<Renderer>().material.mainTextureScale = textureScale;
		}
	}

	void Update() 
	{
		if (speedX != 0.0f || speedY != 0.0f)
		{
			// Lerping by deltaTime toward offset + speed moves the offset by about speed *
			// deltaTime per frame, or roughly speed units per second.
			newX = textureOffset.x + speedX;
			newY = textureOffset.y + speedY;
			nextTextureOffset = new Vector2(newX, newY);
			
			// Once either coordinate passes 20, the offset jumps back to (1, 1).
			if (newX > 20f || newY > 20f)
			{
				textureOffset.x = 1.0f;
				textureOffset.y = 1.0f;
				Mat.mainTextureOffset = new Vector2(1.0f, 1.0f);
			}
			else
			{
				textureOffset = Vector2.Lerp(textureOffset, nextTextureOffset, Time.deltaTime);
				Mat.mainTextureOffset = textureOffset;
			}
		}
	}
}
