// Stands in for UnityEngine.UI.Image and RawImage: hold their sprite/texture; the screen print shows the sprite name (unless faded out).
namespace UnityEngine.UI
{
    public class Image : Graphic, IScreenText
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        [System.NonSerialized] Sprite m_OverrideSprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

        // A fully transparent image (faded out) shows nothing.
        public string ScreenText { get { Sprite s = overrideSprite; return s != null && color.a > 0f ? s.name : null; } }
    }

    public class RawImage : Graphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }
}
