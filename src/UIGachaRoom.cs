/*
 * A gacha spin over rooms, paid for with keys. OnSpin draws a random room that is locked or
 * upgradeable, then unlocks or upgrades it and records the outcome in the inherited
 * _curSpinResult. On success it sends a PE_GACHAROOM player event. The value OnSpin returns is a
 * separately cleared SpinResult. ShowResult fills the result labels from _curSpinResult and
 * toggles the repeat and multiplier texts by result type. OnBtnAwesomeDown opens the room info
 * screen only after an upgrade.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class UIGachaRoom : UIGacha
{

    [SerializeField]
    private Text m_textResultTitle;
    [SerializeField]
    private Image m_imageItem;
    [SerializeField]
    private Text m_textItemName;


    /// <summary>
    /// Only rooms that are locked or can be upgraded are eligible. It returns null when none
    /// qualify.
    /// </summary>
    RoomManager.RoomInfo _pickRoom()
    {
        RoomManager rm = Helper.GetRoomManager();
        if (rm != null)
        {
            List<RoomManager.RoomInfo> roomlist = rm.GetRoomList();
            if (roomlist != null)
            {
                List<RoomManager.RoomInfo> pool = new List<RoomManager.RoomInfo>();
                foreach (RoomManager.RoomInfo ri in roomlist)
                {
                    if (!ri.m_isUnlocked || ri.IsUpgradeable())
                    {
                        pool.Add(ri);
                    }
                }
                if (pool.Count > 0)
                {
                    // Random.Range with integers excludes the upper bound, so every room in the
                    // pool can be drawn.
                    int i = UnityEngine.Random.Range(0, pool.Count);
                    return pool[i];
                }
            }
        }
        return null;
    }
    override protected UIGacha.SpinResult OnSpin()
    {
        SpinResult ret = new SpinResult();
        ret.ClearResult();
        RoomManager rm = Helper.GetRoomManager();

        if (rm != null)
        {
            List<RoomManager.RoomInfo> roomlist = rm.GetRoomList();
            if (roomlist != null)
            {
                // The shared result is cleared before any outcome is written, so fields from an
                // earlier spin are not reused.
                _curSpinResult.ClearResult();
                RoomManager.RoomInfo rin = _pickRoom();
                if (rin != null)
                {
                    // A room with m_isUnlocked false is still locked; unlocking it counts
                    // as a win.
                    if (!rin.m_isUnlocked)
                    {
                        // If Unlock returns false, the cleared result is left unset and no event
                        // is sent.
                        if (rm.Unlock(rin.m_index))
                        {
                            _curSpinResult.m_succeed = true;
                            _curSpinResult.resTy = EResultType.RES_GET;
                            _curSpinResult.itTy = EItemType.ITEM_ROOM;
                            _curSpinResult._ItemID = rin.m_index;
                            _curSpinResult.m_title = "You Won a Room!";
                            _curSpinResult.m_itemImage = Resources.Load(rin.m_uiTexture, typeof(Sprite)) as Sprite;
                            _curSpinResult.m_itemName = rin.m_name;
                        }
                    }
                    else
                    {
                        // An upgrade counts only when it succeeded and its cost kind is not
                        // UC_NON. This path sets no m_title, so ShowResult shows the cleared
                        // title.
                        RoomManager.UpgradeRes ug = rin.Upgrade();
                        if (ug._succeed)
                        {
                            if (ug._uc != RoomManager.UpgradeCost.UC_NON)
                            {

                                _curSpinResult.m_succeed = true;
                                _curSpinResult.resTy = EResultType.RES_UPGRADE;
                                _curSpinResult.itTy = EItemType.ITEM_ROOM;
                                _curSpinResult._ItemID = rin.m_index;
                                _curSpinResult._upgradeRes = ug;
                                _curSpinResult.m_itemImage = Resources.Load(rin.m_uiTexture, typeof(Sprite)) as Sprite;
                                _curSpinResult.m_itemName = rin.m_name;
                            }
                        }
                    }
                   

                    


                }
                // The event fires only on a successful unlock or upgrade, with paramN 1 for the
                // one room.
                if(_curSpinResult.m_succeed)
                {
                    PlayerEventParam pep;
                    pep = new PlayerEventParam();
                    pep.pe = RoDPlayerEvent.PE_GACHAROOM;
                    pep.paramN = 1;                    
                    Singleton<PlayerEventMgr>.Instance().SendEvent(pep);
                }
            }
        }

        return ret;

    }
    /// <summary>
    /// The spin currency is the player's key count.
    /// </summary>
    override protected int OnGetCurrency()
    {
        return Helper.GetKey();
    }
    /// <summary>
    /// Spending passes a negative amount to AddKey: a cost of 2 adds -2.
    /// </summary>
    override protected void OnSpendCurrency(int count)
    {

        Helper.AddKey(-count);
    }

	/// <summary>
	/// The base class runs first, then these labels are overwritten. Each child is found by name
	/// and skipped if missing. RES_GET hides TextRepeat and shows the score multiplier as a number
	/// followed by "X", so a multiple of 3 shows "3X". RES_UPGRADE does the reverse. Any other
	/// result type leaves these three children as they were.
	/// </summary>
	override protected void ShowResult() {
		base.ShowResult ();
		this.m_textResultTitle.text = _curSpinResult.m_title;
		this.m_imageItem.overrideSprite = _curSpinResult.m_itemImage;
		this.m_textItemName.text = _curSpinResult.m_itemName;
		
		if(this.m_resultRoot!=null)
		{
			Transform tRepeat = this.m_resultRoot.transform.FindChild("TextRepeat");
			if(tRepeat!=null)
			{
				if(_curSpinResult.resTy==EResultType.RES_GET)
				{
					tRepeat.gameObject.SetActive(false);
				}
				else if(_curSpinResult.resTy == EResultType.RES_UPGRADE)
				{
					tRepeat.gameObject.SetActive(true);
				}
			}
			Transform tmComb = this.m_resultRoot.transform.FindChild("TextScoreMultiplier");
			if(tmComb!=null)
			{
				if(_curSpinResult.resTy==EResultType.RES_GET)
				{
					tmComb.gameObject.SetActive(true);
					Text text = tmComb.GetComponent<Text>();
					if(text!=null)
					{
						text.text = Helper.GetGameController().GetScoreMultiple().ToString()+"X";
					}
				}
				else if(_curSpinResult.resTy==EResultType.RES_UPGRADE)
				{
					tmComb.gameObject.SetActive(false);
				}
			}
			Transform tmcb = this.m_resultRoot.transform.FindChild("TextScoreMultiplierTitle");
			if(tmcb!=null)
			{
				if(_curSpinResult.resTy==EResultType.RES_GET)
				{
					tmcb.gameObject.SetActive(true);
				}
				else if(_curSpinResult.resTy==EResultType.RES_UPGRADE)
				{
					tmcb.gameObject.SetActive(false);
				}
			}
		}
	}
    /// <summary>
    /// Only an upgrade result opens UIRoomInfo, which gets the stored upgrade result. Any other
    /// result type returns without action.
    /// </summary>
    override protected void OnBtnAwesomeDown()
    {

		if (_curSpinResult.resTy == EResultType.RES_UPGRADE) {
			GameObject gp = SingletonBehaviour<UIManager>.Instance().LoadUI("UIRoomInfo");
			if (gp != null) {
				UIRoomInfo ri = gp.GetComponent<UIRoomInfo>();
				if(ri) {
					ri.SetRoomUpgradeInfo(_curSpinResult._upgradeRes);
				}
			}
		} else {
			return;	
		}

    }

}
