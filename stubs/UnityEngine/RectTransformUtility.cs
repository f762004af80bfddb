// Stands in for Unity's RectTransformUtility: a screen point tested against a RectTransform's rectangle
// (UI coordinates are taken as screen coordinates, as the stand-in's EventSystem does).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (rect == null)
                return false;
            Vector3 center = rect.position;
            Vector3 scale = rect.lossyScale;
            float halfWidth = rect.sizeDelta.x * Mathf.Abs(scale.x) / 2;
            float halfHeight = rect.sizeDelta.y * Mathf.Abs(scale.y) / 2;
            return Mathf.Abs(screenPoint.x - center.x) <= halfWidth && Mathf.Abs(screenPoint.y - center.y) <= halfHeight;
        }
    }
}
