using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hub's character info panel: name, level, skill and score bonus of the character on the
/// stage, its skin buttons, the resting info with the wake-up button while it cools down, the
/// button that switches to the mission panel (with the count of unfinished missions), and the
/// purchase of a locked character.
/// </summary>
public class CharInfo : MonoBehaviour
{
    private const string SPOTLIGHT_PATH = "SceneObjects/SpotLightUIPopup";
    private const string PRODUCT_PREFIX = "character";

    [SerializeField] private CharStage m_stage;
    [SerializeField] private Text m_nameText;
    [SerializeField] private Text m_levelText;
    [SerializeField] private Text m_skillNameText;
    [SerializeField] private Text m_skillDescText;
    [SerializeField] private Text m_bonusText;
    // Button i selects skin i; a skin not unlocked yet cannot be chosen.
    [SerializeField] private Button[] m_skinButtons;
    [SerializeField] private GameObject m_tip;
    [SerializeField] private Text m_tipText;

    public GameObject m_switchButton;
    public CharCooldownInfo m_cooldownInfo;

    public System.Action<int> onSetSkin;
    public System.Action<bool> onWakeupClicked;

    private CharacterManager.CharacterInfo m_info;
    private GameObject m_spotLight;

    public CharStage Stage
    {
        get
        {
            if (m_stage == null)
            {
                MainRoom mainRoom = SingletonBehaviour<RoomLoader>.Instance().GetMainRoom();
                if (mainRoom != null)
                    m_stage = mainRoom.charStage;
            }
            return m_stage;
        }
    }

    public bool IsShowCooldown
    {
        get { return m_cooldownInfo != null && m_cooldownInfo.gameObject.activeSelf; }
        set
        {
            if (m_cooldownInfo != null)
            {
                m_cooldownInfo.gameObject.SetActive(value);
                if (value)
                    m_cooldownInfo.SetInfo(Info);
            }
        }
    }

    public bool IsSwitchButtonEnable
    {
        get { return m_switchButton != null && m_switchButton.activeSelf; }
        set
        {
            if (m_switchButton != null)
                m_switchButton.SetActive(value);
        }
    }

    // The character set by the stage, else the one it shows now.
    private CharacterManager.CharacterInfo Info
    {
        get
        {
            if (m_info == null && Stage != null)
                return Stage.CurrentCharacterInfo;
            return m_info;
        }
    }

    void Awake()
    {
        if (m_cooldownInfo != null && m_cooldownInfo.m_Button != null)
        {
            m_cooldownInfo.m_Button.onClick.AddListener(ClickBtnWakeup);
        }
    }

    public void SetCharInfo(CharacterManager.CharacterInfo info, UICharTube tube)
    {
        m_info = info != null ? info : (tube != null ? tube.CharacterInfo : null);
        RefreshView();
    }

    public void RefreshView()
    {
        CharacterManager.CharacterInfo info = Info;
        if (info == null)
            return;

        if (m_nameText != null)
            m_nameText.text = info.m_isUnlocked ? info.GetCharName() : "???";
        if (m_levelText != null)
            m_levelText.text = "Lv. " + info.m_level + "/" + CharacterManager.MAXCHALEVEL;
        if (m_skillNameText != null)
            m_skillNameText.text = info._skillName;
        if (m_skillDescText != null)
            m_skillDescText.text = info._skillDesc;
        if (m_bonusText != null)
            m_bonusText.text = "+" + info.GetBonusNumber() + "%";

        if (m_skinButtons != null)
        {
            for (int i = 0; i < m_skinButtons.Length; i++)
            {
                if (m_skinButtons[i] == null)
                    continue;
                bool unlocked = i < info.SkinUnlocks.Length && info.SkinUnlocks[i];
                m_skinButtons[i].gameObject.SetActive(info.m_isUnlocked);
                m_skinButtons[i].interactable = unlocked && i != info.SelectedSkinIndex;
            }
        }

        IsShowCooldown = info.m_isUnlocked && info.IsColdDown();
    }

    public string GetCharacterName()
    {
        CharacterManager.CharacterInfo info = Info;
        return info != null ? info.GetCharName() : string.Empty;
    }

