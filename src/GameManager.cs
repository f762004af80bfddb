/*
 * Boots and runs the game. Start builds the global prefabs and every manager singleton in Create,
 * initialises them in Init, then starts GameController. Each frame, Update drives input,
 * characters and the game controller, and turns Escape into a request on a back-action queue.
 * LateUpdate resolves that queue one frame later by running only the highest-priority request.
 * Quit saves all data before tearing down the behaviour singletons.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

public class GameManager : Singleton<GameManager>
{
    /// <summary>
    /// Back-action priorities: when several requests are queued together, the largest number runs,
    /// so exit (1) loses to every other listed request and room gallery (21) beats them all.
    /// </summary>
    public const int BACKFNC_PRIORITY_EXIT  = 1;
    public const int BACKFNC_PRIORITY_ROOMGALLERY = 21;
    public const int BACKFNC_PRIORITY_GACHACHARACTER = 3;
    public const int BACKFNC_PRIORITY_GAMEPAUSE = 4;
    public const int BACKFNC_PRIORITY_GAMEREVIVE = 5;
    public const int BACKFNC_PRIORITY_GAMEOVER = 6;
    public const int BACKFNC_PRIORITY_NEWROOM = 7;
    public const int BACKFNC_PRIORITY_SETTING = 8;
    public const int BACKFNC_PRIORITY_SHOP = 9;

    public static bool IsCheatEnable = true;

    private GameObject m_goConfigsCenter; //unmoving 
    private GameObject m_goGlobal; //unmoving

    /// <summary>
    /// Set by the first LateUpdate that finds queued back actions. While it is set, BackFunction
    /// ignores new requests, and the next LateUpdate runs one action and clears the flag.
    /// </summary>
    bool waitForBackFnc = false;
    public Dictionary<int, System.Action> backFncs;

    private Global m_global;

	private GameManager() {}

    void Awake()
    {       
        Camera.main.gameObject.SetActive(false);
        // Created early; BackFunction also creates the queue if it is still null.
        backFncs = new Dictionary<int, System.Action>();       
    }

    // Use this for initialization
    public void Start() {
        // Create runs first so the singletons exist when Init reaches them through Instance(). The
        // game controller is told to Begin only after every Init call.
        Create();

        if (!Init()) {
            Quit();
            return;
        }
        
        GameController gc = SingletonBehaviour<GameController>.Instance();
        gc.Begin();       
    }
	
    bool Init()
    {
        Yodo1SDK.Init();
        SingletonBehaviour<KTPlaySDK>.Instance().Init();
        SingletonBehaviour<ResourceManager>.Instance().Init();
        SingletonBehaviour<PoolManager>.Instance().Init();

        SingletonBehaviour<TutorialManager>.Instance().Init();

        SingletonBehaviour<NetworkManager>.Instance().Init();
        Singleton<SocialManager>.Instance().Init();
        Singleton<ADManager>.Instance().Init();
        SingletonBehaviour<AudioManager>.Instance().Init();
        Singleton<CharacterManager>.Instance().Init();

        Singleton<InputManager>.Instance().Init();
        Singleton<UserData>.Instance().Init();
        Singleton<CoinsInGame>.Instance().Init();

        SingletonBehaviour<GameController>.Instance().Init();

        Singleton<ItemManager>.Instance().Init();
        Singleton<PowerupManager>.Instance().Init();
        Singleton<RoomManager>.Instance().Init();
        SingletonBehaviour<RoomLoader>.Instance().Init();

        ProductData.Init();
        IAPurchaser.Init();

        MissionManager.Instance.Init();

        return true;
    }

    void Create()
    {
        // Configs is instantiated on every Create. Global is instantiated only when none is held
        // yet, and it is named "Global" without the "(Clone)" suffix that Instantiate adds.
        m_goConfigsCenter = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Globals/Configs"));

		if (m_goGlobal == null) {
			m_goGlobal = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Globals/Global"));
			m_goGlobal.name = "Global";
		}

        GameObject oDifficultyCurve = UnityEngine.Object.Instantiate(Resources.Load("Globals/DifficultyCurve")) as GameObject;

        SingletonBehaviour<Yodo1SDK>.CreateInstance();
        SingletonBehaviour<Plugin>.CreateInstance();
        SingletonBehaviour<KTPlaySDK>.CreateInstance();

        SingletonBehaviour<ResourceManager>.CreateInstance();
        SingletonBehaviour<PoolManager>.CreateInstance();

        SingletonBehaviour<TutorialManager>.CreateInstance();
        SingletonBehaviour<SubjectManager>.CreateInstance();

        SingletonBehaviour<NetworkManager>.CreateInstance();

        Singleton<SocialManager>.CreateInstance();
        Singleton<ADManager>.CreateInstance();
        
        SingletonBehaviour<AudioManager>.CreateInstance();

        Singleton<UserData>.CreateInstance();
        Singleton<CoinsInGame>.CreateInstance();
        Singleton<ItemManager>.CreateInstance();
        Singleton<PowerupManager>.CreateInstance();
        Singleton<CharacterManager>.CreateInstance();
        Singleton<RoomManager>.CreateInstance();

        SingletonBehaviour<UIManager>.CreateInstance();
        SingletonBehaviour<RoomLoader>.CreateInstance();

        SingletonBehaviour<DifficultyCurve>.CreateInstance();
      
        SingletonBehaviour<RoomOrderLogic>.CreateInstance();      
        
        Singleton<InputManager>.CreateInstance();

        SingletonBehaviour<GameController>.CreateInstance();

        Singleton<PlayerEventMgr>.CreateInstance();

        Singleton<GameEventMgr>.CreateInstance();

        Singleton<NotifyManager>.CreateInstance();

        // These reparentings need RoomLoader to exist, so they come after all CreateInstance
        // calls; the difficulty curve object and RoomOrderLogic then sit under RoomLoader's
        // transform.
        oDifficultyCurve.transform.SetParent(SingletonBehaviour<RoomLoader>.Instance().transform);
        
        SingletonBehaviour<RoomOrderLogic>.Instance().transform.SetParent(SingletonBehaviour<RoomLoader>.Instance().transform);
    }

    public void Quit()
    {
        // Saving comes before any teardown so the managers being saved still exist. Only the
        // behaviour singletons are destroyed, roughly in reverse of creation order.
        SaveAll();

        SingletonBehaviour<RoomOrderLogic>.DestroyInstance();
        SingletonBehaviour<DifficultyCurve>.DestroyInstance();

        SingletonBehaviour<RoomLoader>.DestroyInstance();
        SingletonBehaviour<UIManager>.DestroyInstance();
        SingletonBehaviour<AudioManager>.DestroyInstance();

        SingletonBehaviour<NetworkManager>.DestroyInstance();

        SingletonBehaviour<SubjectManager>.DestroyInstance();

        SingletonBehaviour<TutorialManager>.DestroyInstance();

        SingletonBehaviour<PoolManager>.DestroyInstance();
        SingletonBehaviour<ResourceManager>.DestroyInstance();

        SingletonBehaviour<Plugin>.DestroyInstance();
        SingletonBehaviour<Yodo1SDK>.DestroyInstance();
    }   

	public void Update() {
        Singleton<InputManager>.Instance().Update();

        Singleton<CharacterManager>.Instance().Update();

        SingletonBehaviour<GameController>.Instance().Update();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape does not act at once: it queues exit handling at the lowest priority, so any
            // higher request registered before this frame's LateUpdate runs instead.
            Singleton<GameManager>.Instance().BackFunction(BACKFNC_PRIORITY_EXIT, () =>
            {
                if (GameCamera.Instance.Mover.IsAtRoomGallery())
                {
                    UIMain mainUI = SingletonBehaviour<UIManager>.Instance().FindUI("UIMain").GetComponent<UIMain>();
                    mainUI.ClickBtnRoomGalleryExit();
                }
                else
                {
                    GameObject exitPanel = SingletonBehaviour<UIManager>.Instance().FindUI("UIExitPanel");
                    // A visible exit panel means nothing more is done. A hidden one is destroyed
                    // and reloaded fresh, and the game pauses only when the UI info allows it.
                    if (exitPanel && exitPanel.activeSelf)
                        return;

                    if (exitPanel)
                        SingletonBehaviour<UIManager>.Instance().DestroyUI(exitPanel, false);

                    exitPanel = SingletonBehaviour<UIManager>.Instance().LoadUI("UIExitPanel");
                    bool isEnablePause = SingletonBehaviour<UIManager>.Instance().InfoUI().isEnablePause;
                    if(isEnablePause)
                        SingletonBehaviour<GameController>.Instance().GamePause();
                }
             });
        }
    }

    public void LateUpdate()
    {
        // LateUpdate runs after every Update of the frame, so requests made in those Updates are
        // queued before the queue is examined.
        UpdateBackFnc();
    }

    public GameObject GetConfigsCenter()
    {
        return m_goConfigsCenter;
    }

    public GameObject GetGlobal()
    {
        return m_goGlobal;
    }

    public Global GetGlobalComponent()
    {
        // The Global component is looked up once and cached. On that first lookup its AudioSource
        // volume becomes 0 when music is muted and 1 otherwise; later mute changes are not applied
        // here.
        if (m_global == null && m_goGlobal != null)
        {
            m_global = m_goGlobal.GetComponent<Global>();
            AudioSource source = m_global.GetComponent<AudioSource>();
            int v = Global.IsMuteMusic ? 0 : 1;
            source.volume = v;
        }

        return m_global;
    }

    public void SaveAll()
    {
        Singleton<UserData>.Instance().Save();
        Singleton<RoomManager>.Instance().Save();
        Singleton<CharacterManager>.Instance().Save();
        MissionManager.Save();
    }

    public string UserDeviceID()
    {
        string deviceId = string.Empty;

        deviceId = Yodo1ManagerAndroid.GetDeviceID();

        return deviceId;
    }

    public string GameVersion()
    {
        string version = "1.0.0";

        version = Yodo1ManagerAndroid.GetVersion();

        return version;
    }

    void UpdateBackFnc()
    {
        //keep the highest operate priority. 

        if (!waitForBackFnc && backFncs != null && backFncs.Count>0) { //put operate priority to queue
            // The first pass only arms the flag. From here BackFunction rejects new requests, so
            // only actions queued before this point compete, and the next LateUpdate runs the
            // winner.
            waitForBackFnc = true;
        }
        else if (waitForBackFnc && backFncs.Count>0) {
            // The search starts from a default pair with key 0, so only positive priorities can be
            // picked. For example, with keys 1 and 9 queued, the key-9 action runs and the key-1
            // action is discarded by Clear.
            KeyValuePair<int, System.Action> activeBackFnc = new KeyValuePair<int, System.Action>();
            foreach (KeyValuePair<int, System.Action> a in backFncs)
            {
                if (activeBackFnc.Key < a.Key)
                    activeBackFnc = a;
            }

            activeBackFnc.Value();

            backFncs.Clear();

            waitForBackFnc = false;
        }
    }

    public void BackFunction(int p, System.Action act)
    {
        // Requests are dropped while an action is pending. A second request at a priority that is
        // already queued is ignored rather than replacing the first.
        if (!waitForBackFnc) {
            if(backFncs==null)
                backFncs = new Dictionary<int, System.Action>();

            bool v = false;
            foreach (KeyValuePair<int, System.Action> k in backFncs) {
                if (p == k.Key)
                    v = true;
            }

            if(!v)
                backFncs.Add(p, act);
        }
    }

    static System.Action hk;
}
