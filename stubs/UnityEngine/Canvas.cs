// Stand-in for UnityEngine.Canvas: the UI root; holds its camera and sorting.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public bool overrideSorting;
        public string sortingLayerName = "Default";
        public int sortingOrder;

        // Layout is not computed ahead of drawing, so there is nothing to bring up to date.
        public static void ForceUpdateCanvases() { }
    }
}
