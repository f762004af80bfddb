/*
 * Shows a debug panel of memory figures read from the Plugin singleton, but only when cheats are
 * enabled; otherwise the object destroys itself in Start. A switch button toggles visibility.
 * While the panel is visible, Update rewrites the text at most once per m_updateInterval seconds
 * of real time. Showing the panel lifts the parent canvas to sorting order 100, and hiding it
 * restores the order captured in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class MemoryStats : MonoBehaviour {

    [SerializeField]
    private float m_updateInterval = 0.5f;
    [SerializeField]
    private Image m_image;
    [SerializeField]
    private Text m_showText;

    private float m_lastTime;

    private bool m_isShow = false;

    private Canvas m_canvas;
    /// <summary>
    /// Sorting order the parent canvas had at Start, put back whenever the panel is hidden.
    /// </summary>
    private int m_canvasSortingOrder;

	// Use this for initialization
	void Start () {
        if (GameManager.IsCheatEnable == false)
        {
            Destroy(gameObject);
            return;
        }

        m_lastTime = 0.0f;

        m_canvas = GetComponentInParent<Canvas>();
        if (m_canvas)
        {
            m_canvasSortingOrder = m_canvas.sortingOrder;
        }

        // Applies the initial hidden state so the text and image start inactive.
        SetShow(m_isShow);
	}

    // Update is called once per frame
    void Update()
    {
        if (m_isShow == false)
        {
            return;
        }

        // Real time is used so the refresh rate ignores Time.timeScale; with the default 0.5 and a
        // last refresh at 10.0, the next one happens on the first frame at or after 10.5.
        float nowTime = Time.realtimeSinceStartup;
        float tempElapsed = nowTime - m_lastTime;
        if ( tempElapsed >= m_updateInterval)
        {
            m_lastTime = nowTime;

            if (m_showText)
            {
                // Each value is formatted with two decimals, so 123.456 is shown as "123.46".
                m_showText.text = "Resident: " + SingletonBehaviour<Plugin>.Instance().PluginGetResidentMemory().ToString("f2") + " MB";
                m_showText.text += "\nTotal: " + SingletonBehaviour<Plugin>.Instance().PluginGetTotalMemory().ToString("f2") + " MB";
                m_showText.text += "\n--Available: " + SingletonBehaviour<Plugin>.Instance().PluginGetAvailableMemory().ToString("f2") + " MB";
                m_showText.text += "\n----Free: " + SingletonBehaviour<Plugin>.Instance().PluginGetFreeMemory().ToString("f2") + " MB";
                m_showText.text += "\n----Inactive: " + SingletonBehaviour<Plugin>.Instance().PluginGetInactiveMemory().ToString("f2") + " MB";
                m_showText.text += "\n--Active: " + SingletonBehaviour<Plugin>.Instance().PluginGetActiveMemory().ToString("f2") + " MB";
                m_showText.text += "\n--Wire: " + SingletonBehaviour<Plugin>.Instance().PluginGetWireMemory().ToString("f2") + " MB";
            }
        }

    }
    
    void SetShow( bool isShow )
    {
        if ( m_showText )
        {
            m_showText.gameObject.SetActive( isShow );
        }
        if ( m_image )
        {
            m_image.gameObject.SetActive(isShow);
        }
		if (m_canvas) {
			m_canvas.sortingOrder = isShow ? 100 : m_canvasSortingOrder;
		}
    }
    
    public void OnClickSwitchButton()
    {
        m_isShow = m_isShow == true ? false : true;
        SetShow(m_isShow);
    }

    /// <summary>
    /// Asks ResourceManager to unload unused assets on demand, independent of whether the panel is
    /// shown.
    /// </summary>
    public void OnClickGCButton()
    {
        SingletonBehaviour<ResourceManager>.Instance().UnloadUnusedAssets();
    }
}
