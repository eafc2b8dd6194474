using UnityEngine;

/// <summary>
/// Marks a hovering model; only its presence on an object can matter.
/// </summary>
public class Hover : MonoBehaviour
{
}
