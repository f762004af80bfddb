/*
 * Drives the options panel: mute toggles, the battery-saving frame-rate switch, the reminder
 * toggle, intro replay, the version or device id label, and purchase restore. Mute and battery
 * state live in Global and Main. Awake pushes the stored mute flags through the properties, so the
 * volumes match before the panel is shown. OnEnable recolours the buttons, with grey meaning off
 * and white meaning on. Restoring characters shows a popup, and each restore result restarts a
 * WAITING_SECOND timer; when it fires, HideRestoreTip shows success or failure depending on
 * restoreNum.
 */
using UnityEngine;
using UnityEngine.UI;

public class Options : MonoBehaviour
{
    /// <summary>
    /// Seconds the restore popup waits after the last restore result before showing the outcome.
    /// </summary>
    const float WAITING_SECOND = 5.0f;

    [SerializeField]
    Button BtnSound = null;
    [SerializeField]
    Button BtnMusic = null;
    [SerializeField]
    Button BtnCredits = null;
    [SerializeField]
    Button BtnReminder = null;
    [SerializeField]
    Button BtnFPS = null;
    [SerializeField]
    Button BtnReplayKit = null;
    [SerializeField]
    GameObject ReplayKitObj;

    [SerializeField]
    Text m_verString;

    public bool isReceive = false;
    public AudioSource audioSource;
    public GameObject global;

    bool isShowID = false;

    bool m_isMuteSound;
    bool m_isMuteMusic;

    UIPopupConfirmBase popup;

    /// <summary>
    /// Characters restored since the popup opened; HideRestoreTip reports success when this is
    /// above 0.
    /// </summary>
    int restoreNum;

    /// <summary>
    /// Set once the outcome is shown, so later restore results no longer count or restart the
    /// timer.
    /// </summary>
    bool showEnd;

    public bool IsMuteSound
    {
        get
        {
            return m_isMuteSound;
        }
        set
        {
            // Sound muting sets the global AudioListener volume, which affects every source, to 0
            // or 1.
            m_isMuteSound = value;
            var volume = 1;
            if (m_isMuteSound)
                volume = 0;
            AudioListener.volume = volume;
            Global.IsMuteSound = m_isMuteSound;
        }
    }
    public bool IsMuteMusic
    {
        get
        {
            return m_isMuteMusic;
        }
        set
        {
            m_isMuteMusic = value;
            var volume = 1;
            if (m_isMuteMusic)
                volume = 0;
            // Music muting affects only the AudioSource on the global object, and is skipped if
            // that source is missing.
            if (audioSource != null)
            {
                audioSource.volume = volume;
            }
            Global.IsMuteMusic = m_isMuteMusic;
        }
    }

    void Awake()
    {
        global = Singleton<GameManager>.Instance().GetGlobal();
        audioSource = global.GetComponent<AudioSource>();
        // Assigning through the properties rather than the fields applies the stored volumes on
        // load.
        IsMuteSound = Global.IsMuteSound;
        IsMuteMusic = Global.IsMuteMusic;
    }

