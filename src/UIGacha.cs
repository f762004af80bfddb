/*
 * Base screen for a paid gacha spin. Subclasses override the virtual hooks that supply the
 * balance, fill the spin outcome, charge currency and show the result. Awake reads the spin cost
 * and subscribes to coin and key changes, and OnDestroy removes those subscriptions. ClickBtnSpin
 * opens the shop when the balance is short; otherwise it locks the buttons and runs Spin. Spin
 * clears the shared result, lets OnSpin fill it, and charges the cost whether the spin succeeds or
 * fails. It then shows the result or calls OnSpinFailed, and finally unlocks the buttons.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

/// <summary>
/// 转轮
/// 选择
/// </summary>
public class UIGacha : MonoBehaviour
{
	public enum EItemType
	{
		ITEM_INVALID = 0,
		ITEM_ROOM = 1,
		ITEM_CHA = 2,
	}

	public enum EResultType
	{
		RES_INVALID = 0,
		RES_GET = 1,
		RES_UPGRADE = 2,
	}
	
	/// <summary>
	/// A single instance, _curSpinResult, is reused for every spin. ClearResult resets it so values
	/// from one spin do not carry into the next.
	/// </summary>
	protected class SpinResult
	{
		public bool m_succeed;
		public string m_title;
		public Sprite m_itemImage;
		public string m_itemName;
		public RoomManager.UpgradeRes _upgradeRes;
		public CharacterManager.UpgradeResult _chaUpgradeRes;
		public EResultType resTy;
		public EItemType itTy;
		public int _ItemID;

		public void ClearResult()
		{
			m_succeed = false;
			m_title = string.Empty;
			m_itemImage = null;
			m_itemName = string.Empty;
			resTy = EResultType.RES_INVALID;
			itTy = EItemType.ITEM_INVALID;
			_ItemID = 0;

			_upgradeRes._succeed = false;
		}
	}

	[SerializeField]
	protected Button m_btnBack;

	[SerializeField]
	protected Text m_textKeyCount;

	[SerializeField]
	protected Text m_textCoinCount;

	[SerializeField]
	protected string kSpinCostName = "currency";

	[SerializeField]
	protected Button m_btnSpin;
	public Text m_btnSpinText;
	public Text m_btnSpin2Text;

	[SerializeField]
	protected Button m_btnCheatAddKey;

	[SerializeField]
	protected Button m_btnCheatAddCoin;

	[SerializeField]
	protected GameObject m_resultRoot;

	protected UIGacha.SpinResult _curSpinResult = new UIGacha.SpinResult();

	// event
	private CoinChangedSubject m_coinChangedSubject;
	private KeyChangedSubject m_keyChangedSubject;

	protected int kSpinCostCount;

    public System.Action onQuitFromGacha;

    [HideInInspector]
    public GameObject spotLight;

    void Awake()
	{
		m_coinChangedSubject = SingletonBehaviour<SubjectManager>.Instance().GetSubject<CoinChangedSubject>();
		m_keyChangedSubject = SingletonBehaviour<SubjectManager>.Instance().GetSubject<KeyChangedSubject>();

		m_coinChangedSubject.OnNotify += OnCoinChanged;
		m_keyChangedSubject.OnNotify += OnKeyChanged;

		string miscStr1 = string.Empty;
		// The online value is used when it is non-empty, otherwise local misc data. If parsing
		// fails, TryParse sets the cost to 0. For example, an empty online value with "200" in
		// misc data gives a cost of 200.
		string miscStr2 = Yodo1SDK.OnlineValue("CharacterGachaCost");
		if( !string.IsNullOrEmpty(miscStr2))
		{
			miscStr1 = miscStr2;
		}
		if(string.IsNullOrEmpty(miscStr1))
		{
			miscStr1 = Global.GetMiscData("CharacterGachaCost");
		}
		int.TryParse(miscStr1, out Global.CHARACTER_GACHA_COST);
		kSpinCostCount = Global.CHARACTER_GACHA_COST;
	}

	void Start()
	{
		
	}
	
	void OnDestroy()
	{
		m_coinChangedSubject.OnNotify -= OnCoinChanged;
		m_keyChangedSubject.OnNotify -= OnKeyChanged;
	}

	/// <summary>
	/// Runs Init on every enable, so labels and cheat buttons match the current cost. It also
	/// re-shows the back button, which Spin hides.
	/// </summary>
	void OnEnable()
	{
		Init();

		if (!m_btnBack.gameObject.activeSelf)
		{
			m_btnBack.gameObject.SetActive(true);
		}
	}

	private void Init()
	{
		OnInit();
	}

	protected virtual void OnInit()
	{
		Text txtComponent = m_btnSpin.GetComponentInChildren<Text>();
		if(txtComponent)
		{
			txtComponent.text = Helper.GetCoinToShow(kSpinCostCount) + kSpinCostName;
		}

		txtComponent = m_btnCheatAddKey.GetComponentInChildren<Text>();
		if(txtComponent != null)
		{
			txtComponent.text = "add " + Helper.GetCoinToShow(kSpinCostCount);
		}

		txtComponent = m_btnCheatAddCoin.GetComponentInChildren<Text>();
		if(txtComponent != null)
		{
			txtComponent.text = "add " + Helper.GetCoinToShow(kSpinCostCount);
		}

		m_btnCheatAddKey.gameObject.SetActive(GameManager.IsCheatEnable);
		m_btnCheatAddCoin.gameObject.SetActive(GameManager.IsCheatEnable);

		Refresh();
	}

	public void OnCoinChanged ()
	{
		m_textCoinCount.text = Utility.SetNumFormat(int.Parse(Helper.GetCoinToShow()));

		Refresh();
	}

	public void OnKeyChanged ()
	{
		m_textKeyCount.text = string.Empty + Helper.GetKey();
	}

	private void Refresh()
	{

	}

	private void RefreshMainRoomScroll()
	{
		MainRoom mRoom = SingletonBehaviour<RoomLoader>.Instance().GetMainRoom();
		if(mRoom != null )
		{
			mRoom.CharsScrollNode.gameObject.SetActive(true);
			mRoom.m_charsScroll.RefreshCells();
		}
	}

	public void LockUI()
	{
		m_btnSpin.interactable = false;
		m_btnBack.interactable = false;
	}

	public void UnlockUI()
	{
		m_btnSpin.interactable = true;
		m_btnBack.interactable = true;
	}

    /// <summary>
    /// BtnMask is found by name anywhere in the scene. onQuitFromGacha runs before this UI is
    /// destroyed.
    /// </summary>
    void OnQuitUI()
    {
        var btnMask = GameObject.Find("BtnMask");
        if (btnMask != null)
            btnMask.SetActive(false);

        if (onQuitFromGacha != null) { onQuitFromGacha(); }

        SingletonBehaviour<UIManager>.Instance().DestroyUI(gameObject, false);
    }

    public void ClickBtnBack()
    {
		//Google Analytics
		StatisticsAnalytics.CustomEvent("UIGacha_ClickBtnBack");

        OnQuitUI();
    }

    public void GachaBtnBack()
    {
        //Google Analytics
        StatisticsAnalytics.CustomEvent("UIGacha_ClickGachaBtnBack");

        OnQuitUI();
    }

    public void ClickBtnSpin()
{
		int itemCount = GetCurrency();

		// With a balance of 90 and a cost of 100, the shop opens, nothing is charged and no spin
		// happens.
		if(itemCount < kSpinCostCount)
		{
			OpenShop();

			//Google Analytics
			StatisticsAnalytics.CustomEvent("UIGacha_OutOfCoin");
			return;
		}

		//Lock
		LockUI();


		_curSpinResult.ClearResult();
		Spin();

		//Google Analytics
		StatisticsAnalytics.CustomEvent("UIGachaCha_Spin");

        HideSpotLight();
	}

	public void ClickBtnCoinPlus()
	{
		OpenShop();

		// Google Analytics
		StatisticsAnalytics.CustomEvent("UIGacha_ClickPlusCoin");
	}

	private static void OpenShop()
	{
		var objShop = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("UI/Shop/Shop"));
        var shop = objShop.GetComponent<Shop>();
        if (shop != null)
        {   //Open coin view
            shop.SetSection(0);
        }
	}

	public int GetCurrency()
	{
		return OnGetCurrency();
	}

	protected virtual int OnGetCurrency()
	{
		return 0;
	}

	/// <summary>
	/// The value returned by OnSpin is not read; subclasses report the outcome through
	/// _curSpinResult. With the base OnSpin, m_succeed stays false, so the failure branch runs and
	/// the cost is still charged.
	/// </summary>
	public void Spin()
	{
		//Default
		_curSpinResult.ClearResult();
		
		OnSpin();

		m_btnBack.gameObject.SetActive(false);

		//Calculate
		if(_curSpinResult.m_succeed)
		{
			SpendCurrency(kSpinCostCount);
			
			Refresh();

			RefreshMainRoomScroll();

			if(_curSpinResult.itTy == EItemType.ITEM_CHA)
			{
				StatisticsAnalytics.Buy("spin_character", 1, kSpinCostCount);
			}
			
			if(_curSpinResult.itTy == EItemType.ITEM_ROOM)
			{
				StatisticsAnalytics.Buy("spin_room", 1, kSpinCostCount);
			}

			// The unlocked-character count is reported as the player level after every successful
			// spin, whether a room or a character was won.
			Yodo1SDK.SetPlayerLevel(Singleton<CharacterManager>.Instance().GetUnlockedCount());

			ShowResult();
		}
		else
		{
			SpendCurrency(kSpinCostCount);
			
			Refresh();

			OnSpinFailed();
		}

		UnlockUI();
	}

	protected virtual SpinResult OnSpin()
	{
		return null;
	}

	protected virtual void OnSpinFailed()
	{
	}

	// Subclasses fill the result panel after calling this.
	protected virtual void ShowResult()
	{
		if (m_resultRoot != null)
		{
			m_resultRoot.SetActive(true);
		}
	}

	/// <summary>
	/// A positive count spends currency. The cheat buttons pass the negated cost through this same
	/// path.
	/// </summary>
	private void SpendCurrency(int count)
	{
		OnSpendCurrency(count);
	}
	
	protected virtual void OnSpendCurrency(int count)
	{
	}

	protected virtual void OnBtnAwesomeDown()
	{
	}

	void SetSpinResult(SpinResult result)
	{
	}

	public void ClickBtnAwesome()
	{
		OnBtnAwesomeDown();
	}

	public void ClickBtnCheatAddKey()
	{
		SpendCurrency(- kSpinCostCount);

		Refresh();
	}

	public void ClickBtnCheatAddCoin()
	{
		SpendCurrency(- kSpinCostCount);

		Refresh();
	}

    /// <summary>
    /// Creates the spotlight only once, as a hidden child of this screen. ShowSpotLight later moves
    /// it onto the spin button's local position.
    /// </summary>
    public void AddSpotLight()
    {
        const string RES_PATH = "SceneObjects/SpotLightUIPopup";

        if (spotLight == null)
        {
            spotLight = (GameObject)Instantiate(Resources.Load(RES_PATH));
            spotLight.transform.SetParent(this.gameObject.transform);
            spotLight.transform.localScale = new Vector3(1.5f, 0.8f, 1);
            spotLight.transform.localPosition = Vector3.zero;

            spotLight.SetActive(false);
        }

    }

    public void ShowSpotLight()
    {
        // Acts only when the spotlight exists and is hidden, so repeated calls do not restart its
        // 2.5 s delayed animation.
        if (spotLight != null && !spotLight.activeSelf)
        {
            spotLight.SetActive(true);
            spotLight.GetComponent<SpotLightUIAnim>().ShowAnimByDelay(2.5f);
			spotLight.transform.localPosition = m_btnSpin.gameObject.transform.localPosition;
        }
    }

    public void HideSpotLight()
    {
        if (spotLight != null)
        {
            spotLight.SetActive(false);
        }
    }
}
