// Stand-in for UnityEngine.Renderer, SpriteRenderer and MeshRenderer: they hold what would be drawn (material, sorting, sprite, colour).
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        [SerializeField] Material m_material;

        // Unity gives each renderer its own material on first use.
        public Material material
        {
            get { if (m_material == null) m_material = new Material { name = "Default-Material (Instance)" }; return m_material; }
            set { m_material = value; }
        }

        // The drawn area in local units before scaling (a sprite's size; 1x1 otherwise).
        internal virtual Vector2 LocalSize => Vector2.one;

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector2 l = LocalSize;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(l.x * s.x), Mathf.Abs(l.y * s.y), 0f));
            }
        }

        // Seen by the main camera: enabled, active and overlapping its view.
        public bool isVisible
        {
            get
            {
                Camera cam = Camera.main;
                if (!enabled || !gameObject.activeInHierarchy || cam == null) return false;
                Bounds b = bounds, v = cam.ViewBounds;
                return b.min.x <= v.max.x && b.max.x >= v.min.x && b.min.y <= v.max.y && b.max.y >= v.min.y;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer, IScreenText
    {
        public Sprite sprite;
        public Color color = Color.white;

        internal override Vector2 LocalSize => sprite != null ? sprite.LocalBounds.size : Vector2.zero;

        public string ScreenText => sprite != null ? sprite.name : null;
    }
}
