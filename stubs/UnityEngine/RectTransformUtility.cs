// Stands in for UnityEngine.RectTransformUtility: a screen point tested against a RectTransform's rect around its world position (a screen-space canvas).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            Rect r = rect.rect;
            Vector3 p = rect.position;
            return screenPoint.x >= p.x + r.x && screenPoint.x <= p.x + r.x + r.width && screenPoint.y >= p.y + r.y && screenPoint.y <= p.y + r.y + r.height;
        }
    }
}
