using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Title, message and confirm/cancel popup. Both buttons close it; confirm first runs
/// onClickConfirm. The texts read null when the popup has no such label.
/// </summary>
public class UIPopupConfirmBase : MonoBehaviour
{
    public Button BtnCancel;

    [SerializeField]
    private Text m_textTitle;
    [SerializeField]
    private Text m_textContent;
    [SerializeField]
    private Text m_textConfirmBtn;

    public Action onClickConfirm;

    public string TextTitle
    {
        get { return m_textTitle != null ? m_textTitle.text : null; }
        set { if (m_textTitle != null) m_textTitle.text = value; }
    }

    public string TextContent
    {
        get { return m_textContent != null ? m_textContent.text : null; }
        set { if (m_textContent != null) m_textContent.text = value; }
    }

    public string TextConfirmBtn
    {
        get { return m_textConfirmBtn != null ? m_textConfirmBtn.text : null; }
        set { if (m_textConfirmBtn != null) m_textConfirmBtn.text = value; }
    }

    /// <summary>
    /// The popup is closed before the callback runs, so a callback that opens it again keeps it.
    /// </summary>
    public void ClickBtnConfirm()
    {
        Close();
        if (onClickConfirm != null)
            onClickConfirm();
    }

    public void ClickBtnCancel()
    {
        Close();
    }

    private void Close()
    {
        SingletonBehaviour<UIManager>.Instance().DestroyUI(gameObject);
    }
}
