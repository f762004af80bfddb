/*
 * Drives the game-over progress bar that fills toward the next room unlock and, once it is full,
 * unlocks or upgrades a room. Score effects are pooled objects that fly from a start point to the
 * bar's current fill position. Each arrival returns the object to its pool, spawns a pooled burst
 * and calls FillProgressBar. Fills are debounced, so 0.7 s after the last one ScoreAnimationOver
 * tries the unlock and otherwise closes the score text. Progress carries across runs through the
 * "HistoryScore" preference: FinishScoreAnimation saves it while filling, and StopScoreAnimation
 * clears it to 0 after an unlock.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class ScoreToUnlockRoom : MonoBehaviour
{
    /// <summary>
    /// Room IDs offered by UnlockRoom before any random pick: ROOM_UNLOCKED_4 first, then
    /// ROOM_UNLOCKED_5, each only while it is still locked.
    /// </summary>
    const int ROOM_UNLOCKED_4 = 18;
    const int ROOM_UNLOCKED_5 = 2;

    const float TIME_FILL_PROGRESS_BAR = 2.0f;
    const float TIME_START_FILLING = 4.0f;

    const string FUN_NAME_START_FILL = "StartFill";

    [SerializeField]
    private UIGameOver uiGameOver;

    [SerializeField]
    private Animator AnimatorScore;

    [SerializeField]
    public Animator AnimatorBanners;

    [SerializeField]
    private Animator AnimatorScoreText;

    [SerializeField]
    private Animator AnimatorBonusText;

    [SerializeField]
    private Image FImageBestScoreLabel;

    [SerializeField]
    private Text FTextBestScore;

    [SerializeField]
    private UIRoomGacha m_UIRoomGacha;

    [SerializeField]
    private Transform PopupGachaRoom;

    [SerializeField]
    private ProgressBar m_slider = null;

    [SerializeField]
    private ProgressBar m_sliderBonus = null;

    [SerializeField]
    private Image m_sliderFill = null;

    [SerializeField]
    private Text m_textLevelScore = null;

    [SerializeField]
    private Text m_textScoreNeeded = null;

    [SerializeField]
    private Transform scoreEffectStartPos;
    [SerializeField]
    private Transform scoreEffectBonusPos;

    [SerializeField]
    private GameObject scoreEffect;
    [SerializeField]
    private GameObject scoreFX;

    [SerializeField]
    private GameObject progressLight;
    [SerializeField]
    private GameObject roomProgressLight;

    [SerializeField]
    private Transform effectStartTrans;
    [SerializeField]
    private Transform effectEndTrans;

    /// <summary>
    /// Room chosen by the last UnlockRoom call, or null; PlayWithGachaRoom passes it on to the game
    /// controller and the main room.
    /// </summary>
    RoomManager.RoomInfo gachaedRoom;
    /// <summary>
    /// True only when the last UnlockRoom newly unlocked a room, not when it upgraded one.
    /// </summary>
    bool gachaResult_isNew;

    /// <summary>
    /// Set when a fill reaches the bar's maximum; HideProgressLight then keeps the bar in its
    /// highlight colour.
    /// </summary>
    bool m_isFull = false;

    /// <summary>
    /// Gates the fill: only while true does FillProgressBar clamp to the remaining amount and start
    /// the full-bar flash, and FinishScoreAnimation saves progress only while true.
    /// </summary>
    bool m_startFill = false;

    public AudioSource fillaudio;

    public AudioSource fullaudio;

    public AudioClip m_binnerAudio;

    public AudioClip m_GameOverScoreUp;

    [SerializeField]
    private AudioClip m_scoreCreatedAudio;

    /// <summary>
    /// Pitch of the score-up sound; Init resets it to 1.0 and each arriving score effect raises it
    /// by 0.1 until it reaches 3.0.
    /// </summary>
    private float audioPitch;

    void Awake()
    {
        if (m_slider == null) {
            Debug.LogError("need slider.", gameObject);
        }
        if (m_textLevelScore == null) {
            Debug.LogError("need text level score.", gameObject);
        }
        if (m_textScoreNeeded == null) {
            Debug.LogError("need text score needed.", gameObject);
        }

        PopupGachaRoom.gameObject.SetActive( false );

        // Pause is switched off while this screen is up; UnlockRoom does the same.
        var ui = UIManager.Instance().InfoUI();
        if (ui != null) ui.EnablePause(false);
    }

    void Init()
    {
        audioPitch = 1.0f;
        m_slider.value = 0;
        m_sliderBonus.value = 0;

        int requireScore = RoomManager.Instance().GetScoreUnlockNextRoom();

        // Stored progress toward the next room; the default is the slider value just reset to 0.
        // Both bars start at it with the room cost as maximum, so a cost of 1000 and stored 650
        // shows 350 remaining.
        var score = PlayerPrefs.GetFloat("HistoryScore", m_slider.value);
        m_sliderBonus.maxValue = m_slider.maxValue = requireScore;
        m_sliderBonus.value = m_slider.value = score;
        m_textScoreNeeded.text = string.Format("{0:N0} {1}", Mathf.Max(0, requireScore - m_slider.value), TextHelper.Text("TXT_UNTIL_NEXT_ROOM"));

        fillaudio.pitch = 1;
        m_startFill = false;
        progressLight.SetActive(false);

        m_isFull = false;
    }

    /// <summary>
    /// Raised by StartAnimation, which only subscribes to the game-over coin-animation end when
    /// this event has listeners.
    /// </summary>
    public static event DelegateVV StartCoinsAnim;

    void OnEnable() {
        // Init runs on every enable, so the bars, pitches and full flag reset each time this
        // screen reopens.
        Init();

        PopupGachaRoom.gameObject.SetActive( false );

        AnimatorBanners.gameObject.SetActive( false );
        AnimatorBonusText.gameObject.SetActive( false );
        FImageBestScoreLabel.gameObject.SetActive( false );
        if (FTextBestScore != null) {
            var bestScore = PlayerPrefs.GetInt("BestScore", 0);
            FTextBestScore.text = bestScore.ToString();
        }
    }

    void Update()
    {
    }

    public void StartAnimation()
    {
        if (StartCoinsAnim != null)
        {
            // OnCoinsAnimOver removes this handler again, so each run adds it once.
            uiGameOver.onCoinsAnimOver += OnCoinsAnimOver;
            StartCoinsAnim();
        }

        if (FTextBestScore != null) {
            var bestScore = PlayerPrefs.GetInt("BestScore", 0);
            // A run distance above the stored best becomes the new best: it is saved, the best
            // label is shown and it is sent to the max-score leaderboard.
            if (GameController.Instance().GetDistance() > bestScore) {
                bestScore = GameController.Instance().GetDistance();
                PlayerPrefs.SetInt("BestScore", bestScore);
                if (FImageBestScoreLabel != null) {
                    FImageBestScoreLabel.gameObject.SetActive(true);
                }
                Yodo1ManagerAndroid.UpdateLeaderboardsScore(Yodo1ManagerAndroid.LeaderBoardType.MAX_SCORE, bestScore);
            }
            FTextBestScore.text = " " + bestScore;
        }
    }

    public void StartScoreAnimation()
    {
        // Enables clamping and the full-bar flash in FillProgressBar; FinishScoreAnimation and
        // FillUnlockRoom turn it off.
        m_startFill = true;
    }

    public void FillProgressBar(int addScore, bool baseScore) {
        if (addScore > 0) {
            var tempScore = (int)addScore;
            // Here maxValue is the amount still missing. Example: maximum 1000, value 950 and
            // addScore 80 while filling give maxValue 50, so tempScore is clamped to 50, the bar
            // is marked full and the flash coroutine starts; a zero gap does neither.
            var maxValue = (int)(m_sliderBonus.maxValue - m_sliderBonus.value);
            if (tempScore >= maxValue && m_startFill) {
                tempScore = maxValue;
                if (tempScore > 0) {
                    m_isFull = true;
                    StartCoroutine(ContinuousProgressLight());
                }
            }

            //play fill up sound
            fillaudio.pitch += 0.02f;
            if (fillaudio.pitch >= 1.5f) {
                fillaudio.pitch = 1.5f;
            }
            fillaudio.Play();
            DisplayProgressLight();

            // Base scores move both bars; bonus scores move only the bonus bar, which is the one
            // checked for an unlock.
            if (baseScore) {
                m_slider.value += tempScore;
            }
            m_sliderBonus.value += tempScore;
            // Shows the gap after this fill; Mathf.Max keeps it from going below 0 when the
            // addition was not clamped.
            m_textScoreNeeded.text = string.Format("{0:N0} {1}", Mathf.Max(0, maxValue - tempScore), TextHelper.Text("TXT_UNTIL_NEXT_ROOM"));

            int lastScore = 0;
            // The running total is read back from the label, in the format SetNumFormat writes it.
            int.TryParse(uiGameOver.m_textLevelScore.text, System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out lastScore);
            // The label adds the full addScore, not the clamped amount, so it keeps counting past
            // the bar's maximum.
            uiGameOver.m_textLevelScore.text = Utility.SetNumFormat(lastScore + addScore);
            Animator textL = uiGameOver.m_textLevelScore.GetComponent<Animator>();
            textL.Play("ScoreTextStart");

            // Restarting the timer on every fill means ScoreAnimationOver runs once, 0.7 s after
            // the last fill.
            CancelInvoke("ScoreAnimationOver");
            Invoke("ScoreAnimationOver", 0.7f);
        }
    }

    private void ScoreAnimationOver() {
        // When no room is unlocked, the score text is closed and the game-over screen is told the
        // score animation finished.
        if (FillUnlockRoom() == false) {
            ScoreTextEnd();
        }
    }

    public void ScoreTextEnd() {
        Animator textL = uiGameOver.m_textLevelScore.GetComponent<Animator>();
        // The end clip plays only if the start clip is still the current state on layer 0.
        if (textL.GetCurrentAnimatorStateInfo(0).IsName("ScoreTextStart")) {
            textL.Play("ScoreTextEnd");
        }
        uiGameOver.FinishScoreAnimation();
    }

    bool FillUnlockRoom()
    {
        //fill a room unlock?
        if ((m_sliderBonus.value >= m_sliderBonus.maxValue) && UnlockRoom())
        {
            m_startFill = false;
            StopScoreAnimation();

            AnimatorBanners.gameObject.SetActive( false );

            return true;
        }
        else {
            return false;
        }
    }

    public void FinishScoreAnimation() {
        // Progress is saved once per fill sequence because the flag is cleared first; after an
        // unlock FillUnlockRoom has already cleared it, so nothing is saved here.
        if (m_startFill) {
            m_startFill = false;
            PlayerPrefs.SetFloat("HistoryScore", m_sliderBonus.value);
            if (AnimatorBanners != null) {
                AnimatorBanners.gameObject.SetActive( true );
                SingletonBehaviour<AudioManager>.Instance().Play( m_binnerAudio, transform, false);
            }
        }
    }

    public void StopScoreAnimation()
    {
        m_startFill = false;
        uiGameOver.StopScoreAnimation();
        // Clearing the stored progress makes the next Init start from an empty bar.
        PlayerPrefs.SetFloat("HistoryScore", 0);

        if (AnimatorBanners != null) {
            AnimatorBanners.gameObject.SetActive( false );
        }
    }

    public void ScoreEffect(int value, bool baseScore) {
        Vector3 tempVector = baseScore ? scoreEffectStartPos.position : scoreEffectBonusPos.position;
        // The filled fraction of the bonus bar, capped at 1, picks the target between
        // effectStartTrans and effectEndTrans; 250 of 1000 gives 0.25, a quarter of the way along.
        float updatef = (float)(m_sliderBonus.value / m_sliderBonus.maxValue);
        updatef = updatef > 1.0f ? 1.0f : updatef;
        Vector3 updateTrans = effectStartTrans.position + ((effectEndTrans.position - effectStartTrans.position) * updatef);
        GameObject go = GetScoreEffect();
        UIGameOverScoreEffect tempe = go.GetComponent<UIGameOverScoreEffect>();
        tempe.value = value;
        // Type 1 marks a base score and 2 a bonus; SaveScoreEffect turns it back into the
        // baseScore flag.
        tempe.type = (baseScore == true) ? 1 : 2;
        // SaveScoreEffect is the arrival callback, and the bar only fills from there.
        tempe.Move(tempVector, updateTrans, SaveScoreEffect);
    }

    GameObject GetScoreEffect() {
        GameObject temp = null;
        // The pool is created lazily; new instances go under the "score" child at 15 times scale,
        // while reused ones keep their settings.
        if (tempScoreEffects == null) {
            tempScoreEffects = new Queue();
        }
        if (tempScoreEffects.Count > 0) {
            temp = tempScoreEffects.Dequeue() as GameObject;
        } else {
            temp = GameObject.Instantiate(scoreEffect) as GameObject;
            temp.transform.parent = transform.FindChild("score");
            temp.transform.localScale = Vector3.one * 15f;
        }

        // The creation sound plays for reused and new effects alike.
        SingletonBehaviour<AudioManager>.Instance().Play( m_scoreCreatedAudio, transform);

        temp.gameObject.SetActive(true);
        return temp;
    }

    public Queue tempScoreEffects;

    public void SaveScoreEffect(UIGameOverScoreEffect view) {
        if (tempScoreEffects != null) {
            // The effect goes back to the pool and is hidden before the burst, sound and fill that
            // its arrival triggers.
            tempScoreEffects.Enqueue(view.gameObject);
            view.gameObject.SetActive(false);

            GetScoreFX(view.transform.position);

            // play add score sound
            AudioSource _audio = SingletonBehaviour<AudioManager>.Instance().Play(m_GameOverScoreUp, transform);
            // Pitch rises by 0.1 per arrival from the value set in Init and stops changing once it
            // is 3.0 or more.
            _audio.pitch = audioPitch < 3.0f ? (audioPitch += 0.1f) : audioPitch;

            FillProgressBar(view.value, (view.type == 1) ? true : false);
        }        
    }

    GameObject GetScoreFX(Vector3 pos) {
        GameObject temp = null;
        // Pools the same way as GetScoreEffect, under the "score_fx" child at unit scale;
        // SaveScoreFX is handed to the effect as its completion callback.
        if (tempScoreFXs == null) {
            tempScoreFXs = new Queue();
        }
        if (tempScoreFXs.Count > 0) {
            temp = tempScoreFXs.Dequeue() as GameObject;
        } else {
            temp = GameObject.Instantiate(scoreFX) as GameObject;
            temp.transform.parent = transform.FindChild("score_fx");
            temp.transform.localScale = Vector3.one;
        }
        temp.transform.position = pos;
        temp.SetActive(true);
        temp.GetComponent<UIGameOverScoreFX>().Play(SaveScoreFX);
        return temp;
    }

    public Queue tempScoreFXs;

    public void SaveScoreFX(GameObject fx) {
        if (tempScoreFXs != null) {
            tempScoreFXs.Enqueue(fx);
            fx.SetActive(false);
        }
    }

    public void DisplayProgressLight() {
        progressLight.SetActive(true);
        if (m_sliderFill) {
            // Highlight colour during a fill; HideProgressLight restores the normal colour 0.2 s
            // after the last fill unless the bar is full.
            m_sliderFill.color = new Color(196f/0xff, 247f/0xff, 1f, 1);
        }
        CancelInvoke("HideProgressLight");
        Invoke("HideProgressLight", 0.2f);
    }

    public void HideProgressLight() {
        progressLight.SetActive(false);
        if (m_sliderFill) {
            if (m_isFull) {
                m_sliderFill.color = new Color(196f/0xff, 247f/0xff, 1f, 1);
            }
            else {
                m_sliderFill.color = new Color(0f, 233f/0xff, 1f, 1);
            }
        }
    }

    IEnumerator ContinuousProgressLight() {
        fullaudio.Play();
        // 60 steps of 0.05 s toggle the room light for about 3 s; even counts show it, so it
        // starts on and, ending at count 1, finishes off.
        int times = 60;
        while (times > 0) {
            roomProgressLight.SetActive(times%2 == 0);
            times--;
            yield return new WaitForSeconds(0.05f);
        }
    }

    RoomManager.RoomInfo PickRoom()
    {
        RoomManager roomManager = Helper.GetRoomManager();
        if (roomManager != null)
        {
            var roomInfoList = roomManager.GetRoomList();
            if (roomInfoList != null)
            {
                List<RoomManager.RoomInfo> gachaList = new List<RoomManager.RoomInfo>();

                // Until three rooms have been newly won this way, only locked but unlockable rooms
                // qualify; after that any unlockable room can be drawn, and an already unlocked
                // one leads to an upgrade.
                var newRoomCnt = PlayerPrefs.GetInt("GachaNewRoomCnt", 0);
                foreach (var roomInfo in roomInfoList)
                {
                    if(newRoomCnt < 3)
                    {
                        if (!roomInfo.m_isUnlocked && roomInfo.IsUnlockable())
                        {
                            gachaList.Add(roomInfo);
                        }
                    }
                    else
                    {
                        if (roomInfo.IsUnlockable())
                            gachaList.Add(roomInfo);
                    }
                }

                //random
                if (gachaList.Count > 0)
                {
                    // Integer Random.Range excludes its upper bound, so every index is valid and
                    // equally likely.
                    int randIndex = UnityEngine.Random.Range(0, gachaList.Count);
                    return gachaList[randIndex];
                }
            } 
        }
        // Null when there is no room manager, no room list or no candidate.
        return null;
    }

    /// <summary>
    /// Hands the chosen room to the next run and restarts play. The game controller gets its index
    /// and whether it is new, the camera moves back, and the main room gets the room info. Then
    /// either the gallery opens now or the main room is flagged to go there. Saving happens before
    /// PlayAgain, and the game-over UI is destroyed last.
    /// </summary>
    public void PlayWithGachaRoom() {

        if(gachaedRoom != null)
        {
            GameController.Instance().GachaRoomIndex = gachaedRoom.m_index;
            GameController.Instance().IsNewGachaRoom = gachaResult_isNew;
        }

        //try to move cluster like RestartGame
        CameraMove camMove = GameCamera.Instance.Mover;
        if (camMove != null)
            camMove.MoveBack();

        var mainR = RoomLoader.Instance().GetMainRoom();
        if (mainR) {
            mainR.gachaedRoomInfo = gachaedRoom;
        }

        // With the gallery tutorial active, the gallery opens directly and the tutorial room
        // record is skipped.
        if (TutorialManager.IsTeachRoomGallery)
        {

            var _uiMain = UIManager.Instance().MainUI();
            if(_uiMain != null)
                _uiMain.ShowRoomGallery();
        }
        else
        {
            //Save gachaed room name for tutorial checking situation; the first room won finishes
            // the tutorial's new-room step.
            if (gachaedRoom != null)
            {
                TutorialChecker.SetFirstGachaedRoom(gachaedRoom.m_prefabName);
                TutorialManager.SetTutorial(TutorialManager.eEventSequence.UNLOCK_NEW_ROOM, true);
            }

            // mainR is used here with the same null check made above.
            if (mainR)
                mainR.isGoingToRoomGallery = true;
        }



        Singleton<GameManager>.Instance().SaveAll();
        GameController.Instance().PlayAgain();
        UIManager.Instance().DestroyUI("UIGameOver", false);
    }

    bool UnlockRoom()
    {
        // The result fields are reset first, so a failed call leaves no room from an earlier one.
        gachaedRoom = null;

        var uiInfo = UIManager.Instance().InfoUI();
        if (uiInfo != null)
            uiInfo.EnablePause(false);

        gachaResult_isNew = false;

        // Blocks the room-upgrade tutorial; only a successful upgrade below max level allows it
        // again.
        TutorialUpgradeRoom.CannotRunning = true;

        RoomManager.RoomInfo roomInfo = null;
        if (!GetRoomInfoByID(ROOM_UNLOCKED_4).m_isUnlocked) {
            roomInfo = GetRoomInfoByID(ROOM_UNLOCKED_4);
            Debug.Log("the 4th room unlock is " + roomInfo.m_name);           
        } else if (!GetRoomInfoByID(ROOM_UNLOCKED_5).m_isUnlocked) {
            roomInfo = GetRoomInfoByID(ROOM_UNLOCKED_5);
            Debug.Log("the 5th room unlock is " + roomInfo.m_name);
        } else {
            roomInfo = PickRoom();
            Debug.Log("after 5th rand room unlock is " + (roomInfo != null ? roomInfo.m_name : "none"));
        }

        if (roomInfo != null)
        {
            gachaedRoom = roomInfo;
            // Unlock is tried only on locked rooms; a new unlock raises the "GachaNewRoomCnt"
            // count that PickRoom reads.
            if (!roomInfo.m_isUnlocked && Singleton<RoomManager>.Instance().Unlock(roomInfo.m_index))
            {
                var newRoomCnt = PlayerPrefs.GetInt("GachaNewRoomCnt", 0);
                newRoomCnt++;
                PlayerPrefs.SetInt("GachaNewRoomCnt", newRoomCnt);

                ShowUIRoomGacha(TextHelper.Text("TXT_TITLE_NEW_ROOM"), roomInfo, false);

                StatisticsAnalytics.CustomEvent(roomInfo.m_index + "_" + roomInfo.m_enName + "_" +  roomInfo.RoomLevel);

                StatisticsAnalytics.CustomEvent("Total_Room_Unlocked");

                gachaResult_isNew = true;

                return true;
            }
            else if (roomInfo.IsUpgradeable()) 
            {
                RoomManager.UpgradeRes res = roomInfo.Upgrade();
                // An upgrade counts only if it succeeded and did not report the max-level
                // constant.
                if (res._succeed && res._uc != RoomManager.UpgradeConst.UC_MAX_LEVEL) {
                    TutorialUpgradeRoom.CannotRunning = false;
                    ShowUIRoomGacha(TextHelper.Text("TXT_TITLE_UPGRADE_ROOM"), roomInfo, false);

                    StatisticsAnalytics.CustomEvent(roomInfo.m_index + "_" + roomInfo.m_enName + "_" + roomInfo.RoomLevel);

                    return true;
                } else {
                    Debug.Log("Failed to Upgrade");
                }
            }
           
            // Reached when nothing could be unlocked or upgraded: the popup is shown in its
            // max-level form and false is returned, so the bar is not reset.
            ShowUIRoomGacha("", roomInfo, true);
        }

        return false;
    }

    void ShowUIRoomGacha(string title, RoomManager.RoomInfo roomInfo, bool maxLevel = false)
    {
        if (m_UIRoomGacha)
        {
            m_UIRoomGacha.gameObject.SetActive(true);
            m_UIRoomGacha.Init(title, roomInfo, maxLevel);
            //Achievement
            MissionManager.OnEvent(MissionEvent.GetRoom, 1);
        }
    }

    public void ShowMaxLevelPrize()
    {
        var prizeScreenGo = UIManager.Instance().LoadUI("PrizeScreen");
        Debug.Log("A");
        if (prizeScreenGo != null)
        {
            Debug.Log("B");
            var prizeS = prizeScreenGo.GetComponent<UIPrizeScreen>();
            if (prizeS != null)
            {
                Debug.Log("C");
                prizeS.SetCharacterName(GameController.Instance().GetCharacter().GetCharName());
                prizeS.SetPrize(UIPrizeScreen.PrizeType.GACHAMAXLEVEL);
                // AfterPrize runs when the prize screen closes.
                prizeS.OnCloseScreen += AfterPrize;
            }
        }
    }

    void AfterPrize()
    {
        // After the prize, the popup's prize button is swapped for the play button.
        var playTrans = PopupGachaRoom.FindChild("PlayButton");
        if (playTrans != null)
            playTrans.gameObject.SetActive(true);

        var prizeTrans = PopupGachaRoom.FindChild("ButtonPrize");
        if (prizeTrans != null)
            prizeTrans.gameObject.SetActive(false);
    }

    public void AnimateScoreBar() {
        AnimatorScoreText.gameObject.SetActive( true );
        if (AnimatorScoreText != null) {
            AnimatorScoreText.Rebind();
            AnimatorScoreText.Play ("ScoreText",0,0);
        }

        if (AnimatorBonusText != null) {
            AnimatorBonusText.gameObject.SetActive( true );
            // The bonus text animates only when the last selected character has a positive bonus;
            // with no character info the animator is left as it is.
            CharacterManager.CharacterInfo characterInfo = Singleton<CharacterManager>.Instance().GetCharacterInfo(Singleton<CharacterManager>.Instance().GetLastSelectedChar());
            if(characterInfo != null) {
                float bonus = characterInfo.GetBonusNumber();
                if(bonus > 0) {
                    AnimatorBonusText.Play( "BonusText" );
                }
                else {
                    AnimatorBonusText.Play( "Idle" );
                }
            }
        }
    }

    void OnCoinsAnimOver()
    {
        uiGameOver.onCoinsAnimOver -= OnCoinsAnimOver;
    }

    public void ActiveOptionBanners(){
        if (AnimatorBanners != null) {
            AnimatorBanners.gameObject.SetActive(true);
        }
    }

    RoomManager.RoomInfo GetRoomInfoByID(int index)
    {

        return Singleton<RoomManager>.Instance().GetRoomInfo(index);
    }
}
