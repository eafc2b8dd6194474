// Stands in for UnityEngine.Renderer: its materials and switches, kept as plain state.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        // Reading gives this renderer its own copy of the shared material, as Unity does.
        public Material material
        {
            get
            {
                if (sharedMaterial != null && sharedMaterial.owner != this)
                    sharedMaterial = new Material(sharedMaterial) { owner = this };
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }
    }
}
