using UnityEngine;

/// <summary>
/// Hub HUD over the main room: play, random character, room gallery and character gacha buttons,
/// the gallery buttons (select, random room, exit), the tutorial spotlight and the sideways camera
/// shift used by the mission panel.
/// </summary>
public class UIMain : MonoBehaviour
{
    private const string RES_SPOTLIGHT = "SceneObjects/SpotLightUIPopup";

    public GameObject m_gamePlayButton;
    public GameObject m_randomCharButton;
    public GameObject m_roomGalleryButton;
    public GameObject m_selectRoomButton;
    public GameObject m_characterGachaButton;

    // Other objects shown with the main-room buttons, and the gallery's own buttons (random room,
    // exit) shown with the select button. Each button is switched on its own, so the tutorial can
    // show a single one while the rest of the HUD stays hidden.
    [SerializeField] private GameObject[] m_hudMainObjects;
    [SerializeField] private GameObject[] m_hudRoomGalleryObjects;

    // How far the camera moves right while the mission panel is shown, and how long it takes.
    [SerializeField] private float m_cameraRightOffset = 2.0f;
    [SerializeField] private float m_cameraMoveTime = 0.4f;

    private bool m_hudMainEnabled = true;
    private bool m_hudRoomGalleryEnabled = true;
    private UIGachaCharacter m_gacha;
    private GameObject m_spotLight;
    private bool m_isCameraRight;
    private float m_cameraBaseX;

    private MainRoom MainRoom
    {
        get { return SingletonBehaviour<RoomLoader>.Instance().GetMainRoom(); }
    }

    public bool HUDMainEnabled
    {
        get { return m_hudMainEnabled; }
        set
        {
            m_hudMainEnabled = value;
            SetActive(m_gamePlayButton, value);
            SetActive(m_randomCharButton, value);
            SetActive(m_roomGalleryButton, value);
            SetActive(m_characterGachaButton, value);
            SetActive(m_hudMainObjects, value);
        }
    }

    public bool HUDRoomGalleryEnabled
    {
        get { return m_hudRoomGalleryEnabled; }
        set
        {
            m_hudRoomGalleryEnabled = value;
            SetActive(m_selectRoomButton, value);
            SetActive(m_hudRoomGalleryObjects, value);
        }
    }

    void Awake()
    {
        HUDRoomGalleryEnabled = false;
    }

    /// <summary>
    /// The UI is hidden when a run starts; the camera then belongs to the run, so a pending shift
    /// back is forgotten.
    /// </summary>
    void OnDisable()
    {
        m_isCameraRight = false;
        HideSpotLight();
    }

    public void HideAllHUD()
    {
        HUDMainEnabled = false;
        HUDRoomGalleryEnabled = false;
    }

    public void ShiftHUDMain()
    {
        HUDRoomGalleryEnabled = false;
        HUDMainEnabled = true;
    }

    /// <summary>
    /// The play button is only shown while the main HUD is on, so a scroll stopping under the
    /// gallery or the gacha does not bring it back.
    /// </summary>
    public void ShowPlayButton(bool show)
    {
        SetActive(m_gamePlayButton, show && m_hudMainEnabled);
    }

    #region Buttons

    public void ClickBtnPlay()
    {
        MainRoom mainRoom = MainRoom;
        // A locked character on the stage opens the purchase popup instead; otherwise the staged
        // character is spawned in the lab (if it is not the one there) and runs. With nothing
        // staged, the character already in the lab runs.
        if (mainRoom != null && mainRoom.charStage.CheckCharIsUnlock())
        {
            if (mainRoom.charStage.CurrentCharacterInfo != null)
                mainRoom.charStage.CreateCharInGame();
            mainRoom.StartGame();
        }
    }

    /// <summary>
    /// Deals the next character from the manager's shuffled deck and scrolls to it. The deck holds
    /// every unlocked character but the selected one, so nothing happens with fewer than two.
    /// </summary>
    public void ClickBtnRandomCharacter()
    {
        MainRoom mainRoom = MainRoom;
        if (mainRoom == null || mainRoom.m_charsScroll == null || !mainRoom.m_charsScroll.IsStable)
            return;

        CharacterManager characterManager = Singleton<CharacterManager>.Instance();
        if (characterManager.GetUnlockedCount() < 2)
            return;

        CharacterManager.CharacterInfo info = characterManager.GetRandomCharacter();
        if (info != null)
            mainRoom.m_charsScroll.GoToTube(info.m_index);
    }

    public void ClickBtnRoomGallery()
    {
        ShowRoomGallery();
    }

