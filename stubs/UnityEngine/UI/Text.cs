// Stands in for UnityEngine.UI.Text: holds its text and shows it on the screen print.
namespace UnityEngine.UI
{
    public class Text : Graphic, IScreenText
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }

        public string ScreenText { get { return m_Text; } }
    }
}
