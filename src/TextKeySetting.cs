/*
 * Writes the localized text for a serialized term key into the first text component found on the
 * GameObject, at Start and whenever Key is set.
 */
using UnityEngine;

public class TextKeySetting : MonoBehaviour {
    [SerializeField]
    private string m_key;

	// Use this for initialization
	void Start () 
    {
        UpdateTheLocalizationText();
	}

    public string Key
    {
        get
        {
            return m_key;
        }
        set
        {
            m_key = value;
            UpdateTheLocalizationText();
        }
    }

    public void UpdateTheLocalizationText()
    {
        // Checks TextMesh, then tk2dTextMesh, then UI Text, filling only the first one present;
        // with none, the looked-up text is discarded.
        string text = TextHelper.Text(m_key);
        TextMesh t = GetComponent<TextMesh>();
        if (t)
        {
            t.text = text;
            return;
        }

        tk2dTextMesh t1 = GetComponent<tk2dTextMesh>();
        if (t1)
        {
            t1.text = text;
            return;
        }

        UnityEngine.UI.Text t2 = GetComponent<UnityEngine.UI.Text>();
        if (t2)
        {
            t2.text = text;
            return;
        }
    }
}
