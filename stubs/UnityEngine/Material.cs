// Stands in for UnityEngine.Material: named colour properties and the main texture's offset and scale.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        internal Renderer owner;

        public Vector2 mainTextureOffset;
        public Vector2 mainTextureScale = new Vector2(1f, 1f);

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name + " (Instance)";
            colors = new Dictionary<int, Color>(source.colors);
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
        }

        public Color color
        {
            get { return GetColor(Shader.PropertyToID("_Color")); }
            set { colors[Shader.PropertyToID("_Color")] = value; }
        }

        /// <summary>
        /// True only after a colour is set under that id, unlike Unity, which asks the material's
        /// shader.
        /// </summary>
        public bool HasProperty(int nameID) { return colors.ContainsKey(nameID); }

        public Color GetColor(int nameID) { return colors.TryGetValue(nameID, out Color c) ? c : default; }
    }
}
