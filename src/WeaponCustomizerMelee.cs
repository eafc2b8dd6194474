using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The melee weapon's look: its meshes take the owner's colour set or a temporary material, and
/// fade in and out with the swing.
/// </summary>
public class WeaponCustomizerMelee : MonoBehaviour
{
    private List<RenderingObject> renderingObjects = new List<RenderingObject>();
    private List<Renderer> renderers = new List<Renderer>();
    private Color color;

    // Collected before ShooterSpecialMelee moves the model to the gun socket.
    private void Awake()
    {
        int colorId = Shader.PropertyToID("_Color");
        foreach (MeshRenderer _rend in GetComponentsInChildren<MeshRenderer>(true))
        {
            RenderingObject ro = ScriptableObject.CreateInstance<RenderingObject>();
            ro.Initialize(_rend, null, colorId, MaterialManager.RendererType.Mesh);
            renderingObjects.Add(ro);
            renderers.Add(_rend);
        }
    }

    /// <summary>
    /// 0 is hidden and 1 fully shown, through the materials' alpha.
    /// </summary>
    public void SetVisibilityCoeff(float coeff)
    {
        for (int i = 0; i < renderers.Count; i++)
        {
            color = renderers[i].material.color;
            color.a = coeff;
            renderers[i].material.color = color;
        }
    }

    public void ApplyDefaultMaterial(Material mat)
    {
        for (int i = 0; i < renderingObjects.Count; i++)
        {
            renderingObjects[i].SetDefaultMaterial(mat);
        }
    }

    public void ChangeMaterials(Material mat, bool forceDisableShadows)
    {
        for (int i = 0; i < renderingObjects.Count; i++)
        {
            renderingObjects[i].ChangeMaterial(mat, forceDisableShadows);
        }
    }

    public void ResetMaterials()
    {
        for (int i = 0; i < renderingObjects.Count; i++)
        {
            renderingObjects[i].ResetMaterial();
        }
    }
}
