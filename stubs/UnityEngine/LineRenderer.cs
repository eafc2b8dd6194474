// Stands in for UnityEngine.LineRenderer: the line's points, widths and colours, kept as plain state.
using System;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        Gradient gradient = new Gradient();

        public float startWidth = 1f;
        public float endWidth = 1f;
        public bool useWorldSpace = true;

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, value); }
        }

        public void SetVertexCount(int count) { positionCount = count; }

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }

        public Vector3 GetPosition(int index) { return positions[index]; }

        public Gradient colorGradient
        {
            get { return gradient.Copy(); }
            set { gradient = value.Copy(); }
        }

        public void SetColors(Color start, Color end)
        {
            gradient.SetKeys(new[] { new GradientColorKey(start, 0f), new GradientColorKey(end, 1f) },
                new[] { new GradientAlphaKey(start.a, 0f), new GradientAlphaKey(end.a, 1f) });
        }
    }
}
