// Stands in for UnityEngine.UI.Text: the label's string, kept as state.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        public string text = "";
    }
}
