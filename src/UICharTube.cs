/*
 * Drives one character display tube. It takes a character prefab, either as a ready object or as a
 * pending ResourceRequest, and Update instantiates it inside the tube once. The copy is stripped
 * of its gameplay components, and the character and glass sprites are tinted by unlock, cooldown
 * and max-level state. Update also polls the character's cooldown flag and, whenever it changes,
 * rebuilds the label and tube visuals. Stage and Unstage move the tube between the scroll list and
 * a stage slot, animating its scale and hiding or restoring its renderers. Stage tubes report list
 * tubes entering their trigger through onSelectTube.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UICharTube : MonoBehaviour {

    public const string CHAR_TUBE_SRC_PATH = "SceneObjects/CharCylinder";

    [SerializeField]
    private Sprite NormalCylinderCover;
    /// <summary>
    /// The Normal and Highlight glass sprites are swapped in by RefreshTube; each is applied only
    /// when assigned, so a missing sprite leaves whatever sprite the renderer already had.
    /// </summary>
    [SerializeField]
    private Sprite NormalFrontGlass;
    [SerializeField]
    private Sprite NormalBackGlass;
    [SerializeField]
    private Sprite HighlightCylinderCover;
    [SerializeField]
    private Sprite HighlightFrontGlass;
    [SerializeField]
    private Sprite HighlightBackGlass;
    #region scene_object
    [SerializeField]
    public BoxCollider m_collider;
    [SerializeField]
    public SpriteRenderer m_skin_starBG;
    [SerializeField]
    public Transform m_levelNode;
    [SerializeField]
    public Transform m_clawNode;
    [SerializeField]
    public Transform m_coverNode;
    [SerializeField]
    public Transform m_backGlassNode;

    [SerializeField]
    public SpriteRenderer m_backGlassSR;
    [SerializeField]
    public SpriteRenderer m_frontGlassSR;
    #endregion

    [SerializeField]
    private UnityEngine.UI.Button m_button;

    [SerializeField]
    private SpriteRenderer m_cylinderCoverRenderer; //Normal Cover, Silver Cover or Gold Cover
    /// <summary>
    /// Indexed by rarity level minus one, so rarity 1 selects element 0; a rarity past the array
    /// length leaves the cover sprite unchanged.
    /// </summary>
    [SerializeField]
    private Sprite[] m_cylinderCoverByRarity;

    /// <summary>
    /// One label shared by the red cooldown countdown (RefreshCDText) and the white level text
    /// (RefreshLevel); whichever writes last is what shows until the next cooldown update event.
    /// </summary>
    [SerializeField]
    private Text m_cooldownText;

    //property
    //tube info
    private int                             m_charid;
    /// <summary>
    /// Cached lookup for m_charid; while it is null, RefreshCDText and the visual refreshes treat
    /// the tube as having no character.
    /// </summary>
    private CharacterManager.CharacterInfo  m_charInfo;

    private bool m_isStageTube = false;

    public Sprite[] StarBG;
    public SpriteRenderer starbackground;
    public ParticleSystem particle;

    public CharacterManager.CharacterInfo CharacterInfo
    {
        get
        {
            // Fetched lazily and kept once found; while the manager returns null the lookup is
            // retried on every access.
            if(m_charInfo == null)
            {
                m_charInfo = Singleton<CharacterManager>.Instance().GetCharacterInfo(m_charid);
            }
            return m_charInfo;
        }
    }

    public bool IsStageTube
    {
        get { return m_isStageTube; }
        set { m_isStageTube = value;
            // Only hides the button; assigning false does not show it again, which Unstage does
            // instead.
            if(m_isStageTube == true)
            {
                m_button.gameObject.SetActive(false);
            }
        }
    }

    //display attributes
    private bool _flagCooldown = false;
    private Canvas m_cdTextCanvas;
    public bool IsColliderEnable
    {
        get {
            if (m_collider != null)
                return m_collider.enabled;
            else
                return false;
        }

        set { if(m_collider != null) m_collider.enabled = value;
        }
    }
    public int CoolDownTextSortorder
    {
        get {
            // The Canvas on the cooldown text is looked up once and cached; without one the getter
            // returns 0 and the setter does nothing.
            if (m_cdTextCanvas == null)
                m_cdTextCanvas = m_cooldownText.GetComponent<Canvas>();
            if (m_cdTextCanvas != null)
                return m_cdTextCanvas.sortingOrder;
            return 0;
        }

        set {
            if (m_cdTextCanvas == null)
                m_cdTextCanvas = m_cooldownText.GetComponent<Canvas>();

            if (m_cdTextCanvas != null)
                m_cdTextCanvas.sortingOrder = value;
        }
    }

    private int m_indexInScroll;
    public int IndexInScroll
    {
        get { return m_indexInScroll; }
        set { m_indexInScroll = value; }
    }

    /// <summary>
    /// Resets the tube for reuse: it clears the stage and cooldown flags, re-enables the collider
    /// and blanks the label before redrawing.
    /// </summary>
    public void Init()
    {
        IsStageTube = false;

        _flagCooldown = false;
        IsColliderEnable = true;

        if (m_cooldownText != null)
        {
            m_cooldownText.text = string.Empty;
        }
        RefreshTube();
    }

    /// <summary>
    /// Redrawing on every activation lets a re-enabled tube pick up state that changed while it was
    /// inactive.
    /// </summary>
    private void OnEnable()
    {
        RefreshTube();
    }

    /// <summary>
    /// Handler for the character's OnCoolDownUpdate event; the remaining time is truncated before
    /// formatting, so 12.9 becomes 12.
    /// </summary>
    private void OnCoolDownTextUpdate(float remainingTime)
    {
        m_cooldownText.color = Color.red;
        m_cooldownText.text = Utility.ConvertTime((long)remainingTime);
    }

    /// <summary>
    /// Label positions for the list and stage layouts, chosen at the end of RefreshCDText from
    /// m_isStageTube.
    /// </summary>
    private Vector3 m_cooldownText_pos_list = new Vector3(-0.35f, 2.5f, 0);
    private Vector3 m_cooldownText_pos_stage = new Vector3(-0.4f, 0.95f, 0);
    private float m_cooldownText_scale_stage = 2.0f;
    private void RefreshCDText()
    {
        m_cooldownText.text = string.Empty;

        if (m_charInfo == null)
            return;

        // Unsubscribing first means the handler is never attached twice when this runs repeatedly;
        // it is subscribed again below only while the countdown should show.
        m_charInfo.OnCoolDownUpdate -= OnCoolDownTextUpdate;

        //  | Stage | Cooldown		Stage   TubColor	CharColor	Show             D
        //  | 0     | 0				False	Normal		Original	None CD time     T
        //  | 0     | 1				False	Cooldown	Fade		Show CD time     A
        //  | 1     | 0				True	Normal		Original	None CD time     C
        bool showCDText = false;
        if (m_charInfo.m_isColdDown)
        {
            // Staged tubes never subscribe, so their label stays empty while the character cools
            // down.
            if (!_onStage)
            {
                showCDText = true;
                m_charInfo.OnCoolDownUpdate += OnCoolDownTextUpdate;
                // Called once right away so the label is filled before the first update event
                // arrives.
                OnCoolDownTextUpdate(m_charInfo.GetColdDownRemainingTime());
            }
        }


        if (m_isStageTube)
        {
            m_cooldownText.transform.localPosition = m_cooldownText_pos_stage;
        }
        else
        {
            m_cooldownText.transform.localPosition = m_cooldownText_pos_list;
        }

    }

    /// <summary>
    /// The controller is told through LoadedACharacter when Update finishes attaching the
    /// character.
    /// </summary>
    public void SetController(CharsScroll controller)
    {
        if (m_controller != controller)
        {
            m_controller = controller;
        }
    }

    public bool IsLoaded()
    {
        // True once a character has been attached, and also when the id has no CharacterInfo, so
        // an id without info never counts as still loading.
        return _flagHasChar || Singleton<CharacterManager>.Instance().GetCharacterInfo(m_charid) == null;
    }

    public int GetCharID()
    {
        return m_charid;
    }

    /// <summary>
    /// Replaces the cached info at once. The object name matters: OnTriggerEnter on stage tubes
    /// reacts only to names containing "Char_", and stage tubes are renamed "Stage_" so they do not
    /// match. Only stage tubes are redrawn here.
    /// </summary>
    public void SetCharID(int charid)
    {
        m_charid = charid;
        m_charInfo = Singleton<CharacterManager>.Instance().GetCharacterInfo(m_charid);
        this.gameObject.name = "Char_" + charid;
        if (IsStageTube)
        {
            this.gameObject.name = "Stage_" + charid;
            RefreshTube();
            RefreshCDText();
        }
    }

    private ResourceRequest _req;
    /// <summary>
    /// A pending asynchronous load; Update attaches its asset once isDone is true.
    /// </summary>
    public void SetResReq(ResourceRequest req)
    {
        _req = req;
    }

    private UnityEngine.Object _reObj;
    /// <summary>
    /// A ready asset; when set, Update uses it in preference to _req.
    /// </summary>
    public void SetResObj(UnityEngine.Object reObj)
    {
        _reObj = reObj;
    }

    /// <summary>
    /// Glass renderers are found by child object name. The branch order is cooldown, then max
    /// level, then normal, so a max-level character that is cooling down shows the red glass.
    /// RefreshLevel runs at the end whenever the manager exists, even if there is no character
    /// info.
    /// </summary>
    public void RefreshTube()
    {
        if (Singleton<CharacterManager>.Instance() == null)
            return;

        if (CharacterInfo != null)
        {
            //a character is attached

            SpriteRenderer[] srs = this.transform.GetComponentsInChildren<SpriteRenderer>();
            if (srs.Length > 0)
            {
                if ( CharacterInfo.m_isUnlocked)
                {
                    // Every sprite renderer under the tube is first reset to opaque white; the
                    // branches below then override only the two glass renderers.
                    foreach (SpriteRenderer sr in srs)
                    {
                        Color show = Color.white;
                        sr.color = show;
                    }

                    if (CharacterInfo.IsColdDown())
                    {
                        foreach (SpriteRenderer sr in srs)
                        {
                            if (sr.gameObject.name.Equals("BackGlass"))
                            {
                                // During cooldown both glasses are opaque red, and their sprites
                                // are left as they were.
                                Color show = Color.red;
                                show.a = 1.0f;
                                sr.color = show;
                            }
                            if (sr.gameObject.name.Equals("FrontGlass"))
                            {
                                Color show = Color.red;
                                show.a = 1.0f;
                                sr.color = show;
                            }
                        }
                    }
                    else if (CharacterInfo.IsMaxLevel())
                    {
                        foreach (SpriteRenderer sr in srs)
                        {
                            if (sr.gameObject.name.Equals("BackGlass"))
                            {
                                if (HighlightBackGlass != null)
                                    sr.sprite = HighlightBackGlass;
                                // At max level the highlight sprites are used, tinted white at
                                // alpha 0.5.
                                Color show = new Color(1.0f, 1.0f, 1.0f, 0.5f);
                                sr.color = show;
                            }
                            if (sr.gameObject.name.Equals("FrontGlass"))
                            {
                                if (HighlightFrontGlass != null)
                                    sr.sprite = HighlightFrontGlass;
                                Color show = new Color(1.0f, 1.0f, 1.0f, 0.5f);
                                sr.color = show;
                            }
                        }
                    }
                    else
                    {
                        foreach (SpriteRenderer sr in srs)
                        {
                            if (sr.gameObject.name.Equals("BackGlass"))
                            {
                                //normal back glass
                                if (NormalBackGlass != null)
                                    sr.sprite = NormalBackGlass;                              
                            }
                            if (sr.gameObject.name.Equals("FrontGlass"))
                            {
                                //normal front glass
                                if (NormalFrontGlass != null)
                                    sr.sprite = NormalFrontGlass;
                                // Only the front glass is dimmed here; the back glass keeps the
                                // opaque white set above.
                                Color show = new Color(1.0f, 1.0f, 1.0f, 0.5f);
                                sr.color = show;
                            }
                        }
                    }
                    
                }
                else
                {
                    //character hasn't been unlocked
                    foreach (SpriteRenderer sr in srs)
                    {
                        if (sr.gameObject.name.Equals("BackGlass"))
                        {
                            // Locked tubes are not reset to white first, so colours from an
                            // earlier state carry over. The back glass keeps its RGB with alpha
                            // 0.5, and the front glass turns grey but keeps its current alpha.
                            Color tempC = sr.color;
                            tempC.a = 0.5f;
                            sr.color = tempC;
                        }
                        if (sr.gameObject.name.Equals("FrontGlass"))
                        {
                            float alpha = sr.color.a;
                            Color temp = Color.grey;
                            temp.a = alpha;
                            sr.color = temp;
                        }

                        if (sr.gameObject.name.Equals("BackGlass"))
                        {
                            if (NormalBackGlass != null)
                                sr.sprite = NormalBackGlass;
                        }
                        if (sr.gameObject.name.Equals("FrontGlass"))
                        {
                            if (NormalFrontGlass != null)
                                sr.sprite = NormalFrontGlass;
                        }

                    }
                }
            }

            //attached character has a unique cylinder cover
            if (m_cylinderCoverByRarity != null && CharacterInfo.RarityLevel_ - 1 < m_cylinderCoverByRarity.Length)
            {
                // Rarity level 3, for example, selects m_cylinderCoverByRarity[2].
                m_cylinderCoverRenderer.sprite = m_cylinderCoverByRarity[CharacterInfo.RarityLevel_ - 1];
            }

            //different color for locked character and normal character
            if (charObject != null && m_charAnim != null)
            {
                // Unlocked characters animate at full colour. Locked ones are darkened to 0.1 per
                // channel and frozen with a time scale of 0; OnAnimSkin later pulses that tint for
                // staged tubes or after SetLockCharRand.
                if (CharacterInfo.m_isUnlocked)
                {
                    ((SkeletonAnimation)m_charAnim).skeleton.r = 1.0f;
                    ((SkeletonAnimation)m_charAnim).skeleton.g = 1.0f;
                    ((SkeletonAnimation)m_charAnim).skeleton.b = 1.0f;
                    ((SkeletonAnimation)m_charAnim).state.TimeScale = 1f;

                }
                else
                {
                    ((SkeletonAnimation)m_charAnim).skeleton.r = 0.1f;
                    ((SkeletonAnimation)m_charAnim).skeleton.g = 0.1f;
                    ((SkeletonAnimation)m_charAnim).skeleton.b = 0.1f;
                    ((SkeletonAnimation)m_charAnim).state.TimeScale = 0f;
                }
            }
        }

        RefreshLevel();
    }

    private CharsScroll m_controller;

    /// <summary>
    /// Per-frame work runs in a fixed order: react to a cooldown change, advance the scale
    /// animation, attach a loaded character once, then advance the locked-character tint pulse.
    /// </summary>
    void Update()
    {
        // Acts only on the frame the cooldown flag flips. RefreshTube runs after RefreshCDText,
        // and the RefreshLevel inside it rewrites the shared label with the level text unless the
        // tube is staged.
        if (m_charInfo != null && m_charInfo.IsColdDown() != _flagCooldown)
        {
            if (m_charInfo.IsColdDown())
            {
                _flagCooldown = true;
            }
            else
            {
                _flagCooldown = false;
            }
            RefreshCDText();
            RefreshTube();
        }

        OnAnimScaling();

        // && binds tighter than ||, so a ready object alone is enough; otherwise the request must
        // exist and be done.
        if (_reObj != null || 
            _req != null && _req.isDone)
        {
            // _flagHasChar limits attaching to once, even though _reObj or the finished request
            // stays set afterwards.
            if (!_flagHasChar)
            {
                if (_reObj != null)
                {
                    AttachChar(_reObj as GameObject);
                }
                else
                {
                    AttachChar(_req.asset as GameObject);
                }
                _flagHasChar = true;


                if (m_controller)
                {
                    m_controller.LoadedACharacter(this);
                }

                // A character that finishes loading after its tube is already staged is hidden at
                // once, just like the renderers hidden after the stage scale-up.
                if (_onStage)
                {
                    //if char is staged
                    SetRenderers(false);
                }
                RefreshTube();
            }
        }

        OnAnimSkin();
    }

    public GameObject charObject = null;
    private CharacterBase m_char = null;
    private SkeletonAnimation m_charAnim = null;
    private bool _flagHasChar = false;

    /// <summary>
    /// Adopts an existing character instead of instantiating one; _flagHasChar is not set, so a
    /// later load in Update can still attach another.
    /// </summary>
    public void LinkCharReference(CharacterBase givenChar)
    {
        m_char = givenChar;
        this.charObject = givenChar.gameObject;
        m_charAnim = charObject.GetComponent<SkeletonAnimation>();
    }

    /// <summary>
    /// Instantiates the asset under the tube at 0.6 scale and strips it for display. Its
    /// Rigidbody2D, every 2D collider, any AudioListener and every MonoBehaviour except
    /// SkeletonAnimation, TransformSkins and CharacterBase are destroyed, and its mesh is drawn on
    /// FGObjects at order 1.
    /// </summary>
    private void AttachChar(GameObject charAsset)
    {
        charObject = GameObject.Instantiate(charAsset) as GameObject;
        if (charObject)
        {
            charObject.transform.SetParent(this.transform);
            charObject.transform.localPosition = Vector3.zero;
            charObject.transform.localScale = Vector3.one * 0.6f;

            m_char = charObject.GetComponent<CharacterBase>();

            //the outer
            Rigidbody2D damRigidBody = charObject.GetComponent<Rigidbody2D>();
            if (damRigidBody)
            {
                GameObject.Destroy(damRigidBody);
            }
            Collider2D damCollider = charObject.GetComponent<Collider2D>();
            if (damCollider)
            {
                GameObject.Destroy(damCollider);
            }
            //the cosume
            Collider2D[] damColliders = charObject.GetComponentsInChildren<Collider2D>();
            if (damColliders != null && damColliders.Length > 0)
            {
                for (int i = 0, length = damColliders.Length; i < length; i++)
                {
                    damCollider = damColliders[i];
                    GameObject.Destroy(damCollider);
                }
            }

            AudioListener damAudioLis = charObject.GetComponent<AudioListener>();
            if (damAudioLis)
            {
                GameObject.Destroy(damAudioLis);
            }

            MeshRenderer damRenderer = charObject.GetComponent<MeshRenderer>();
            if (damRenderer != null)
            {
                damRenderer.sortingLayerName = "FGObjects";
                damRenderer.sortingOrder = 1;
            }

            // The search starts from the tube, not the character, so particle systems anywhere
            // under the tube are removed, including those in the character just parented.
            ParticleSystem[] particleSystems = this.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < particleSystems.Length; i++)
            {
                if (particleSystems[i] != null)
                {
                    GameObject.Destroy(particleSystems[i].gameObject);
                }
            }
            //delete some redundant components that are not used, to save performance
            MonoBehaviour[] monos = charObject.GetComponents<MonoBehaviour>();
            foreach (MonoBehaviour c in monos)
            {
                if (c as SkeletonAnimation)
                {
                    continue;
                }
                if (c as TransformSkins)
                {
                    continue;
                }
                if (c as CharacterBase)
                {
                    continue;
                }
                GameObject.Destroy(c);
            }

            // This position from CharPos and the per-id offset is replaced by the fixed (-0.2,
            // 0.6, 0) set after RefreshTube below.
            charObject.transform.localPosition = GetCharacterLocalPosition();

            m_charAnim = charObject.GetComponent<SkeletonAnimation>();

        }
        RefreshTube();
        this.charObject.transform.localPosition = new Vector3(-0.2f, 0.6f, 0);
    }

    /// <summary>
    /// Re-parents a character that was moved elsewhere and restores its 0.6 scale, sort layer and
    /// fixed position; does nothing when there is no character object.
    /// </summary>
    public void ReAttachChar(bool active = true)
    {
        if (charObject)
        {
            charObject.transform.SetParent(this.transform);
            charObject.transform.localScale = Vector3.one * 0.6f;
            MeshRenderer damRenderer = charObject.GetComponent<MeshRenderer>();
            if (damRenderer != null)
            {
                damRenderer.sortingLayerName = "FGObjects";
                damRenderer.sortingOrder = 1;
            }
            RefreshTube();
            this.charObject.transform.localPosition = new Vector3(-0.2f, 0.6f, 0);
            charObject.SetActive(active);
        }

    }

    /// <summary>
    /// A per-character horizontal nudge that GetCharacterLocalPosition adds to the CharPos
    /// position.
    /// </summary>
    [Serializable]
    private struct OffsetPosXCharacter
    {
        public int characterID;
        public float offsetX;
    }


    [SerializeField]
    private OffsetPosXCharacter[] m_offsetXCharacter;


    /// <summary>
    /// Starts from the child named CharPos (or the origin when there is none) and adds the first
    /// offset entry whose id matches. For example, CharPos at (0, 0.5) with an entry {id 7, offsetX
    /// 0.1} gives (0.1, 0.5) for character 7.
    /// </summary>
    public Vector2 GetCharacterLocalPosition()
    {
        //get the center of tube
        Vector2 localVector = Vector2.zero;

        Transform tagCharPos = this.transform.FindChild("CharPos");
        if (tagCharPos)
        {
            localVector = tagCharPos.localPosition;

        }
        //if any charpos offset, compensate
        for (int i = 0; i < m_offsetXCharacter.Length; i++)
        {

            if (m_offsetXCharacter[i].characterID == m_charid)
            {
                localVector.x += m_offsetXCharacter[i].offsetX;
                break;
            }
        }
        return localVector;
    }

    /// <summary>
    /// Skipped while staged. Sets the rarity star background (rarity 1 uses StarBG[0]) and turns
    /// the shared label into white level text, or "?" for a locked character, then shows it.
    /// </summary>
    public void RefreshLevel()
    {
        if (_onStage)
            return;

        int rarityLevel = 0;

        if (Singleton<CharacterManager>.Instance().GetCharacterInfo(m_charid) != null)
        {
            //StarBG
            rarityLevel = Singleton<CharacterManager>.Instance().GetCharacterInfo(m_charid).RarityLevel_;
            starbackground.sprite = StarBG[rarityLevel - 1];


            m_cooldownText.color = Color.white;

            if (Singleton<CharacterManager>.Instance().GetCharacterInfo(m_charid).m_isUnlocked)
            {
                m_cooldownText.text = TextHelper.Text("TXT_LEVEL_SHORT") + Singleton<CharacterManager>.Instance().GetCharacterInfo(m_charid).m_level;
            }
            else
            {
                m_cooldownText.text = "?";
            }
            m_cooldownText.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Starts a short pulse for a locked list tube: OnAnimSkin brightens and darkens the character
    /// and stops after two full darkenings.
    /// </summary>
    public void SetLockCharRand()
    {
        lockCharRand = true;
        _animSkinUp = true;
        lockCharAnimCount = 0;
    }

    /// <summary>
    /// Toggles every renderer under the tube, including the attached character's.
    /// </summary>
    private void SetRenderers(bool flag)
    {
        Renderer[] renderers = transform.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers)
        {
            r.enabled = flag;
        }
    }

    public System.Action<UICharTube> onSelectTube;
    public System.Action<UICharTube> onClickTube;
    //display attribute

    private bool m_isVisible = true;

    [HideInInspector]
    public bool isInfrontTube;

    //Stage
    public void Stage(CharStage stage)
    {
        // The stage reference is replaced on every call, but the scale-up and state changes run
        // only on the first call until Unstage. OffStage later calls CleanStageTube on this
        // reference, so it must be non-null.
        m_stageTube = stage;

        if (!_onStage)
        {
            m_button.gameObject.SetActive(false);
            _onStage = true;
            _animScaleOn = true;
            _animScaleOff = false;
            OnStage();
        }
    }

    /// <summary>
    /// Reverses Stage: shows the button again, starts the scale-down, and restores the collider and
    /// renderers through OffStage.
    /// </summary>
    public void Unstage()
    {
        if (_onStage)
        {
            m_button.gameObject.SetActive(true);
            _onStage = false;
            _animScaleOn = false;
            _animScaleOff = true;
            OffStage();
        }
    }

    private bool _animScaleOn = false;
    private bool _animScaleOff = false;

    private bool _onStage = false;
    private CharStage m_stageTube = null;

    /// <summary>
    /// The collider is disabled while staged; RefreshCDText keeps the countdown hidden, and
    /// RefreshLevel returns early because _onStage is already set.
    /// </summary>
    private void OnStage()
    {
        IsColliderEnable = false;
        RefreshCDText();
        RefreshLevel();
    }

    /// <summary>
    /// _onStage is already false here, so RefreshCDText may subscribe the countdown again, after
    /// which RefreshLevel overwrites the shared label with the level text.
    /// </summary>
    private void OffStage()
    {
        RefreshCDText();
        m_stageTube.CleanStageTube();
        m_stageTube = null;
        IsColliderEnable = true;
        SetRenderers(true);
        RefreshLevel();
    }

    /// <summary>
    /// Drops the references to the info and the character without destroying the character object;
    /// nothing happens when no info was cached.
    /// </summary>
    public void ClearStage()
    {
        if (m_charInfo != null)
        {
            m_charInfo.OnCoolDownUpdate -= OnCoolDownTextUpdate;

            m_charInfo = null;

            m_char = null;
            charObject = null;
            m_charAnim = null;
            

        }
    }

    /// <summary>
    /// Per-frame step for the stage scale-up; the scale-down uses a fixed 0.4.
    /// </summary>
    [SerializeField]
    private float CapsuleScaleSpeedMultiplier = 0.4f;
    private float _curScale = 1.0f;

    /// <summary>
    /// MoveTowards steps by vector length, not per axis. From scale 1 to 1.5 the distance is about
    /// 0.87, so with a step of 0.4 the scale-up finishes on the third frame.
    /// </summary>
    private void OnAnimScaling()
    {
        if (_animScaleOn)
        {
            Vector3 nextDestination = Vector3.one * 1.5f;
            nextDestination = Vector3.MoveTowards(transform.localScale, nextDestination, CapsuleScaleSpeedMultiplier);
            transform.localScale = nextDestination;
            // Reaching 1.5 ends the scale-up and hands over to OnScaleOnAnimDone.
            if (transform.localScale.x >= 1.5f)
            {
                _animScaleOn = false;
                OnScaleOnAnimDone();
            }

        }
        else if (_animScaleOff)
        {
            Vector3 nextDestination = Vector3.one;
            nextDestination = Vector3.MoveTowards(transform.localScale, nextDestination, 0.4f);
            transform.localScale = nextDestination;
            // The exact comparison works because MoveTowards returns the target itself once it is
            // within one step.
            if (transform.localScale.Equals(Vector3.one))
            {
                _animScaleOff = false;
            }
        }

    }

    /// <summary>
    /// Once fully enlarged, the tube hides its own renderers and lets the stage tube redraw.
    /// </summary>
    private void OnScaleOnAnimDone()
    {
        SetRenderers(false);
        if (m_stageTube != null)
        {
            m_stageTube.RefreshStageTube();
        }
    }

    private bool lockCharRand = false;
    private bool _animSkinUp = true;
    private int lockCharAnimCount = 0;
    /// <summary>
    /// Pulses the skeleton tint of locked characters between 0.2 and 1 per channel. Staged tubes
    /// pulse without end in steps of 0.04. List tubes pulse only after SetLockCharRand, in steps of
    /// 0.3, until two darkenings finish; otherwise the current tint is written back unchanged.
    /// </summary>
    private void OnAnimSkin()
    {
        // Unlocked characters keep the full colour set by RefreshTube; a tube with no cached info
        // still runs the pulse.
        if( m_charInfo != null && m_charInfo.m_isUnlocked ) 
        {
            return;
        }
        Vector3 minVector = new Vector3(0.2f, 0.2f, 0.2f);
        Vector3 nextDestination = Vector3.zero;
        Vector3 nextDestinationTarget = new Vector3();
        if( m_charAnim )
            nextDestination = new Vector3(((SkeletonAnimation)m_charAnim).skeleton.r
                , ((SkeletonAnimation)m_charAnim).skeleton.g
                , ((SkeletonAnimation)m_charAnim).skeleton.b);
        if (IsStageTube)
        {
            if (_animSkinUp)
            {
                nextDestinationTarget = Vector3.one * 1.0f;
                // The 0.04 step is a vector length: from 0.2 to 1 on all three channels the
                // distance is about 1.39, so one rise takes 35 frames.
                nextDestination = Vector3.MoveTowards(nextDestination, nextDestinationTarget, 0.04f);
                if (nextDestination == nextDestinationTarget)
                {
                    _animSkinUp = false;
                }
            }
            else
            {
                nextDestinationTarget = minVector;
                nextDestination = Vector3.MoveTowards(nextDestination, nextDestinationTarget, 0.04f);
                if (nextDestination == nextDestinationTarget)
                {
                    _animSkinUp = true;
                }
            }
        }
        else
        {
            if (lockCharRand)
            {
                if (_animSkinUp)
                {
                    nextDestinationTarget = Vector3.one * 1.0f;
                    // From the locked tint of 0.1 the distance to 1 is about 1.56, so at 0.3 per
                    // frame the first rise takes 6 frames.
                    nextDestination = Vector3.MoveTowards(nextDestination, nextDestinationTarget, 0.3f);
                    if (nextDestination.Equals(nextDestinationTarget))
                    {
                        _animSkinUp = false;
                    }
                }
                else
                {
                    nextDestinationTarget = minVector;
                    nextDestination = Vector3.MoveTowards(nextDestination, minVector, 0.3f);
                    if (nextDestination.Equals(minVector))
                    {
                        _animSkinUp = true;
                        lockCharAnimCount += 1;
                        // Counts finished darkenings; the second one ends the pulse and leaves the
                        // tint at 0.2.
                        if (lockCharAnimCount >= 2)
                        {
                            lockCharRand = false;
                        }
                    }
                }
            }
        }

        if (charObject != null && m_charAnim != null)
        {
            ((SkeletonAnimation)m_charAnim).skeleton.r = nextDestination.x;
            ((SkeletonAnimation)m_charAnim).skeleton.g = nextDestination.y;
            ((SkeletonAnimation)m_charAnim).skeleton.b = nextDestination.z;
            if (m_backGlassSR.enabled)
            {
                Color showc = m_backGlassSR.color;
                // The back glass alpha follows the red channel as 0.3 + r × 0.7, so r = 0.2 gives
                // 0.44 and r = 1 gives full opacity.
                showc.a = 0.3f + nextDestination.x * 0.7f;
                m_backGlassSR.color = showc;
            }

        }
    }

    /// <summary>
    /// Turns the tube into an invisible slot that cannot be clicked, by disabling its collider and
    /// all renderers under it.
    /// </summary>
    public void SetPlaceholder()
    {
        IsColliderEnable = false;
        Renderer[] rens = this.transform.GetComponentsInChildren<Renderer>();
        int length = rens.Length;
        if (length > 0)
        {
            for (int i = 0; i < length; i++)
            {
                Renderer r = rens[i];
                if (r != null)
                {
                    r.enabled = false;
                }
            }
        }
    }

    public void OnButtonClick()
    {
        // Forwards a button click to onClickTube when a handler is set.
        if (onClickTube != null)
        {
            onClickTube(this);
        }
    }

    /// <summary>
    /// Only stage tubes react here: a list tube that SetCharID named "Char_" plus its id and that
    /// enters the trigger is passed to onSelectTube.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (IsStageTube == false)
        {
            return;
        }

        if (other.gameObject.name.Contains("Char_"))
        {
            UICharTube uiChar = other.gameObject.GetComponent<UICharTube>();
            if (uiChar != null && onSelectTube != null)
            {
                onSelectTube(uiChar);
            }
        }
    }

}
