/*
 * Fills a room panel from an upgrade result. The room is looked up by index in RoomManager, and
 * each label or image is set only when it is assigned in the inspector. The back button destroys
 * the panel through UIManager.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a room after a gacha upgrade: name, picture, room level and the coin-level text.
/// </summary>
public class UIRoomInfo : MonoBehaviour
{
    [SerializeField]
    private Text m_textName;
    [SerializeField]
    private Image m_imageRoom;
    [SerializeField]
    private Text m_textLevel;
    [SerializeField]
    private Text m_textCoinLevel;

    public void SetRoomUpgradeInfo(RoomManager.UpgradeRes upgradeRes)
    {
        RoomManager.RoomInfo info = Singleton<RoomManager>.Instance().GetRoomInfo(upgradeRes._roomIndex);
        // An unknown room index leaves every field as it was.
        if (info == null)
            return;

        if (m_textName != null)
            m_textName.text = info.m_name;
        if (m_imageRoom != null)
            m_imageRoom.overrideSprite = Resources.Load(info.m_uiTexture, typeof(Sprite)) as Sprite;
        // Shows the level against the cap: a room at level 3 reads "3/" followed by MAXROOMLEVEL.
        if (m_textLevel != null)
            m_textLevel.text = info.RoomLevel + "/" + RoomManager.MAXROOMLEVEL;
        if (m_textCoinLevel != null)
            m_textCoinLevel.text = RoomManager.Instance().GetCoinLevelText(info.CoinLevel);
    }

    public void ClickBtnBack()
    {
        SingletonBehaviour<UIManager>.Instance().DestroyUI(gameObject);
    }
}
