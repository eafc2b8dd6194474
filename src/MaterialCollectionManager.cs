using UnityEngine;

/// <summary>
/// The colour sets: material set id picks a mesh material and a laser material from Resources.
/// </summary>
public static class MaterialCollectionManager
{
    public static Material GetMaterialMesh(int id)
    {
        return Resources.Load<Material>("Materials/Mesh" + id);
    }

    public static Material GetMaterialLaser(int id)
    {
        return Resources.Load<Material>("Materials/Laser" + id);
    }
}
