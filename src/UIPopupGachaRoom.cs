using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup at the end of the room build-up on game over: the won or upgraded room with its story,
/// action and door picture, and the play, prize and share buttons.
/// </summary>
public class UIPopupGachaRoom : MonoBehaviour
{
    public Button m_BtnPlay;
    public Button m_BtnPrize;
    public Button m_BtnShared;

    [SerializeField]
    private Text m_textTitle;
    [SerializeField]
    private Text m_textName;
    [SerializeField]
    private Text m_textStory;
    [SerializeField]
    private Text m_textAction;
    [SerializeField]
    private Image m_imagePicture;

    private RoomManager.RoomInfo m_roomInfo;

    public string TitleText
    {
        get { return m_textTitle != null ? m_textTitle.text : null; }
        set { if (m_textTitle != null) m_textTitle.text = value; }
    }

    public string NameText
    {
        get { return m_textName != null ? m_textName.text : null; }
        set { if (m_textName != null) m_textName.text = value; }
    }

    public string StoryText
    {
        get { return m_textStory != null ? m_textStory.text : null; }
        set { if (m_textStory != null) m_textStory.text = value; }
    }

    /// <summary>
    /// Fills name, story, action and picture. A room at coin level 1 tells its origin story,
    /// any other level the coin-level text. Callers may overwrite the texts afterwards.
    /// </summary>
    public RoomManager.RoomInfo RoomInfo
    {
        get { return m_roomInfo; }
        set
        {
            m_roomInfo = value;
            if (m_roomInfo == null)
                return;

            NameText = m_roomInfo.m_name;
            if (m_roomInfo.CoinLevel == 1)
                StoryText = m_roomInfo.m_originStory;
            else
                StoryText = RoomManager.Instance().GetCoinLevelText(m_roomInfo.CoinLevel);

            if (m_textAction != null)
                m_textAction.text = m_roomInfo.Action;
            if (m_imagePicture != null)
                m_imagePicture.overrideSprite = Resources.Load(m_roomInfo.UIGachaDoorPath_, typeof(Sprite)) as Sprite;
        }
    }
}
