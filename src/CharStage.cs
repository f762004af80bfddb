/*
 * Runs a character-selection stage that shows the character of whichever selection tube is chosen
 * inside its own enlarged copy of a tube prefab. SetChar is the entry point. It detaches the
 * previously staged tube and sends its character back, then stages the new tube and subscribes
 * Refresh to that character's cooldown end. It creates the stage tube on first use and finishes
 * with RefreshStageTube, which records the selection, moves the character into the stage tube and
 * raises onCharSelected. m_selectedTube is the shared state that most other methods read through
 * CurrentCharacterInfo. OnEnable and OnDisable switch the stage tube's collider and contents, and
 * the purchase and gacha handlers close the locked popup that CheckCharIsUnlock opens.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class CharStage : MonoBehaviour
{
    [SerializeField]
    public AudioClip acScrollChar;

    [SerializeField]
    public AudioClip acSelectChar;

    [SerializeField]
    public float groundY;  

    [SerializeField]
    CharInfo CharInfoScreen = null;

    [SerializeField]
    public Button SelectButton;

    [SerializeField]
    public Text CharStatusTxt;

    /// <summary>
    /// Tube whose character is currently on stage. It is null until the first SetChar, and
    /// CurrentCharacterInfo and most refresh paths return early or do nothing while it is null.
    /// </summary>
    UICharTube m_selectedTube;
    /// <summary>
    /// Instantiated cylinder prefab. It is loaded only when still null, so later CreateStageTube
    /// calls reuse the same object.
    /// </summary>
    GameObject m_stageObject;
    UICharTube m_stageTube;
    CharacterBase m_curChar;
    /// <summary>
    /// Set when the locked popup opens and destroyed by whichever popup button handler runs.
    /// </summary>
    GameObject LockedPopup;
    Transform m_stagetube_cover;
    Transform m_stagetube_back;
    Transform m_stagetube_star;
    Transform m_stagetube_claw;
    Renderer m_stagetube_starbg;
    /// <summary>
    /// Star background sorting order captured right after creation, so each refresh sets base plus
    /// 12 instead of adding 12 to an already raised value.
    /// </summary>
    int m_stagetube_starbg_baseOrder;

    public Sprite NormalCylinderCover;
    public Sprite NormalBackGlass;
    public Sprite HighlightCylinderCovers;
    public Sprite HighlightFrontGlass;

    /// <summary>
    /// Local Y of the stage tube at rest; TUBE_OUT_POSY is the raised start point of the drop-in
    /// tween.
    /// </summary>
    private const float TUBE_IN_POSY = 0.0f;
    private const float TUBE_OUT_POSY = 10.0f;

    #region Callback hooks
    public System.Action<CharacterManager.CharacterInfo> onCharSelected;
    public System.Action<UICharTube> onLockonTube;

    public CharacterBase CurrentCharacter
    {
        get { return m_curChar; }
    }

    public CharacterManager.CharacterInfo CurrentCharacterInfo
    {
        get
        {
            if (m_selectedTube != null)
            {
                return m_selectedTube.CharacterInfo;
            }
            else
            {
                return null;
            }
        }
    }
    #endregion

    void OnEnable()
    {
        // No stage tube exists before the first SetChar, so enabling the object earlier has
        // nothing to restore.
        if (m_stageTube != null)
        {
            // Cancelling first keeps repeated enables within one frame from queuing several
            // pending collider calls.
            CancelInvoke("DelaySetCollider");
            // The collider is switched back on about one frame later rather than in the same frame
            // as the enable.
            Invoke("DelaySetCollider", Time.deltaTime);

            ShowStageTubeAnim();
        }
}

    void DelaySetCollider()
    {
        if (m_stageTube != null)
        {
            m_stageTube.IsColliderEnable = true;
        }
    }

    void OnDisable()
    {
        // Disabling the collider and clearing the stage undoes what OnEnable and DelaySetCollider
        // restore.
        if (m_stageTube != null)
        {
            m_stageTube.IsColliderEnable = false;
            m_stageTube.ClearStage();
        }
    }

    public void SetChar(UICharTube curTube)
    {
        // Unsubscribing before unstaging stops the old character's cooldown end from refreshing
        // the stage for a tube that is no longer shown.
        if (m_selectedTube != null)
        {
            m_selectedTube.CharacterInfo.OnCoolDownEnd -= Refresh;
            m_selectedTube.Unstage();
        }

        // Sends the old tube's character back to its own tube and nulls m_selectedTube, so this
        // must run before the new tube is assigned.
        ResetCharToBackTube();

        m_selectedTube = curTube;
        m_selectedTube.Stage(this);
        m_selectedTube.CharacterInfo.OnCoolDownEnd += Refresh;

        // The stage tube is built lazily on the first selection. CreateStageTube already calls
        // RefreshStageTube, so the first selection refreshes twice.
        if (m_stageTube == null)
        {
            CreateStageTube();
        }
        RefreshStageTube();

        if (CharInfoScreen != null)
        {
            CharInfoScreen.SetCharInfo(m_selectedTube.CharacterInfo, m_selectedTube);
        }

        CameraMove myCamera = GameCamera.Instance.Mover;
        // The scroll sound plays only while the camera is in the main room and this stage is on
        // screen, so selections made elsewhere stay silent.
        if (null != myCamera && myCamera.IsAtMainRoom())
        {
            AudioSource ads = GetComponent<AudioSource>();
            if (null != ads && Helper.CheckInScreen(this.transform))
            {
                ads.clip = acScrollChar;
                ads.loop = false;
                ads.Play();
            }
        }
    }

    public void RefreshCharInfo()
    {
        // Reads the temporary selection, which RefreshStageTube sets even for locked characters,
        // so a locked one shows the grey locked status.
        int curChar = Singleton<CharacterManager>.Instance().GetTempSelectedCharacter();
        CharacterManager.CharacterInfo charInfo = Singleton<CharacterManager>.Instance().GetCharacterInfo(curChar);
        bool isUnlocked = Singleton<CharacterManager>.Instance().IsUnlocked(curChar);

        if (charInfo != null)
        {
            
            if (isUnlocked)
            {                
                if (charInfo.m_isColdDown)
                {
                    CharStatusTxt.text = TextHelper.Text("TXT_CHAR_STATUS_RESTING");
                    CharStatusTxt.color = Color.red;
                }
                else
                {
                    CharStatusTxt.text = TextHelper.Text("TXT_CHAR_STATUS_READY");
                    CharStatusTxt.color = Color.green;
                }
            }
            else
            {        
                CharStatusTxt.text = TextHelper.Text("TXT_CHAR_STATUS_LOCKED");
                // 127/255 is about 0.5 on each channel, a mid grey.
                CharStatusTxt.color = new Color(127f / 255f, 127f / 255f, 127f / 255f);
            }
        }
    }

    public void CleanStageTube()
    {
        if (m_stageTube != null)
        {
            m_stageTube.ClearStage();
        }

        CharacterBase currentChar = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if (currentChar != null)
        {
            currentChar.gameObject.SetActive(false);
        }
    }

    public void CreateStageTube()
    {
        // Hides any character already on stage and the in-game character before the tube is
        // rebuilt.
        CleanStageTube();

        if (m_stageObject == null)
        {
            m_stageObject = Instantiate(Resources.Load<GameObject>("SceneObjects/CharCylinder"), transform.position, Quaternion.identity) as GameObject;
        }

        // change sorting layer
		SpriteRenderer[] spriteRenders = m_stageObject.GetComponentsInChildren<SpriteRenderer>();

		for (int i = 0; i < spriteRenders.Length; i++)
		{
			spriteRenders[i].sortingLayerName = "FGObjects";
			// Moves each prefab sprite 20 orders up on the FGObjects layer so the tube draws above
			// other foreground objects.
			spriteRenders[i].sortingOrder += 20;
		}
        
        m_stageTube = m_stageObject.GetComponent<UICharTube>();
        // Init runs before the node fields below are read from the tube.
        m_stageTube.Init();

		m_stageTube.IsStageTube = true;

		// Touching the stage tube is reported through OnTubeTriggerEnter and forwarded to
		// onLockonTube.
		m_stageTube.onSelectTube = OnTubeTriggerEnter;

        m_stagetube_cover = m_stageTube.m_coverNode;
        m_stagetube_back = m_stageTube.m_backGlassNode;
        m_stagetube_star = m_stageTube.m_levelNode;
        m_stagetube_claw = m_stageTube.m_clawNode;
        m_stagetube_starbg = m_stageTube.m_skin_starBG;
        if (m_stagetube_starbg != null)
        {
            m_stagetube_starbg_baseOrder = m_stagetube_starbg.sortingOrder;
        }

        // The star and claw are scaled relative to the prefab, the cover is reset to unit scale,
        // and the back glass is shrunk and lowered for the stage view.
        m_stagetube_star.transform.localScale *= 1.2f;
        m_stagetube_cover.transform.localScale = Vector3.one * 1.0f;
        m_stagetube_back.localPosition = new Vector3(0, -0.7f, 0);
        m_stagetube_back.transform.localScale *= 0.67f;
        m_stagetube_claw.transform.localScale *= 1.2f;

        m_stageTube.transform.SetParent(transform);
        m_stageTube.transform.localPosition = Vector3.zero;

        RefreshStageTube();
    }

    public void RefreshStageTube()
    {
        if (CurrentCharacterInfo == null)
        {
            return;
        }

        // refresh level
        if (m_stageTube != null)
        {
            // Runs only when a tube is selected and the stage tube exists. It resets the cover,
            // back glass, star and claw to their normal sprites and fixed positions each time.
            Global.isSelect = true;
            
            m_stagetube_cover.GetComponent<SpriteRenderer>().sprite = NormalCylinderCover;
            m_stagetube_back.GetComponent<SpriteRenderer>().sprite = NormalBackGlass;
            m_stagetube_cover.localPosition = new Vector3(-0.06f, 1.5f, 0);
            m_stagetube_star.transform.localPosition = new Vector3(-0.39f, 1f, 0);
            m_stagetube_claw.localPosition = new Vector3(-0.12f, 2.83f, 0);

            // The temporary selection always follows the staged tube, but the real selected
            // character changes only when that character is unlocked.
            Singleton<CharacterManager>.Instance().SetTempSelectedCharacter(m_selectedTube.GetCharID());

            if (Singleton<CharacterManager>.Instance().IsUnlocked(m_selectedTube.GetCharID()))
            {
                Singleton<CharacterManager>.Instance().SetSelectedCharacter(m_selectedTube.GetCharID());
            }

            // Hides the in-game character so that only the staged copy is visible while browsing.
            if (SingletonBehaviour<GameController>.Instance().GetCharacter() != null){

                    SingletonBehaviour<GameController>.Instance().GetCharacter().gameObject.SetActive(false);
                
            }
           

            SetCharIntoTube();     
            SingletonBehaviour<RoomLoader>.Instance().GetMainRoom().RefreshCapsuleUIInfo();
        }

        // inherited level sortorder
        if (m_stagetube_starbg != null)
        {
            // Example: a base order of 5 gives the star background 17 and the cooldown text 18,
            // which puts the text just above the background.
            m_stagetube_starbg.sortingOrder = m_stagetube_starbg_baseOrder + 12;
            m_stageTube.CoolDownTextSortorder = m_stagetube_starbg.sortingOrder + 1;
        }

        // status refresh
        Refresh();

        // MainRoom reload Character
        if (onCharSelected != null)
        {
            // Raised after the status refresh so that listeners see the new character and its
            // updated tube.
            onCharSelected(CurrentCharacterInfo);
        }
    }
    

    public void SetCharIntoTube()
    {
        GameObject charObj = null;

        if (m_selectedTube != null)
        {
            // The flag is set on the tube before its character object is taken.
            m_selectedTube.GetComponent<UICharTube>().isInfrontTube = true;
            charObj = m_selectedTube.charObject;
        }       

        if (charObj != null)
        {
            charObj.SetActive(true);
            // A character object without CharacterBase is still shown and positioned but is not
            // reparented or initialised.
            m_curChar = charObj.GetComponent<CharacterBase>();

            if (m_curChar != null)
            {
                charObj.transform.SetParent(m_stageTube.transform);
                // The character becomes a child of the stage tube and is drawn at 0.65 of its
                // normal scale.
                charObj.transform.localScale = Vector3.one * 0.65f;

                m_curChar.InitCharacter(CurrentCharacterInfo.m_index);

                Rigidbody2D rigid = charObj.GetComponent<Rigidbody2D>();
                if (rigid)
                {
                    // Sleeping the body and making it kinematic keeps the character from falling
                    // out of the tube under physics.
                    rigid.Sleep();
                    rigid.isKinematic = true;
                }
                MeshRenderer meshRenderer = charObj.GetComponent<MeshRenderer>();
                if (meshRenderer != null)
                {
                    meshRenderer.enabled = true;
                    meshRenderer.sortingLayerName = "FGObjects";
                    meshRenderer.sortingOrder = 1;
                }

                SortingLayerYUpdate sortUp = charObj.GetComponent<SortingLayerYUpdate>();
                if (sortUp != null)
                {
                    // Turning off the Y-based sorting keeps the order of 1 set just above from
                    // being overwritten.
                    sortUp.enabled = false;
                }

                if (m_stageTube != null)
                {
                    m_stageTube.SetCharID(CurrentCharacterInfo.m_index);                  
                    m_stageTube.LinkCharReference(m_curChar);
                    charObj.transform.localPosition = m_stageTube.GetCharacterLocalPosition();
                }
            }
            // This runs after the tube-supplied position, so this fixed offset is the position
            // that remains.
            charObj.transform.localPosition = new Vector3(0.008f, -1.63f, 0);
            // Picks the swim or idle animation for the character now on stage.
            SetStageCharView();
        }
    }


    void SetSpecificCharState()
    {
        CharacterManager.CharacterInfo curInfo = m_stageTube.CharacterInfo;
        if (curInfo != null)
        {
            Debug.LogError("SetChar: " + curInfo.m_index);
        }
    }


    

    public bool CreateCharInGame()
    {
        if (m_selectedTube != null)
        {
            // Hides the staged copy before the in-game character is shown.
            m_selectedTube.charObject.SetActive(false);
        }

        // A character is loaded only when none exists or when the existing one's ID differs from
        // the selected character. It returns true only in that case.
        if (SingletonBehaviour<GameController>.Instance().GetCharacter() == null ||
            (SingletonBehaviour<GameController>.Instance().GetCharacter() != null &&
            Singleton<CharacterManager>.Instance().GetSelectedCharacter() != SingletonBehaviour<GameController>.Instance().GetCharacter().GetCharacterID()))
        {
            SingletonBehaviour<GameController>.Instance().LoadCharacterInMainRoom(false, 0);

            string curCharName = CurrentCharacterInfo.m_prefabName;

            // init char
            SingletonBehaviour<GameController>.Instance().GetCharacter().gameObject.SetActive(true);
            // Places the loaded character at a fixed world position once it is activated.
            SingletonBehaviour<GameController>.Instance().GetCharacter().transform.position = new Vector3(-15.6f, 1f, 0);

            return true;
        }
        return false;
    }

    void ResetCharToBackTube(bool active = true)
    {
        if (m_selectedTube != null)
        {
            m_selectedTube.GetComponent<UICharTube>().isInfrontTube = false;
            // Returns the character to its own tube, active by default, and clears the selection
            // so that the next tube can be staged.
            m_selectedTube.ReAttachChar(active);
            m_selectedTube = null;
        }
    }

    public void SetStageCharView()
    {
        if (CurrentCharacter == null)
        {
            return;
        }

        if (CurrentCharacterInfo == null)
        {
            return;
        }

        bool isUnlocked = false;
        // Swim is used only when the character is unlocked and not cooling down. Locked or resting
        // characters idle.
        if (CurrentCharacterInfo.m_isUnlocked && !CurrentCharacterInfo.m_isColdDown)
        {
            isUnlocked = true;
        }

        if (isUnlocked)
        {
            CurrentCharacter.SetAnimation("swim", true);
        }
        else
        {
            CurrentCharacter.SetAnimation("idle", true);
        }
    }

    public void Skin(int skinid)
    {
        if (m_selectedTube == null)
        {
            return;
        }

        if (CurrentCharacter != null && m_selectedTube.CharacterInfo != null)
        {
            TransformSkins transformSkins = CurrentCharacter.GetComponent<TransformSkins>();
            if (transformSkins != null)
            {
                // The skin is swapped only when the staged character has a TransformSkins
                // component. The animation and sound still run when it does not.
                transformSkins.ReplaceSkin(skinid);
            }
        }

        SetStageCharView();


        AudioSource ads = gameObject.GetComponent<AudioSource>();
        if (ads != null)
        {
            // No clip is assigned here, so this plays whatever clip the AudioSource currently
            // holds, such as the scroll clip set by SetChar.
            ads.Play();
        }
    }

    /// <summary>
    /// Also runs through the OnCoolDownEnd subscription made in SetChar, so the stage view and
    /// cooldown display update when resting ends.
    /// </summary>
    public void Refresh()
    {
        if (m_stageTube != null)
        {
            m_stageTube.RefreshTube();
        }        
            
        bool isColddown = false;
        // With no selected tube the cooldown display is hidden.
        if(CurrentCharacterInfo != null){
            isColddown = CurrentCharacterInfo.IsColdDown();
        }
        if (CharInfoScreen != null)
        {
            CharInfoScreen.IsShowCooldown = isColddown;
        }

        SetStageCharView();
    }

    public bool CheckCharIsUnlock()
    {
        // Returns false and opens the locked popup only for a known locked character. It returns
        // true when no tube is selected or the character is unlocked.
        if (CurrentCharacterInfo != null)
        {
            if (!CurrentCharacterInfo.m_isUnlocked)
            {
                UIPopupConfirmBase charPop = SingletonBehaviour<UIManager>.Instance().LoadUI<UIPopupConfirmBase>("UIPopup_CharLocked");
                if (charPop != null)
                {
                    LockedPopup = charPop.gameObject;

                    // load lock popup text
                    InitPurchasePop(charPop);
                    charPop.onClickConfirm = OnClickButtonBuy;
                }

                return false;
            }
        }
        return true;
    }

    void InitPurchasePop(UIPopupConfirmBase popup)
    {
        MainRoom curMainRoom = SingletonBehaviour<RoomLoader>.Instance().GetMainRoom();
        if (curMainRoom != null && popup.TextContent != null)
        {
            // The localized text holds a literal backslash-n sequence, which is turned into real
            // line breaks after the name is inserted.
            popup.TextContent = string.Format(TextHelper.Text("TXT_CHAR_LOCKED"), curMainRoom.m_charInfoPanel.GetCharacterName()).Replace("\\n", "\n"); ;
            
            if (curMainRoom.m_charInfoPanel != null)
            {
                // An empty or null price falls back to N/A on the confirm button.
                if (curMainRoom.m_charInfoPanel.GetCharacterPrice() != null && !curMainRoom.m_charInfoPanel.GetCharacterPrice().Equals(string.Empty))
                {
                    popup.TextConfirmBtn = curMainRoom.m_charInfoPanel.GetCharacterPrice();
                }
                else
                {
                    popup.TextConfirmBtn = "N/A";
                }
            }
        }
    }

    public void OnClickButtonBuy()
    {
        // The popup is destroyed before the purchase starts, so that the purchase UI is not
        // stacked over it.
        Destroy(LockedPopup);

        MainRoom curMainRoom = SingletonBehaviour<RoomLoader>.Instance().GetMainRoom();
        if (curMainRoom != null)
        {
            curMainRoom.m_charInfoPanel.PurchaseCharacter();
        }

        StatisticsAnalytics.CustomEvent("CharScroll_WantUnlocked");
    }

    public void ClickBtnConfirmInCharacterScroll()
    {
        // Closes the popup and opens the gacha screen from the main UI when that UI exists.
        Destroy(LockedPopup);

        UIMain curMainUI = SingletonBehaviour<UIManager>.Instance().MainUI();
        if (curMainUI != null)
            curMainUI.ClickBtnCharacterGacha();

        string curCharName = string.Empty;
        if (CurrentCharacterInfo != null)
        {
            curCharName = CurrentCharacterInfo.m_prefabName;
        }
        StatisticsAnalytics.CustomEvent("CharScroll_WantUnlocked");
    }


    public void ClickBtnCancelInCharacterScroll()
    {
        // Only closes the popup and logs the declined-unlock event; the selection is unchanged.
        Destroy(LockedPopup);

        string curCharName = string.Empty;
        if (CurrentCharacterInfo != null)
        {
            curCharName = CurrentCharacterInfo.m_prefabName;
        }
        StatisticsAnalytics.CustomEvent("CharScroll_DWantUnlocked");
    }



    /// <summary>
    /// Forwards the stage tube's select callback to onLockonTube. Without a listener it only logs
    /// both values.
    /// </summary>
    void OnTubeTriggerEnter(UICharTube tube)
    {
        if (tube != null)
        {
            if (onLockonTube != null)
            {
                onLockonTube(tube);
            }
            else
            {
                Debug.LogError(">>> onLockonTube: " + onLockonTube);
                Debug.LogError(">>> tube: " + tube);
            }
        }
    }

    public void ShowStageTubeAnim()
    {
        if (m_stageTube == null)
        {
            return ;
        }

        Vector3 targetPos = m_stageTube.transform.localPosition;

        // Both branches restart from TUBE_OUT_POSY and tween down to TUBE_IN_POSY after about one
        // frame. A tube resting at 0 drops over 0.3 s, while a tube anywhere else, for example at
        // 5 in mid-tween, snaps up and lands in 0.01 s.
        if (targetPos.y == TUBE_IN_POSY)
        {
            targetPos.y = TUBE_OUT_POSY;
            m_stageTube.transform.localPosition = targetPos;

            float time = 0.3f;
            iTween.MoveTo(m_stageTube.gameObject, iTween.Hash("delay", Time.deltaTime, "y", TUBE_IN_POSY, "time", time, "islocal", true));
        }
        else
        {
            targetPos.y = TUBE_OUT_POSY;
            m_stageTube.transform.localPosition = targetPos;

            float time = 0.01f;
            iTween.MoveTo(m_stageTube.gameObject, iTween.Hash("delay", Time.deltaTime, "y", TUBE_IN_POSY, "time", time, "islocal", true));
        }
        
    }
    
    // 讓角色以玻璃罐降落到滗的動畫
    IEnumerator OnStageTubeIn()
    {        
        // Raises the tube, waits one frame, then starts the 0.3 s drop. A caller that yields on
        // this coroutine resumes after the same duration as the tween, when the tube should be
        // landing.
        Vector3 pos = m_stageTube.transform.localPosition;
        pos.y = TUBE_OUT_POSY;
        m_stageTube.transform.localPosition = pos;
        yield return null;

        float time = 0.3f;
        iTween.MoveTo(m_stageTube.gameObject, iTween.Hash("delay", Time.deltaTime, "y", TUBE_IN_POSY, "time", time, "islocal", true));      
        
        yield return new WaitForSeconds(time);
    }



}
