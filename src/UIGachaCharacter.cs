using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Character lottery paid with coins: it unlocks a random locked character or upgrades an unlocked
/// one. The result is left on GameController so the hub scroll can jump to that character.
/// </summary>
public class UIGachaCharacter : UIGacha
{
    [SerializeField]
    private Text m_textResultTitle;
    [SerializeField]
    private Image m_imageItem;
    [SerializeField]
    private Text m_textItemName;

    private bool m_isFromGameover;
    private bool m_isQuitting;

    /// <summary>
    /// Set by the game-over screen each time it opens the gacha. Before the first minion is made
    /// the spin button is spotlit and the spin gives the tutorial character.
    /// </summary>
    public bool IsFromGameover
    {
        get { return m_isFromGameover; }
        set
        {
            m_isFromGameover = value;
            if (m_isFromGameover && !TutorialManager.IsMakeMinion)
            {
                AddSpotLight();
                ShowSpotLight();
            }
        }
    }

    void OnApplicationQuit()
    {
        m_isQuitting = true;
    }

    /// <summary>
    /// Closing the gacha in the hub moves the scroll to the character just won. From game over the
    /// result waits until the hub is loaded again; while the app quits nothing is staged.
    /// </summary>
    void OnDisable()
    {
        GameController gameController = SingletonBehaviour<GameController>.Instance();
        if (!m_isQuitting && !m_isFromGameover && gameController.GachaCharIndex > 0 && gameController.GetGameState() == GameController.eGameState.INIT)
        {
            MainRoom mainRoom = SingletonBehaviour<RoomLoader>.Instance().GetMainRoom();
            if (mainRoom != null && mainRoom.m_charsScroll != null)
            {
                mainRoom.m_charsScroll.SetToTube(gameController.GachaCharIndex);
                gameController.GachaCharIndex = 0;
            }
        }
        m_isFromGameover = false;
    }

    /// <summary>
    /// Locked characters and unlocked ones below the level cap are eligible; null when none is.
    /// </summary>
    CharacterManager.CharacterInfo _pickCharacter()
    {
        CharacterManager cm = Singleton<CharacterManager>.Instance();

        // The first spin of the tutorial always gives the tutorial character.
        if (!TutorialManager.IsMakeMinion)
        {
            CharacterManager.CharacterInfo first = cm.GetCharacterInfo(TutorialManager.TUTORIAL_FIRST_UNLOCK_CHAR);
            if (first != null && !first.m_isUnlocked)
                return first;
        }

        List<CharacterManager.CharacterInfo> pool = new List<CharacterManager.CharacterInfo>();
        foreach (CharacterManager.CharacterInfo info in cm.GetCharacterList())
        {
            if (info.IsEmpty())
                continue;
            if (!info.m_isUnlocked || info.IsUpgradeable())
                pool.Add(info);
        }
        if (pool.Count > 0)
            return pool[UnityEngine.Random.Range(0, pool.Count)];

        return null;
    }

    /// <summary>
    /// Like the room gacha, the outcome goes into _curSpinResult and the returned result is unused.
    /// </summary>
    override protected UIGacha.SpinResult OnSpin()
    {
        _curSpinResult.ClearResult();
        GameController gameController = SingletonBehaviour<GameController>.Instance();
        CharacterManager.CharacterInfo info = _pickCharacter();
        if (info == null)
            return null;

        if (!info.m_isUnlocked)
        {
            if (Singleton<CharacterManager>.Instance().Unlock(info.m_index))
            {
                _curSpinResult.m_succeed = true;
                _curSpinResult.resTy = EResultType.RES_GET;
                _curSpinResult.m_title = "You Won a Character!";
                gameController.gachaCharResult = GachaResultType.Unlock;
                gameController.IsNewGachaChar = true;
            }
        }
        else
        {
            CharacterManager.UpgradeResult ug = info.Upgrade();
            if (ug._isSucceed)
            {
                _curSpinResult.m_succeed = true;
                _curSpinResult.resTy = EResultType.RES_UPGRADE;
                _curSpinResult._chaUpgradeRes = ug;
                _curSpinResult.m_title = "Level Up!";
                gameController.gachaCharResult = info.IsMaxLevel() ? GachaResultType.LevelMax : GachaResultType.Upgrade;
                gameController.IsNewGachaChar = false;

                // The first upgrade records the upgrade step (the tutorial checker logs it once).
                TutorialManager tutorial = SingletonBehaviour<TutorialManager>.Instance();
                if (tutorial != null && !tutorial.IsTutorialFinished(TutorialManager.eEventSequence.UPGRADE_CHARACTER))
                    TutorialManager.SetTutorial(TutorialManager.eEventSequence.UPGRADE_CHARACTER, true);
            }
        }

        if (_curSpinResult.m_succeed)
        {
            _curSpinResult.itTy = EItemType.ITEM_CHA;
            _curSpinResult._ItemID = info.m_index;
            _curSpinResult.m_itemImage = Resources.Load(info.m_uiTexture, typeof(Sprite)) as Sprite;
            _curSpinResult.m_itemName = info.m_name;
            gameController.GachaCharIndex = info.m_index;

            if (!TutorialManager.IsMakeMinion)
                TutorialManager.SetTutorial(TutorialManager.eEventSequence.MAKE_A_MINION, true);
        }

        return null;
    }

    override protected int OnGetCurrency()
    {
        return Helper.GetCoin();
    }

    override protected void OnSpendCurrency(int count)
    {
        Helper.AddCoin(-count);
    }

    override protected void ShowResult()
    {
        base.ShowResult();
        m_textResultTitle.text = _curSpinResult.m_title;
        m_imageItem.overrideSprite = _curSpinResult.m_itemImage;
        m_textItemName.text = _curSpinResult.m_itemName;
    }

    /// <summary>
    /// Only upgrade results open the character info screen with the upgrade details.
    /// </summary>
    override protected void OnBtnAwesomeDown()
    {
        if (_curSpinResult.resTy != EResultType.RES_UPGRADE)
            return;

        GameObject go = SingletonBehaviour<UIManager>.Instance().LoadUI("UICharacterInfo");
        if (go != null)
        {
            UICharactersInfo info = go.GetComponent<UICharactersInfo>();
            if (info != null)
                info.SetChaUpgradeInfo(_curSpinResult._chaUpgradeRes);
        }
    }
}
