// Stands in for UnityEngine.UI.Graphic: the base of UI pieces that draw (colour, material).
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public virtual Material material
        {
            get { return m_Material ?? (m_Material = (Material)Resources.Placeholder(typeof(Material), "Default UI Material")); }
            set { m_Material = value; }
        }

        public virtual bool IsActive() { return enabled && gameObject.activeInHierarchy; }

        // No tween here: the alpha is reached at once.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            Color c = m_Color;
            c.a = alpha;
            m_Color = c;
        }
    }
}
