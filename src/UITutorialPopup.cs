using UnityEngine;

/// <summary>
/// Tutorial message popup: a title and content (from UIMessage) and a confirm button that runs
/// OnConfirm and closes the popup.
/// </summary>
public class UITutorialPopup : UIMessage
{
    public delegate void Callback();

    public enum eStyle
    {
        Confirm,
    }

    public Callback OnConfirm;

    [SerializeField]
    private GameObject m_btnConfirm;

    public void SetStyle(eStyle style)
    {
        if (m_btnConfirm != null)
            m_btnConfirm.SetActive(style == eStyle.Confirm);
    }

    public void ClickBtnConfirm()
    {
        if (OnConfirm != null)
            OnConfirm();

        Destroy(gameObject);
    }
}
