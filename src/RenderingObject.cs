/*
 * Wraps one renderer and records its starting shared material and shadow mode, so materials can be
 * swapped for a while and then restored. myMat is the default that ResetMaterial returns to;
 * ChangeMaterial replaces the renderer's material without touching it. For Line wrappers, setting
 * a default also rebuilds the line's colour gradient from the material's colour.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class RenderingObject : ScriptableObject
{
    public MaterialManager.RendererType rendererType;
    /// <summary>
    /// Shared material at Initialize; SetDefaultMaterial falls back to it when given null.
    /// </summary>
    private Material initialMaterial;
    private Material myMat;
    private Renderer myRend;
    /// <summary>
    /// Captured once at Initialize and restored by ResetMaterial and by ChangeMaterial when shadows
    /// are not forced off.
    /// </summary>
    private ShadowCastingMode scm;
    private Color laserSightColor;
    private Gradient gradient;
    private LineRenderer lineRenderer;

    private int colorId;

    public void Initialize(Renderer rend, Material defaultMaterial, int _colorId, MaterialManager.RendererType _rendererType)
    {
        myRend = rend;
        myMat = myRend.sharedMaterial;
        initialMaterial = myMat;
        rendererType = _rendererType;
        scm = myRend.shadowCastingMode;
        if (rendererType == MaterialManager.RendererType.Line)
        {
            gradient = new Gradient();
            // Only Line wrappers create the gradient and LineRenderer, and only the Line branch of
            // SetDefaultMaterial uses them.
            lineRenderer = rend.GetComponent<LineRenderer>();
        }
        colorId = _colorId;

        if (defaultMaterial != null)
        {
            SetDefaultMaterial(defaultMaterial);
        }
        else if(myMat != initialMaterial)
        {
            SetDefaultMaterial(initialMaterial);
        }
    }

    public void ChangeMaterial(Material mat, bool forceDisableShadows)
    {
        myRend.material = mat;
        // False restores the captured mode, not whatever mode the renderer had just before.
        myRend.shadowCastingMode = (forceDisableShadows)?ShadowCastingMode.Off:scm;
    }

    public void ResetMaterial()
    {
        myRend.material = myMat;
        myRend.shadowCastingMode = scm;
    }

    public void SetDefaultMaterial(Material mat)
    {
        if (mat == null)
        {
            myMat = initialMaterial;
        }
        else
        {
            myMat = mat;
        }

        // Other types only update the stored default; their renderer keeps its material.
        if (rendererType == MaterialManager.RendererType.Line)
        {
            myRend.material = myMat;
            // A material without this colour property leaves the line's existing gradient in
            // place.
            if (myMat.HasProperty(colorId))
            {
                laserSightColor = myMat.GetColor(colorId);
                // The material colour runs the full length of the line, with alpha 1 up to 95% of
                // the length, fading to 0 at the end.
                gradient.SetKeys(new GradientColorKey[] { new GradientColorKey(laserSightColor, 0.0f), new GradientColorKey(laserSightColor, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.95f), new GradientAlphaKey(0.0f, 1.0f) });
                lineRenderer.colorGradient = gradient;
            }
        }
        else if (rendererType == MaterialManager.RendererType.Mesh)
        {
            myRend.material = myMat;
        }
    }
}
