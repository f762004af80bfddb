/*
 * Builds a horizontal strip of character tubes, one per entry from CharacterManager plus three
 * placeholder cells, and keeps one of them shown on the CharStage and the CharInfo panel. A tube
 * is chosen by locking on to it, which can come from the stage callback, a click, GoToTube or
 * SetToTube. The scroll content is then tweened or snapped so that tube sits at a fixed offset,
 * and ShowCharInfo runs. Tubes report back through LoadedACharacter, and selection calls are
 * ignored until every real tube has loaded. Drag, scroll and slide-in or slide-out state is kept
 * in flags and published through System.Action events for other UI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CharsScroll : MonoBehaviour, IEventSystemHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler
{
    /// <summary>
    /// Read per tube in GenerateCells: true starts Resources.LoadAsync and hands the tube the
    /// request, false loads at once and hands it the object, and the unused one of the two stays
    /// null.
    /// </summary>
    public static bool IS_ASYN_LOADING = false;

    /// <summary>
    /// Spacing between tube centres: tube i is placed at x = 2.85 * i inside the content node.
    /// </summary>
    const float CELL_WIDTH = 2.85f;
    /// <summary>
    /// Content x that brings a tube into its resting place; see GetScrollingEndX.
    /// </summary>
    const float CELL_OFFSETX = -22f;
    /// <summary>
    /// Upper bound, in seconds, on the length of an animated scroll.
    /// </summary>
    const float CELL_MOVE_TIME_MAX = 2f;
    
    /// <summary>
    /// Local y targets for the slide-in and slide-out tweens on the ScrollRect object.
    /// </summary>
    const float SCROLL_IN_POS_Y = -4f;
    const float SCROLL_OUT_POS_Y = 0f;

    /// <summary>
    /// Wait used by DelayShowCharInfo; even at zero the coroutine resumes no sooner than the next
    /// frame.
    /// </summary>
    const float SCROLL_DELAY_TIME = 0f;

    /////////////////////////////////
    [SerializeField] CharInfo m_charInfoPanel;
    [SerializeField] Transform m_contentNode;

    [SerializeField] public ParticleSystem PSVFXGachaNewChar;
    [SerializeField] public ParticleSystem PSVFXGachaLevelUpChar;

    [SerializeField] public CharStage m_charStage;

    [SerializeField] GameObject m_charTubeSrc;

    public MainRoom m_mainRoom;

    public ScrollRect m_scrollRect;


    /// <summary>
    /// Real tubes in scroll order, without the placeholders, so Count is the number of loads
    /// LoadedACharacter waits for.
    /// </summary>
    List<UICharTube> m_charTubeList = new List<UICharTube>();
    /// <summary>
    /// Maps a character id to its tube; a repeated id keeps only the tube created last.
    /// </summary>
    Dictionary<int, UICharTube> m_tubeDic;

    /// <summary>
    /// Counts tubes that reported a finished load, and is compared with m_charTubeList.Count.
    /// </summary>
    int m_totalCharLoaded = 0;
    bool m_isAllLoaded = false;

    /// <summary>
    /// Raised at the end of OnLoadComplete, after the initial selection has been attempted.
    /// </summary>
    public System.Action onAllCharLoaded;

    /////////////////////////////////
    int m_gachaCharId = 0;
    bool m_isNewChar = false;



    UICharTube m_curSelectedChar;   // selected by touch
    UICharTube m_lockonTube;        // checked to be selected
        
    /// <summary>
    /// Set on drag begin, cleared by OnDragStop or when an animated scroll starts.
    /// </summary>
    bool m_isOnDraging = false;
    bool m_isOnScrolling = false;

    
    public bool IsAllCharLoaded { get { return m_isAllLoaded; } }

    public CharacterManager.CharacterInfo SelectedCharInfo
    { 
        get 
        {     
            if (m_curSelectedChar != null)
            {
                return m_curSelectedChar.CharacterInfo;
            }
            return null;
        }
    }

    /// <summary>
    /// Setting true disables the ScrollRect so the user cannot drag while a tween moves the
    /// content, and drops the drag flag. Setting false enables it again.
    /// </summary>
    public bool IsOnScrolling
    {
        get { return m_isOnScrolling; }
        set 
        {
            m_isOnScrolling = value;

            if (m_scrollRect != null)
            {
                IsLockScroll = m_isOnScrolling;
            }
            if (m_isOnScrolling)
            {
                m_isOnDraging = false;
            }            
        }
    }

    /// <summary>
    /// True only when neither an animated scroll nor a drag is under way.
    /// </summary>
    public bool IsStable { get { return !(m_isOnScrolling || m_isOnDraging); } }

    public bool IsLockScroll
    {
        get { return m_scrollRect.enabled; }
        // Locking disables the ScrollRect component, which stops user dragging.
        set {  m_scrollRect.enabled = !value; }
    }


    void Start()
    {
        Init();
    }

    /// <summary>
    /// Runs once from Start. It resets state, falls back to the CharCylinder prefab from Resources
    /// when none is assigned, hooks the stage lock-on and panel skin callbacks, and then builds the
    /// cells.
    /// </summary>
    void Init()
    {
        m_gachaCharId = 0;
        m_isNewChar = false;
        IsOnScrolling = false;
        m_isOnDraging = false;


        if (m_charTubeSrc == null)
        {
            m_charTubeSrc = Resources.Load<GameObject>("SceneObjects/CharCylinder");
        }

        if (m_charStage != null)
        {
            m_charStage.CreateStageTube();
            m_charStage.onLockonTube = OnTubeLockon;
        }

        if (m_charInfoPanel != null)
        {
            m_charInfoPanel.onSetSkin = OnSetSkin;
        }

        GenerateCells();
    }

    
    /// <summary>
    /// OnEnable runs before Start on the first activation, so this first RefreshCells finds an
    /// empty list; later enables refresh the existing tubes. The repeating call starts after 2 s
    /// and repeats every 2 s until OnDisable cancels it.
    /// </summary>
    void OnEnable()
    {
        RefreshCells();

        Singleton<CharacterManager>.Instance().ResetRandomCharList();
        Canvas.ForceUpdateCanvases();

        InvokeRepeating("ShowLockedCharRandAnim", 2, 2);
    }

    void OnDisable()
    {   
        CancelInvoke("ShowLockedCharRandAnim");
    }

    /// <summary>
    /// Instantiates one tube per character and then three placeholders under the content node. With
    /// a null character list it returns before any tube exists, and m_isAllLoaded stays false.
    /// </summary>
    void GenerateCells()
    {
        m_charTubeList.Clear();       
        m_totalCharLoaded = 0;
        m_isAllLoaded = false;
       

        GameObject cell = null;
                
        m_tubeDic = new Dictionary<int, UICharTube>();


        List<CharacterManager.CharacterInfo> infoList = Singleton<CharacterManager>.Instance().GetCharacterList();

        if (infoList == null)
        {
            return;
        }

        for (int i = 0, count = infoList.Count; i < count; i++)
        {
            CharacterManager.CharacterInfo info = infoList[i];

            cell = GameObject.Instantiate(m_charTubeSrc) as GameObject;
            if (cell)
            {       
                Vector3 orgin = cell.transform.localScale;
                // Example: the fifth character, i = 4, is placed at x = 11.4.
                float xpos = CELL_WIDTH * i;

                cell.transform.SetParent(m_contentNode);
                // Each cell takes the content node's scale.
                cell.transform.localScale = m_contentNode.localScale;
                cell.transform.localPosition = new Vector3(xpos, 0f, 0f);

                string prefabName = info.m_prefabName;
                string resname = "Characters/" + prefabName;

                ResourceRequest resReq = null;
                Object resObj = null;

                if (IS_ASYN_LOADING)
                {   
                    resReq = Resources.LoadAsync<GameObject>(resname);
                }
                else
                {
                    resObj = Resources.Load(resname);
                }

                UICharTube tube = cell.GetComponent<UICharTube>();
                if (tube != null)
                {
                    tube.SetCharID(info.m_index);
                    tube.SetResReq(resReq);                    
                    tube.SetResObj(resObj);
                    tube.SetController(this);
                    // IndexInScroll is the slot used by GetScrollingEndX and by the scroll
                    // duration in OnSrolling.
                    tube.IndexInScroll = i;
                  
                    m_charTubeList.Add(tube);
                    // A duplicate m_index overwrites the earlier entry, so GoToTube can only reach
                    // the later tube.
                    m_tubeDic[info.m_index] = tube;


                    tube.onClickTube = OnUICharClicked;                   
                }
            }
        }
        
        // The three placeholder cells sit at x = 0 and go into neither the list nor the
        // dictionary, so loading and selection never count them.
        for (int i = 0; i < 3; i++)
        {
            cell = GameObject.Instantiate(m_charTubeSrc) as GameObject;
            if (cell)
            {
                Vector3 orgin = cell.transform.localScale;


                cell.transform.SetParent(m_contentNode);
                cell.transform.localScale = m_contentNode.localScale;
                cell.transform.localPosition = new Vector3(0, 0f, 0f);

                UICharTube tube = cell.GetComponent<UICharTube>();
                if (tube != null)
                {
                    tube.SetPlaceholder();
                }
            }
        }

        RefreshCells();
    }

    UICharTube GetTubeById(int charId)
    {
        if (m_tubeDic.ContainsKey(charId))
        {
            return m_tubeDic[charId];
        }
        return null;
    }

    /// <summary>
    /// Callback from CharStage, ignored during an animated scroll because OnSrolling shows the info
    /// itself when it arrives. Restarting DelayShowCharInfo means only the latest lock-on gets
    /// shown.
    /// </summary>
    void OnTubeLockon(UICharTube tube)
    {
        if (IsOnScrolling)
        {
            return;
        }


        if (m_mainRoom.IsShowingMissionInfo())
        {
            m_mainRoom.OnSwitchToCharInfo();
        }

        m_lockonTube = tube;

        // These are name-based coroutines: StopCoroutine with a string stops only coroutines
        // started by name, and renaming the method breaks both calls.
        StopCoroutine("DelayShowCharInfo");
        StartCoroutine("DelayShowCharInfo");
    }

    IEnumerator DelayShowCharInfo()
    {
        yield return new WaitForSeconds(SCROLL_DELAY_TIME);

        ShowCharInfo();
    }

    /// <summary>
    /// Ends any drag first. Only when the locked-on tube differs from the current one does it move
    /// that tube to the stage, make it current, raise onShowCharInfo and onScrollingStop, and clear
    /// the lock-on. The loading UI is destroyed whether or not anything changed.
    /// </summary>
    void ShowCharInfo()
    {
        if (m_isOnDraging)
        {
            OnDragStop();
        }

        if (m_charStage != null && m_lockonTube != null && m_lockonTube != m_curSelectedChar)
        {
            m_charStage.SetChar(m_lockonTube);
            m_charStage.RefreshStageTube();
            
            
            m_curSelectedChar = m_lockonTube;


            CharacterManager.CharacterInfo charInfo = m_curSelectedChar.CharacterInfo;


            m_charStage.ShowStageTubeAnim();

            if (charInfo != null && m_charInfoPanel != null)
            {


                // After a gacha result of LevelMax, the character is set back to skin 0 before the
                // panel redraws.
                if (SingletonBehaviour<GameController>.Instance().gachaCharResult == GachaResultType.LevelMax)
                {
                    charInfo.SelectSkin(0);
                }
        

                if (charInfo.IsMaxLevel())
                {
                    m_curSelectedChar.RefreshTube();
                }
                
                
            }
            
            m_charInfoPanel.RefreshView();

           
            if (onShowCharInfo != null)
            {
                onShowCharInfo(m_curSelectedChar.CharacterInfo);
            }

            // Cleared so that a later call with no new lock-on changes nothing.
            m_lockonTube = null;

            if (onScrollingStop != null)
            {
                onScrollingStop();
            }
        }

        if (UIManager.Instance().LoadingUI() != null)
        {
            UIManager.Instance().DestroyUI(UIManager.Instance().LoadingUI().gameObject, false);
           

        }
    }

    /// <summary>
    /// On UICharTube clicked
    /// </summary>    
    void OnUICharClicked(UICharTube tube)
    {
        // Clicks are ignored during an animated scroll and until the regular tutorial steps end;
        // otherwise they start an animated scroll to the clicked tube.
        if (IsOnScrolling)
        {
            return;
        }       
         

        if (!TutorialManager.IsRegularStepEnd)
        {
            return;
        }

        GoToTube(tube.CharacterInfo.m_index, false);
    }

    /// <summary>
    /// Raises onShowCharInfo again with the current character so listeners redraw after the info
    /// panel changes the skin.
    /// </summary>
    void OnSetSkin(int skinId)
    {
        if (m_curSelectedChar != null)
        {
            if (onShowCharInfo != null)
            {
                onShowCharInfo(m_curSelectedChar.CharacterInfo);
            }
        }
    }

    #region Public functions

    public void RefreshCells()
    {
        foreach(var item in m_charTubeList)
        {
            UICharTube tube = item as UICharTube;
            if (tube != null)
            {
                tube.RefreshTube();
            }
        }
    }

    /// <summary>
    /// Starts an animated scroll to the tube for charId, or a near one-frame jump when isJumpTo is
    /// set. It is ignored before loading completes and during another scroll. An unknown id leaves
    /// m_lockonTube null and returns.
    /// </summary>
    public void GoToTube(int charId, bool isJumpTo = false)
    {
        if (!IsAllCharLoaded)
        {
            return;
        }

        if (IsOnScrolling)
        {
            return;
        }

        m_lockonTube = GetTubeById(charId);

        if (m_lockonTube == null)
        {
            return;
        }

        StopCoroutine("OnSrolling");
        StartCoroutine("OnSrolling", isJumpTo);
    }

    /// <summary>
    /// Content x that puts the tube at the resting place: index 0 gives -22, and index 3 gives
    /// -2.85 * 3 - 22 = -30.55.
    /// </summary>
    float GetScrollingEndX(UICharTube tube)
    {
        if (tube != null)
        {
            return (-CELL_WIDTH * tube.IndexInScroll) + CELL_OFFSETX;
        }

        // NaN when there is no tube; GoToTube returns early for an unknown id, so a null lockon
        // does not reach the tween.
        return float.NaN;        
    }

    /// <summary>
    /// Locks scrolling, tweens the content's local x to the target, waits out the tween, shows the
    /// character info and then unlocks. onScrollingStart fires first, and ShowCharInfo may raise
    /// onScrollingStop.
    /// </summary>
    IEnumerator OnSrolling(bool jumpFlag)
    {
        IsOnScrolling = true;

        if (onScrollingStart != null)
        {
            onScrollingStart();
        }


        // A jump keeps the last frame's deltaTime as its duration, unclamped.
        float time = Time.deltaTime;
        
        
        if (!jumpFlag)
        {
            if (m_curSelectedChar != null && m_lockonTube != null)
            {
                // The duration grows by 0.05 s for each slot crossed, so going from slot 2 to slot
                // 7 takes 0.25 s. The clamp to 0.05–2 s makes any move of 40 or more slots take 2
                // s. With no current tube, the frame time is raised to 0.05 s.
                time = 0.05f * Mathf.Abs(m_curSelectedChar.IndexInScroll - m_lockonTube.IndexInScroll);                       
            }

            time = Mathf.Clamp(time, 0.05f, CELL_MOVE_TIME_MAX);
        }
       
               

        // Stops any earlier tween on the content so it does not keep heading for an old target.
        iTween.Stop(m_scrollRect.content.gameObject);
        

        float tx = GetScrollingEndX(m_lockonTube);

        iTween.MoveTo
        (
            m_scrollRect.content.gameObject,
            iTween.Hash
            (
                "x", tx,
                "time", time,
                "islocal", true,
                "easetype", iTween.EaseType.easeInCubic
            )
        );

        
        yield return new WaitForSeconds(time);
        
        
        // Waits for DelayShowCharInfo so IsOnScrolling stays true until the info is shown, and
        // OnTubeLockon ignores stage lock-ons meanwhile.
        yield return StartCoroutine("DelayShowCharInfo");


        IsOnScrolling = false;

        if (m_mainRoom.IsShowingMissionInfo())  
        {
            m_mainRoom.OnSwitchToCharInfo();
        }
     }

    /// <summary>
    /// Plays the new-character or level-up particles at the stage position for Unlock or Upgrade;
    /// None and any other result play nothing.
    /// </summary>
    void ShowGachaVFX()
    {
        switch (SingletonBehaviour<GameController>.Instance().gachaCharResult)
        {
            // none
            case GachaResultType.None:
                {
                    return;
                }

            // new char
            case GachaResultType.Unlock:
                {
                    if (PSVFXGachaNewChar != null)
                    {
                        PSVFXGachaNewChar.gameObject.transform.position = m_charStage.gameObject.transform.position;
                        PSVFXGachaNewChar.Play();
                    }
                    break;
                }

            // level up
            case GachaResultType.Upgrade:
                {
                    if (PSVFXGachaLevelUpChar != null)
                    {
                        PSVFXGachaLevelUpChar.gameObject.transform.position = m_charStage.gameObject.transform.position;
                        PSVFXGachaLevelUpChar.Play();
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Snaps the content to the tube without a tween, then shows the info and the gacha effects.
    /// Unlike GoToTube it does not check IsOnScrolling, and ShowCharInfo still runs for an unknown
    /// id, in which case the stage is left unchanged.
    /// </summary>
    public void SetToTube(int charId)
    {
        if (!IsAllCharLoaded)
        {
            return;
        }


        m_lockonTube = GetTubeById(charId);

        if (m_lockonTube != null)
        {
            // Brings the canvas layout up to date before the content position is read and written.
            Canvas.ForceUpdateCanvases();

            Vector3 cp = m_scrollRect.content.localPosition;

            cp.x = GetScrollingEndX(m_lockonTube);

            m_scrollRect.content.localPosition = cp;
        }


        ShowCharInfo();
        ShowGachaVFX();
    }

    public void ClearStageChar()
    {
        if (m_charStage != null)
        {
            m_charStage.CleanStageTube();
        }
    }

    public void MoveCamera()
    {
        CameraMove cm = GameCamera.Instance.Mover;
        if (cm != null)
        {
            cm.Move();
        }
    }

   

    #endregion
    #region Public handlers

    /// <summary>
    /// Called by tubes. Only a tube that reports IsLoaded is counted and triggers the
    /// loading-subject notification. When the count reaches the number of real tubes,
    /// OnLoadComplete runs.
    /// </summary>
    public void LoadedACharacter(UICharTube ctb)
    {
        bool needNotify = true;

        if (!ctb.IsLoaded())
        {
            needNotify = false;
        }
        else
        {
            m_totalCharLoaded++;

            if (m_totalCharLoaded >= m_charTubeList.Count)
            {
                OnLoadComplete();
            }
        }


        // Notify Subject...
        if (needNotify)
        {
            SubjectLoadingCharacter sub = SingletonBehaviour<SubjectManager>.Instance().GetSubject<SubjectLoadingCharacter>();
            if (sub)
            {
                sub.Notify();
            }
        }
        
    }

    /// <summary>
    /// Marks loading done and locks scrolling unless the wake-up tutorial step is active. The
    /// initial selection happens here only when the free-gift tutorial flag is set; ScrollMoveIn
    /// repeats the same check later.
    /// </summary>
    private void OnLoadComplete()
    {
        m_isAllLoaded = true;


        if (!TutorialManager.IsTeachWakeUpCharacter)
        {
            IsLockScroll = true;
        }

        if (TutorialManager.IsGetFreeGift)
        {
            OnInitSelectChar();
        }

        

        if (onAllCharLoaded != null)
        {
            onAllCharLoaded();
        }
    }

    /// <summary>
    /// Prefers a random available character. An id of 0 means there is none, and the currently
    /// selected character is used instead.
    /// </summary>
    public void MoveToUseableChar()
    {
        int selectID = 0;

        

        CharacterManager.CharacterInfo selInfo = Singleton<CharacterManager>.Instance().GetRandomAvailableCharacter();
        if (selInfo != null)
        {
            selectID = selInfo.m_index;

            
        }

        // When no random character is available, the currently selected character is used
        // instead.
        if (selectID == 0)
        {
            selectID = Singleton<CharacterManager>.Instance().GetSelectedCharacter();
        }
        

        GoToTube(selectID);
    }

    /// <summary>
    /// Scrolls to CharacterManager.LastSelectedCharIndex, where 0 means there was no last choice.
    /// </summary>
    public void MoveToLastSelectedChar()
    {
        int selectID = CharacterManager.LastSelectedCharIndex;

        if (selectID == 0)
        {
            // With no last selection this uses a random available character, if the manager
            // returns one.
            CharacterManager.CharacterInfo randInfo = Singleton<CharacterManager>.Instance().GetRandomAvailableCharacter();
            if (randInfo != null)
            {
                selectID = randInfo.m_index;
            }


            Debug.Log(">>>>>>>> No last char selected!!");
        }

        // If both ids are 0, GoToTube returns early unless some tube has id 0.
        GoToTube(selectID);
    }

    /// <summary>
    /// Picks the first character shown. A pending gacha character is snapped into place; otherwise,
    /// once the tutorial is over, the code scrolls to the last selected character or to a random
    /// usable one.
    /// </summary>
    void OnInitSelectChar()
    {
        int gachaID = SingletonBehaviour<GameController>.Instance().GachaCharIndex;

        // Cleared at once so the gacha character is applied only a single time.
        SingletonBehaviour<GameController>.Instance().GachaCharIndex = 0;

        if (gachaID > 0)
        {
            SetToTube(gachaID);

            // Loaded after SetToTube has already run ShowCharInfo, so this loading UI stays up
            // until the next ShowCharInfo destroys it.
            UIManager.Instance().LoadUI("UILoading");
        }
        else if (TutorialManager.IsRegularStepEnd) //if튜토리얼 끝났다면.
        {
            if (TutorialManager.IsUseRandomCharacter == false)
            {
                MoveToLastSelectedChar();
            
                return;
            }

           

            int selectID = CharacterManager.LastSelectedCharIndex;

           

            // The last character is reused only when it is not cooling down; otherwise a random
            // usable one is chosen.
            if (selectID > 0)
            {
                CharacterManager.CharacterInfo charinfo = Singleton<CharacterManager>.Instance().GetCharacterInfo(selectID);
        
                if (!charinfo.m_isColdDown)
                {
                    MoveToLastSelectedChar();

                    return;
                }
            }

            MoveToUseableChar();

        }// else if (TutorialManager.IsRegularStepEnd)
    }

    #endregion

    #region Events.....

    public void OnPointerDown(PointerEventData eventData)
    {
        // MissionInfo....

        if (m_mainRoom.IsShowingMissionInfo())
        {
            // A press anywhere on the strip lets MainRoom decide from the press position whether
            // to leave the mission view.
            m_mainRoom.CheckToExitMissionView(eventData.position);
        }
    }

    // BeginDrag
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (onBeginDrag != null)
        {
            onBeginDrag();
        }

        m_isOnDraging = true;


    }
    // EndDrag
    public void OnEndDrag(PointerEventData eventData)
    {
        if (onEndDrag != null)
        {
            onEndDrag();
        }
        

        // The drag flag stays set while the content coasts, and OnDragStop clears it once the
        // content stops moving.
        SetScrollMoveEndHandler(OnDragStop);
    }


    void OnDragStop()
    {
        m_isOnDraging = false;

        if (onScrollingStop != null)
        {
            onScrollingStop();
        }
    }

    public System.Action onBeginDrag;
    public System.Action onEndDrag;
    public System.Action onScrollingStart;
    public System.Action onScrollingStop;

    public System.Action<CharacterManager.CharacterInfo> onShowCharInfo;

    System.Action onScrollMoveEnd;
    void SetScrollMoveEndHandler(System.Action callback)
    {
        onScrollMoveEnd = callback;


        // Restarting means a new drag end replaces any check that is still pending.
        StopCoroutine("OnCheckScrollMoveStop");
        StartCoroutine("OnCheckScrollMoveStop");
    }

    /// <summary>
    /// Polls once per frame until the content node's x is the same on two frames in a row, then
    /// runs the stored callback. The start value of 1000 makes the first comparison a large delta
    /// unless x is exactly 1000.
    /// </summary>
    IEnumerator OnCheckScrollMoveStop()
    {
        Vector3 lastContentPos = Vector3.one * 1000;
        float deltaDis = 1000;
        while (deltaDis > 0)
        {
            deltaDis = Mathf.Abs((lastContentPos - m_contentNode.localPosition).x);

            lastContentPos = m_contentNode.localPosition;

            yield return null;
        }

        if (onScrollMoveEnd != null)
        {
            onScrollMoveEnd();
        }
    }

    #endregion

    #region Scroll Movement


    /// <summary>
    /// Activates the object first because a coroutine cannot start on an inactive GameObject, may
    /// pick the initial character, and then slides the strip in.
    /// </summary>
    public void ScrollMoveIn()
    {
        gameObject.SetActive(true);

        if (IsAllCharLoaded && TutorialManager.IsGetFreeGift)
        {
            OnInitSelectChar();
        }


        StartCoroutine("OnScrollMovingIn");
    }

    IEnumerator OnScrollMovingIn()
    {
        IsLockScroll = true;


        float time = 0.5f;

        iTween.MoveTo(m_scrollRect.gameObject,
            iTween.Hash("y", SCROLL_IN_POS_Y,
                        "time", time,
                        "islocal", true));

        // Waits for the tween plus one frame. Scrolling is unlocked afterwards only during the
        // wake-up tutorial step; otherwise it stays locked.
        yield return new WaitForSeconds(time + Time.deltaTime);

        if (TutorialManager.IsTeachWakeUpCharacter)
        {
            IsLockScroll = false;
        }
    }

    public void ScrollMoveOut()
    {
        StartCoroutine("OnScrollMovingOut");
    }

    /// <summary>
    /// Locks scrolling, slides up to y 0 and deactivates after 0.5 s plus a frame; the deactivation
    /// also runs OnDisable.
    /// </summary>
    IEnumerator OnScrollMovingOut()
    {
        IsLockScroll = true;


        float time = 0.5f;

        iTween.MoveTo(m_scrollRect.gameObject,
            iTween.Hash("y", SCROLL_OUT_POS_Y,
                        "time", time,
                        "islocal", true));

        yield return new WaitForSeconds(time + Time.deltaTime);

        gameObject.SetActive(false);
    }
    #endregion


    /// <summary>
    /// Copies the cooldown flag of the character on the stage into the panel before the panel
    /// redraws.
    /// </summary>
    public void RefreshCharInfo()
    {
        m_charInfoPanel.IsShowCooldown = m_charStage.CurrentCharacterInfo.m_isColdDown;

        m_charInfoPanel.RefreshView();
    }



    /// <summary>
    /// Every 2 s this picks one locked tube at random, with Random.Range excluding its upper bound,
    /// and calls SetLockCharRand on it. If no tube is locked, it does nothing.
    /// </summary>
    void ShowLockedCharRandAnim()
    {
        if (m_charTubeList != null)
        {
            List<UICharTube> charlist = new List<UICharTube>();

            for (int i = 0; i < m_charTubeList.Count; i++)
            {
                if (m_charTubeList[i].CharacterInfo.m_isUnlocked == false)
                {
                    charlist.Add(m_charTubeList[i]);
                }
            }



            if (charlist.Count > 0)
            {
                charlist[Random.Range(0, charlist.Count)].SetLockCharRand();
            }            
        }
    }



}
