/*
 * Holds one control element's RectTransforms and its default, saved and current position and
 * scale, so a layout can be stored and reset.
 */
using UnityEngine;

/// <summary>
/// Serializable lets Unity store instances kept as fields of components and edit them in the
/// inspector.
/// </summary>
[System.Serializable]
public class ControlElement{
	public string ppKey;
	public RectTransform rectTransform;
	public RectTransform rectTransformChild;
	public RectTransform rectTransformPositionSetter;
	public RectTransform rectTransformMirror;
	public RectTransform rectTransformChildMirror;

	[Space(10)]
	public Vector2 defaultPos;
	public Vector2 savedPos;
	public Vector2 currentPos;

	[Space(10)]
	public Vector2 defaultSize;
	public Vector2 defaultSizeChild;
	public float defaultScale;
	public float savedScale;
	public float currentScale;
}