    /// <summary>
    /// The store's price of the shown character, or null when the store has not listed it.
    /// </summary>
    public string GetCharacterPrice()
    {
        CharacterManager.CharacterInfo info = Info;
        if (info == null)
            return null;
        return ProductData.FindProductCharacter(GetProductID(info)).formattedPrice;
    }

    // Character products are named "character" plus the three-digit index, as Options'
    // restore reads them back.
    private static string GetProductID(CharacterManager.CharacterInfo info)
    {
        return PRODUCT_PREFIX + info.m_index.ToString("000");
    }

    /// <summary>
    /// Buys the shown locked character through the store; only a store answer that the purchase
    /// succeeded unlocks it.
    /// </summary>
    public void PurchaseCharacter()
    {
        CharacterManager.CharacterInfo info = Info;
        if (info == null || info.m_isUnlocked)
            return;

        string pid = GetProductID(info);
        int index = info.m_index;
        CallbackBehaviour requestBehaviour = CallbackBehaviour.New();
        requestBehaviour.OnResponseCallback = (jsonData) =>
        {
            string message = string.Empty;
            if (Yodo1ManagerAndroid.IsPurchaseConsumableSucceeded(jsonData, out message))
            {
                Singleton<CharacterManager>.Instance().Unlock(index);
                StatisticsAnalytics.CustomEvent("CharScroll_Unlocked", pid);
            }
            else
            {
                Debug.LogError("CharInfo, PurchaseCharacter: " + pid + " Failed: " + message);
            }
            CallbackBehaviour.Store(requestBehaviour);
        };
        IAPurchaser.PurchaseConsumable(pid, requestBehaviour, requestBehaviour.OnResponse);
    }

    /// <summary>
    /// Skin button handler.
    /// </summary>
    public void ClickBtnSkin(int skinId)
    {
        CharacterManager.CharacterInfo info = Info;
        if (info == null || skinId < 0 || skinId >= info.SkinUnlocks.Length || !info.SkinUnlocks[skinId])
            return;

        info.SelectSkin(skinId);
        if (Stage != null)
            Stage.Skin(skinId);
        if (onSetSkin != null)
            onSetSkin(skinId);
        RefreshView();
    }

    private void ClickBtnWakeup()
    {
        if (onWakeupClicked != null)
            onWakeupClicked(Global.FreeWakeupRemain > 0);
        if (m_cooldownInfo != null)
            m_cooldownInfo.Refresh();
    }

    /// <summary>
    /// Shows the number of unfinished missions on the switch button.
    /// </summary>
    public void ShowTipe(int num)
    {
        if (m_tip != null)
            m_tip.SetActive(true);
        if (m_tipText != null)
            m_tipText.text = num.ToString();
    }

    public void HideTip()
    {
        if (m_tip != null)
            m_tip.SetActive(false);
    }

    /// <summary>
    /// Spotlights the switch-to-missions button (tutorial).
    /// </summary>
    public void ShowMissionBtnSpotLight()
    {
        ShowSpotLight(ref m_spotLight, transform, m_switchButton.transform);
    }

    /// <summary>
    /// Makes the spotlight under parent once, then shows it over target if it isn't showing yet.
    /// The character info panel and its cooldown part both spotlight a button this way.
    /// </summary>
    public static void ShowSpotLight(ref GameObject spotLight, Transform parent, Transform target)
    {
        if (spotLight == null)
        {
            spotLight = (GameObject)Instantiate(Resources.Load(SPOTLIGHT_PATH));
            spotLight.transform.SetParent(parent);
            spotLight.transform.localScale = Vector3.one;
            spotLight.SetActive(false);
        }
        if (!spotLight.activeSelf)
        {
            spotLight.SetActive(true);
            spotLight.transform.localPosition = target.localPosition;
            spotLight.GetComponent<SpotLightUIAnim>().ShowAnimByDelay(1.0f);
        }
    }

    public void HideSpotLight()
    {
        if (m_spotLight != null)
            m_spotLight.SetActive(false);
    }
}
