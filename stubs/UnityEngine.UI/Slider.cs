// Stands in for UnityEngine.UI.Slider: a value kept within minValue and maxValue.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        float min;
        float max = 1f;
        float current;

        public float minValue { get { return min; } set { min = value; this.value = current; } }
        public float maxValue { get { return max; } set { max = value; this.value = current; } }
        public float value { get { return current; } set { current = Mathf.Clamp(value, min, max); } }
    }
}
