using UnityEngine;

/// <summary>
/// The scientist's speech bubble in the main room.
/// </summary>
public class UISpeechBubble : MonoBehaviour
{
    [SerializeField]
    private TextKeySetting m_text;

    public void SetTextKey(string key)
    {
        if (m_text != null)
            m_text.Key = key;
    }
}