    /// <summary>
    /// In the hub the gallery opens at once. From elsewhere (game over) the main room is only told
    /// to open it when the hub has reloaded.
    /// </summary>
    public void ShowRoomGallery()
    {
        MainRoom mainRoom = MainRoom;
        if (mainRoom == null)
            return;

        if (SingletonBehaviour<GameController>.Instance().GetGameState() == GameController.eGameState.INIT)
            mainRoom.ShowRoomGallery();
        else
            mainRoom.EnterAndMoveToRoomGallery();
    }

    public void ClickBtnSelectRoom()
    {
        MainRoom mainRoom = MainRoom;
        if (mainRoom != null)
            mainRoom.OnSelectedCurrentRoom(OnRoomGalleryOver);
    }

    public void ClickBtnRandomRoom()
    {
        MainRoom mainRoom = MainRoom;
        if (mainRoom != null)
            mainRoom.SelectRandomRoom();
    }

    public void ClickBtnRoomGalleryExit()
    {
        MainRoom mainRoom = MainRoom;
        if (mainRoom != null)
            mainRoom.OnExitRoomGallery(OnRoomGalleryOver);
    }

    public void ClickBtnCharacterGacha()
    {
        m_gacha = SingletonBehaviour<UIManager>.Instance().LoadUI<UIGachaCharacter>(UIManager.UI_GACHA_CHARACTER);
        if (m_gacha != null)
        {
            m_gacha.IsFromGameover = false;
            m_gacha.onQuitFromGacha = OnQuitFromCharGacha;
            HUDMainEnabled = false;
        }
    }

    #endregion

    /// <summary>
    /// Runs when the gallery's select or exit animation ends; the camera goes back to the lab.
    /// </summary>
    private void OnRoomGalleryOver()
    {
        MainRoom mainRoom = MainRoom;
        if (mainRoom != null)
            mainRoom.onUIRoomSelectedHandler -= OnRoomGalleryOver;

        CameraMove cameraMove = GameCamera.Instance.Mover;
        if (cameraMove != null && cameraMove.IsAtRoomGallery())
            cameraMove.MoveBack();

        ShiftHUDMain();
    }

    private void OnQuitFromCharGacha()
    {
        if (m_gacha != null)
            m_gacha.onQuitFromGacha -= OnQuitFromCharGacha;

        HUDMainEnabled = true;
    }

    private static void SetActive(GameObject go, bool active)
    {
        if (go != null)
            go.SetActive(active);
    }

    private static void SetActive(GameObject[] objects, bool active)
    {
        if (objects == null)
            return;

        for (int i = 0; i < objects.Length; i++)
            SetActive(objects[i], active);
    }

    #region Spotlight

    /// <summary>
    /// The spotlight is made once under this UI. A call while it is showing only moves it, so the
    /// tutorial can call this every tick without restarting the fade.
    /// </summary>
    public void ShowSpotLight(Vector3 localPos, float delay)
    {
        if (m_spotLight == null)
        {
            Object prefab = Resources.Load(RES_SPOTLIGHT);
            if (prefab == null)
                return;

            m_spotLight = (GameObject)Instantiate(prefab);
            m_spotLight.transform.SetParent(transform);
            m_spotLight.transform.localScale = Vector3.one;
            m_spotLight.SetActive(false);
        }

        m_spotLight.transform.localPosition = localPos;
        if (!m_spotLight.activeSelf)
        {
            m_spotLight.SetActive(true);
            SpotLightUIAnim anim = m_spotLight.GetComponent<SpotLightUIAnim>();
            if (anim != null)
                anim.ShowAnimByDelay(delay);
        }
    }

    public void ShowSpotButton()
    {
        if (m_spotLight != null)
        {
            SpotLightUIAnim anim = m_spotLight.GetComponent<SpotLightUIAnim>();
            if (anim != null)
                anim.ShowClickButton();
        }
    }

    public void HideSpotLight()
    {
        if (m_spotLight != null)
            m_spotLight.SetActive(false);
    }

    #endregion

    #region Camera

    /// <summary>
    /// Moves the camera right by m_cameraRightOffset, remembering where it was; a second call while
    /// it is already right does nothing.
    /// </summary>
    public void MoveCameraRight()
    {
        Camera cam = Camera.main;
        if (cam == null || m_isCameraRight)
            return;

        m_isCameraRight = true;
        m_cameraBaseX = cam.transform.position.x;
        iTween.MoveTo(cam.gameObject, iTween.Hash("x", m_cameraBaseX + m_cameraRightOffset, "time", m_cameraMoveTime));
    }

    public void MoveCameraBack()
    {
        Camera cam = Camera.main;
        if (cam == null || !m_isCameraRight)
            return;

        m_isCameraRight = false;
        iTween.MoveTo(cam.gameObject, iTween.Hash("x", m_cameraBaseX, "time", m_cameraMoveTime));
    }

    #endregion
}
