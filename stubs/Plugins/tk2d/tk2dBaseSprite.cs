// Stands in for 2D Toolkit's tk2dBaseSprite: a sprite that holds its sprite name, colour and sorting order; draws nothing.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour, IScreenText
{
    [SerializeField] string m_spriteName;
    public Color color = Color.white;
    public int SortingOrder;

    public void SetSprite(string spriteName)
    {
        m_spriteName = spriteName;
    }

    /// <summary>Applies colour and geometry changes; nothing is drawn, so there is nothing to rebuild.</summary>
    public void Build() { }

    public string ScreenText { get { return m_spriteName; } }
}
