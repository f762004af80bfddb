using System;
using UnityEngine;

/// <summary>
/// Scientist popup at the bottom of the screen with one localized message. A tap runs OnClick;
/// whoever set OnClick closes the popup.
/// </summary>
public class UIScientistBottomMessage : MonoBehaviour
{
    public Action OnClick;

    [SerializeField]
    private TextKeySetting m_message;

    /// <summary>
    /// Also reports the message to the tutorial checker, which logs the tutorial ones.
    /// </summary>
    public void SetMessageKey(string key)
    {
        if (m_message != null)
            m_message.Key = key;

        TutorialChecker.OnShowSpeechPopup(key);
    }

    public void ClickBtnMessage()
    {
        if (OnClick != null)
            OnClick();
    }
}
