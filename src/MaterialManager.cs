/*
 * Gathers the mesh, skinned mesh and laser line renderers found under a list of root transforms
 * into RenderingObject wrappers, then changes, resets or sets default materials on all of them
 * together. Collection happens once, on enable, either inside the OnEnable call or spread over
 * frames by a coroutine. A default material can be chosen before collection finishes; the
 * changeMatAfterInit flag holds it back until the wrappers exist. A registered melee customizer,
 * if any, receives the same default, change and reset calls as the wrappers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MaterialManager : MonoBehaviour
{
    /// <summary>
    /// Mesh covers both MeshRenderer and SkinnedMeshRenderer wrappers; Line covers the LineRenderer
    /// beside each LaserSight.
    /// </summary>
    public enum RendererType
    {
        Mesh = 0,
        Line = 1,
        Particle = 2
    }

    /// <summary>
    /// True collects every renderer inside OnEnable; false spreads the work over frames in
    /// FindComponentsCor.
    /// </summary>
    public bool activateImmediately;
    /// <summary>
    /// Each root is searched through all descendants, inactive ones included.
    /// </summary>
    public List<Transform> renderers;

    private List<RenderingObject> renderingObjectsStatic = new List<RenderingObject>();
    private RenderingObject ro;

    [SerializeField]
    public int defaultMaterialId;
    [SerializeField]
    private Material defaultMaterialMesh;
    [SerializeField]
    private Material defaultMaterialLaser;

    /// <summary>
    /// Counts wrappers created, one per renderer found; reset to zero before collection starts.
    /// </summary>
    [SerializeField]
    private int matcount;
    private WeaponCustomizerMelee weaponCustomizerMelee;

    /// <summary>
    /// Starts at 0, so a first SetDefaultMaterial(0) returns early and the serialized default
    /// materials stay in place.
    /// </summary>
    private int activeMaterialId;
    private bool renderersInitialised;
    private bool changeMatAfterInit;

    private int colorId;


    private void Awake()
    {
        // The property id is looked up once and passed to every wrapper, which reads the colour by
        // id instead of by name.
        colorId = Shader.PropertyToID("_Color");
    }

    private void OnEnable()
    {
        // Runs on every enable, but collection runs only until renderersInitialised is set.
        if (!renderersInitialised)
        {
            matcount = 0;

            if (activateImmediately)
            {
                for (int i = 0; i < renderers.Count; i++)
                {
                    AddRenderersToCollection(renderers[i]);
                }
                // Applies a default that SetDefaultMaterial chose while the wrappers did not exist
                // yet.
                if(changeMatAfterInit)
                {
                    ApplyDefaultMaterial();
                }
                changeMatAfterInit = false;
                renderersInitialised = true;
            }
            else
            {
                StartCoroutine(FindComponentsCor());
            }
        }
    }

    public void SetDefaultMaterial(int id)
    {
        // The id is stored even when the early return below skips loading.
        defaultMaterialId = id;
        if (defaultMaterialId == activeMaterialId)
        {
            return;
        }

        defaultMaterialMesh = MaterialCollectionManager.GetMaterialMesh(id);
        defaultMaterialLaser = MaterialCollectionManager.GetMaterialLaser(id);
        activeMaterialId = defaultMaterialId;

        // Before collection ends, the materials are only loaded and applying them is deferred to
        // the end of collection.
        if (renderersInitialised)
        {
            ApplyDefaultMaterial();
        }
        else
        {
            changeMatAfterInit = true;
        }
    }

    /// <summary>
    /// Mesh wrappers end with the mesh default, and every other type ends with the laser default.
    /// </summary>
    private void ApplyDefaultMaterial()
    {
        for (int i = 0; i < renderingObjectsStatic.Count; i++)
        {
            renderingObjectsStatic[i].SetDefaultMaterial(defaultMaterialMesh);
            if (renderingObjectsStatic[i].rendererType == RendererType.Mesh)
            {
                renderingObjectsStatic[i].SetDefaultMaterial(defaultMaterialMesh);
            }
            else
            {
                renderingObjectsStatic[i].SetDefaultMaterial(defaultMaterialLaser);
            }
        }

        if(weaponCustomizerMelee != null)
        {
            weaponCustomizerMelee.ApplyDefaultMaterial(defaultMaterialMesh);
        }
    }

    /// <summary>
    /// Overrides only the renderers' current material; each wrapper's stored default is kept, so
    /// ResetMaterials can restore it.
    /// </summary>
    public void ChangeMaterials(Material mat, bool forceDisableShadows)
    {
        for (int i = 0; i < renderingObjectsStatic.Count; i++)
        {
            renderingObjectsStatic[i].ChangeMaterial(mat, forceDisableShadows);
        }
        if (weaponCustomizerMelee != null)
        {
            weaponCustomizerMelee.ChangeMaterials(mat, forceDisableShadows);
        }
    }

    public void ResetMaterials()
    {
        for (int i = 0; i < renderingObjectsStatic.Count; i++)
        {
            renderingObjectsStatic[i].ResetMaterial();
        }
        if (weaponCustomizerMelee != null)
        {
            weaponCustomizerMelee.ResetMaterials();
        }
    }

    //slow methods

    private IEnumerator FindComponentsCor()
    {
        // Scanning starts two frames after enable.
        yield return null;
        yield return null;

        renderingObjectsStatic.Clear();

        for (int i = 0; i < renderers.Count; i++)
        {
            AddRenderersToCollection(renderers[i]);
            // One root is scanned per frame, so a long list spreads its cost over several frames.
            yield return null;
        }

        if (changeMatAfterInit)
        {
            ApplyDefaultMaterial();
        }
        changeMatAfterInit = false;
        renderersInitialised = true;

        yield return null;
    }

    public void RegisterWeaponCustomizerMelee(WeaponCustomizerMelee _weaponCustomizerMelee)
    {
        weaponCustomizerMelee = _weaponCustomizerMelee;
        // The customizer gets the current mesh default right away, so registering after a default
        // was set still matches it.
        weaponCustomizerMelee.ApplyDefaultMaterial(defaultMaterialMesh);
    }

    private void AddRenderersToCollection(Transform tr)
    {
        // After initialisation, further calls add nothing, so wrappers are not duplicated.
        if(renderersInitialised)
        {
            return;
        }

        MeshRenderer[] meshRenderers = tr.GetComponentsInChildren<MeshRenderer>(true);
        for (int j = 0; j < meshRenderers.Length; j++)
        {
            matcount++;
            // Each renderer gets its own wrapper; a null default makes the wrapper adopt the
            // renderer's current shared material as its default.
            RenderingObject ro = ScriptableObject.CreateInstance<RenderingObject>();
            ro.Initialize(meshRenderers[j], null, colorId, RendererType.Mesh);
            renderingObjectsStatic.Add(ro);
        }
        SkinnedMeshRenderer[] skinnedMeshRenderers = tr.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        for (int j = 0; j < skinnedMeshRenderers.Length; j++)
        {
            matcount++;
            RenderingObject ro = ScriptableObject.CreateInstance<RenderingObject>();
            ro.Initialize(skinnedMeshRenderers[j], null, colorId, RendererType.Mesh);
            renderingObjectsStatic.Add(ro);
        }

        LaserSight[] lineLasers = tr.GetComponentsInChildren<LaserSight>(true);
        for (int j = 0; j < lineLasers.Length; j++)
        {
            matcount++;
            RenderingObject ro = ScriptableObject.CreateInstance<RenderingObject>();
            // Expects a LineRenderer beside each LaserSight; the object wraps that renderer.
            ro.Initialize(lineLasers[j].GetComponent<LineRenderer>(), null, colorId, RendererType.Line);
            renderingObjectsStatic.Add(ro);
        }
    }
}