    void OnEnable()
    {
        if (!Main.IsBatterySaving)
        {
			// With battery saving on, the FPS button shows white; with it off, the button shows
			// grey.
			if (BtnFPS != null)
            {
                BtnFPS.image.color = Color.grey;
            }
        }
        else
        {
            if (BtnFPS != null)
            {
                BtnFPS.image.color = Color.white;
            }
        }

        if (m_verString)
        {
            m_verString.text = Singleton<GameManager>.Instance().GameVersion();
        }

        RefreshSoundButton();
        RefreshMusicButton();

        isReceive = PlayerPrefsX.GetBool("AcceptFreePrizeNotification");
        if (!isReceive)
        {
            BtnReminder.image.color = Color.gray;
        }
        else
        {
            BtnReminder.image.color = Color.white;
        }

        UpdateKtPlay();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape hands control to GameManager.BackFunction, passing the value 8 and Close as
            // the callback.
            Singleton<GameManager>.Instance().BackFunction(8, () =>
            {
                Close();
            });
        }
    }

    public void MuteSounds()
    {
        IsMuteSound = !IsMuteSound;
        RefreshSoundButton();
    }

    private void RefreshSoundButton()
    {
        if (IsMuteSound)
        {
            if (BtnSound != null)
            {
                BtnSound.image.color = Color.grey;
            }
        }
        else
        {
            if (BtnSound != null)
            {
                BtnSound.image.color = Color.white;
            }
        }
    }

    public void MuteMusic()
    {
        IsMuteMusic = !IsMuteMusic;
        RefreshMusicButton();
    }

    private void RefreshMusicButton()
    {
        if (IsMuteMusic)
        {
            if (BtnMusic != null)
            {
                BtnMusic.image.color = Color.grey;

            }
        }
        else
        {
            if (BtnMusic != null)
            {
                BtnMusic.image.color = Color.white;
            }
        }
    }

    public void ShowCredits()
    {
    }

    public void ShowIntro()
    {
        AudioClip bgm = Helper.GetBGMClipCurrent();
        // The current BGM is captured before the comic loads, so the completion callback can
        // destroy the comic and resume that clip.
        var obj = SingletonBehaviour<UIManager>.Instance().LoadUI("UIComic");
        if (obj)
        {
            var scene_startscreen = obj.GetComponent<UIComic>();
            if (scene_startscreen)
            {
                scene_startscreen.onComplete = () =>
                {
                    SingletonBehaviour<UIManager>.Instance().DestroyUI(obj, true);
                    Helper.PlayBGM(bgm);
                };
            }
        }
    }

    public void Remind()
    {
        isReceive = !isReceive;
        if (!isReceive)
        {
            BtnReminder.image.color = Color.gray;
            // Turning the reminder off cancels notification 0; turning it on schedules nothing
            // here. Either way, the choice is saved.
            Singleton<NotifyManager>.Instance().CancelNotification(0);
        }
        else
        {
            BtnReminder.image.color = Color.white;

        }
        PlayerPrefsX.SetBool("AcceptFreePrizeNotification", isReceive);
    }

    void UpdateKtPlay()
    {
        if (Yodo1SDK.OnlineValue("ROD_KTPLAY").Equals("on"))
        {
            BtnReplayKit.gameObject.SetActive(false);
            ReplayKitObj.SetActive(false);

        }
        else
        {
            BtnReplayKit.gameObject.SetActive(false);
            ReplayKitObj.SetActive(false);
        }
    }

    public void Close()
    {
        Destroy(gameObject);
        GameController.LeaveBatterySaving();
    }

    public void SwitchFPS()
    {
        Main.IsBatterySaving = !Main.IsBatterySaving;
        if (Main.IsBatterySaving)
        {
			// Passes 30 to SetApplicationTargetFrameRate when battery saving is on and 60 when it
			// is off; the choice is saved under IsBatterySaving.
			Main.SetApplicationTargetFrameRate(30);
            if (BtnFPS != null)
            {
                BtnFPS.image.color = Color.white;
            }
        }
        else
        {
			Main.SetApplicationTargetFrameRate(60);
            if (BtnFPS != null)
            {
                BtnFPS.image.color = Color.grey;
            }
        }
        PlayerPrefsX.SetBool("IsBatterySaving", Main.IsBatterySaving);
    }

    public void ShowDeviceId()
    {
        // Toggles the label between the game version and the device id.
        isShowID = !isShowID;
        if (!isShowID)
        {
            m_verString.text = Singleton<GameManager>.Instance().GameVersion();
        }
        else
        {
            m_verString.text = Singleton<GameManager>.Instance().UserDeviceID();
        }
    }

    public void ShowKtPlay()
    {
        SingletonBehaviour<KTPlaySDK>.Instance().Show();
    }

    public void RestoreCharacter()
    {        
        ShowRestoreTip();

        {
            CallbackBehaviour requestBehaviour = CallbackBehaviour.New();
            // Responses mentioning coins are ignored. A bare three-character response is prefixed
            // with character so that RestoreCallBack reads it as an id; for example, 012 becomes
            // character012. The behaviour is handed to CallbackBehaviour.Store after every
            // response.
            requestBehaviour.OnResponseCallback = delegate (string jsonData)
            {
                if (!jsonData.Contains("coins"))
                {
                    if (!jsonData.Contains("character") && jsonData.Length==3)
                    {
                        jsonData = "character" + jsonData;
                    }
                    RestoreCallBack(jsonData);
                }
                CallbackBehaviour.Store(requestBehaviour);
            };
            IAPurchaser.RestoreCharacter(requestBehaviour, requestBehaviour.OnResponse);
        }
    }

    private void ShowRestoreTip()
    {
        // Cancel before Invoke so that only one hide is pending when a restore is started again.
        CancelInvoke("HideRestoreTip");
        Invoke("HideRestoreTip", WAITING_SECOND);
        // Show restore tip
        popup = SingletonBehaviour<UIManager>.Instance().LoadUI("UI/UIPopup_RestorePurchase").GetComponent<UIPopupConfirmBase>();

        // Reset the count and end flag for this restore run; the cancel button stays hidden until
        // the outcome is shown.
        restoreNum = 0;
        showEnd = false;
        popup.BtnCancel.gameObject.SetActive(false);
        popup.TextContent = TextHelper.Text("TXT_RESTORE_LOADING");
        popup.TextTitle = TextHelper.Text("TXT_RESTORE_TITLE");
    }

    private void HideRestoreTip()
    {
        popup.BtnCancel.gameObject.SetActive(true);
        if (restoreNum > 0)
        {
            popup.TextContent = TextHelper.Text("TXT_RESTORE_SUCCESS");
            popup.TextTitle = TextHelper.Text("TXT_RESTORE_SUCCESS_TITLE");
        }
        else
        {
            popup.TextContent = TextHelper.Text("TXT_RESTORE_FAILED");
            popup.TextTitle = TextHelper.Text("TXT_RESTORE_FAILED_TITLE");
        }

        // Clears any hide still pending so that no second hide fires after the outcome.
        CancelInvoke("HideRestoreTip");
        showEnd = true;
    }

    private void RestoreCallBack(string callback)
    {
        if (callback.Contains("character"))
        {
            // The id is the last three characters, so character012 gives 12; int.Parse throws if
            // they are not digits.
            string p = callback.Substring(callback.Length - 3);
            int id = int.Parse(p);
            // The unlock and the saved flag happen even after the outcome is shown; only the count
            // and the timer depend on showEnd.
            Singleton<CharacterManager>.Instance().Unlock(id);
            PlayerPrefs.SetInt("ROD_VIP", 1);
            PlayerPrefs.Save();
            if(!showEnd)
            {
                // Each result pushes the outcome back by another WAITING_SECOND, so it appears
                // five seconds after the last result.
                CancelInvoke("HideRestoreTip");
                Invoke("HideRestoreTip", WAITING_SECOND);
                restoreNum++;
            }
        }
    }
}
