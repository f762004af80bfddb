/*
 * Runs a room where the player character rides a mine cart, jumps it by touch, and watches
 * randomly chosen fire-mountain effects. Awake spawns the cart under the room and caches the child
 * paths, camera-clamp triggers and move-end triggers so that Reset can switch them back on.
 * Loading the room routes every child RoomAction to RoomActionRunner, which launches the character
 * into or out of the cart by action name. Entering the action zone enables touch, and with it the
 * fire-mountain countdown in Update. OnSetDifficulty puts the cart back at its spawn point and
 * builds a track from the difficulty's tuning parameters. Leaving the zone and then the room
 * restores the character's shadow and Y-based sorting and turns the effects off.
 */
using System.Collections;
using UnityEngine;

public class MineCartRoom : RoomBase
{
    //Jump into the mine cart area
    private const string ROOM_ACTION_NAME_JUMP_INTO = "JumpInto";
    //Out of the mine cart area
    private const string ROOM_ACTION_NAME_JUMP_OUT = "JumpOut";

    [SerializeField]
    Transform m_mineCartSpawn;
    [SerializeField]
    GameObject prefabMineCart;
    [SerializeField]
    Vector2 m_jumpIntoForce = new Vector2(0.0f, 450.0f);
    [SerializeField]
    Vector2 m_jumpOutForce = new Vector2(50.0f, 450.0f);

    [SerializeField]
    GameObject m_lavasNode;

    /// <summary>
    /// These three caches are filled once in Awake and are only read by Reset, which reactivates
    /// every cached object that still exists.
    /// </summary>
    MinePath[] m_initPaths;
    TriggerToSetCameraClampY[] m_initCameraClampY;
    TriggerForMineCartToMoveEnd[] m_initMoveEnd;

    /// <summary>
    /// Comes from the difficulty's hazard creator in OnSetDifficulty; CreateTrack does nothing
    /// while this is null.
    /// </summary>
    MineCartTuningParameters m_parameters;
    MineCart m_mineCart;

    /// <summary>
    /// True only between OnEnterActionZone and OnExitActionZone, and cleared by Reset; it gates
    /// both touch jumps and the fire-mountain countdown.
    /// </summary>
    bool m_isTouchAvailable;

    /// <summary>
    /// One selectable fire-mountain effect; a delay of zero or less is raised to 0.05 seconds when
    /// it is played.
    /// </summary>
    [System.Serializable]
    struct FireMountainVFXProperty
    {
        public ParticleSystem m_vfx;
        public float m_delay;
        public float m_loopTime;    //delay to next play vfx
    }
    [SerializeField]
    FireMountainVFXProperty[] m_fireMountainVFXPresets;
    /// <summary>
    /// Counts down in Update while touch is available, and a new preset is picked once it reaches
    /// zero; Reset sets it to 0 so the first pick comes on the first frame in the zone.
    /// </summary>
    float m_fireMountainVFXTimer;
    /// <summary>
    /// The effect and the sound currently playing, kept so the next pick, zone exit or Reset can
    /// stop them.
    /// </summary>
    ParticleSystem m_curFireMountainVFX;
    AudioSource m_curFireMountainSFX;

    void Awake()
    {
        //Load Mine Cart
        {
            // The cart is only instantiated when none is referenced yet.
            if (m_mineCart == null)
            {
                var go = Instantiate(
                    prefabMineCart,
                    m_mineCartSpawn.position,
                    Quaternion.identity) as GameObject;
                // Parented to the room so the cart moves, and is destroyed, together with the
                // room.
                go.transform.SetParent(transform);
                m_mineCart = go.GetComponent<MineCart>();
            }
        }

        {
            if (m_initPaths == null)
            {
                // GetComponentsInChildren without an argument skips inactive objects, so only
                // children active at Awake are cached and later restored.
                m_initPaths = GetComponentsInChildren<MinePath>();
            }

            if (m_initCameraClampY == null)
            {
                m_initCameraClampY = GetComponentsInChildren<TriggerToSetCameraClampY>();
            }

            if (m_initMoveEnd == null)
            {
                m_initMoveEnd = GetComponentsInChildren<TriggerForMineCartToMoveEnd>();
            }
        }
    }

    protected override void Start()
    {
        base.Start();
        // Every preset starts stopped and hidden; one is shown only when PlayFireMountainVFX
        // selects it.
        DisableAllFireMountainVFX();
    }

    void Update()
    {
        if (m_isTouchAvailable)
        {
            m_fireMountainVFXTimer -= Time.deltaTime;

            if (m_fireMountainVFXTimer <= 0.0f)
            {
                int randomIndex = GetFireMountainVFXRandomIndex();
                // A negative index means there is no preset array; the timer stays at 0 so the
                // check repeats next frame.
                if (randomIndex < 0)
                {
                    //no preset
                    m_fireMountainVFXTimer = 0.0f;
                }
                else
                {
                    //keep delay/loop state, no need to refresh
                    m_fireMountainVFXTimer = 100.0f;

                    //start animation
                    StartCoroutine(PlayFireMountainVFX(randomIndex));
                }
            }
        }
    }

    public override void OnEnterRoom()
    {
        base.OnEnterRoom();
    }

    public override void OnEnterRoomLoad()
    {
        base.OnEnterRoomLoad();

        //RoomAction initialization
        {
            // Every child action gets RoomActionRunner as its callback, so actions named JumpInto
            // or JumpOut launch the character.
            RoomAction[] roomActions = GetComponentsInChildren<RoomAction>();
            foreach (var roomAction in roomActions)
            {
                roomAction.SetActionRunner(RoomActionRunner);
            }
        }

        //VFX on
        {
            if (m_lavasNode != null)
            {
                m_lavasNode.SetActive(true);
            }
        }
    }

    public override void OnEnterActionZone()
    {
        base.OnEnterActionZone();
        StartParallaxMove();

        m_isTouchAvailable = true;

        ShowTeacher();

        //Character jump to mine cart
        {
            // While riding, the shadow is hidden and Y-based sorting is switched off.
            // OnExitActionZone brings the shadow back, and OnExitRoom re-enables the sorting.
            CharacterBase character = GameController.Instance().GetCharacter();
            if (character != null)
            {
                //Hide Shadow
                character.ShowShadow(false);

                //Close sorting layer Y update for parent 
                SortingLayerYUpdate sortingLayerYUpdate = character.GetComponent<SortingLayerYUpdate>();
                if (sortingLayerYUpdate)
                {
                    sortingLayerYUpdate.enabled = false;
                }

                // A character that is still jumping when it lands in the cart is switched to
                // running.
                if (character.GetState() == CharacterBase.eCharacterState.STATE_JUMPING)
                {
                    character.SetState(CharacterBase.eCharacterState.STATE_RUNNING);
                }
            }
        }
    }

    public override void OnExitActionZone()
    {
        base.OnExitActionZone();

        m_isTouchAvailable = false;

        CharacterBase character = GameController.Instance().GetCharacter();
        if (character != null)
        {
            character.ShowShadow(true);
        }

        // Stops the current effect and its sound, so none keeps looping after the ride.
        StopCurFireMountainVFX();
    }

    public override void OnExitRoom()
    {
        base.OnExitRoom();

        //VFX off
        {
            if (m_lavasNode != null)
            {
                m_lavasNode.SetActive(false);
            }
        }

        //Close mine cart effect
        {
            CharacterBase character = GameController.Instance().GetCharacter();
            if (character != null)
            {
                SortingLayerYUpdate sortingLayerYUpdate = character.GetComponent<SortingLayerYUpdate>();
                if (sortingLayerYUpdate)
                {
                    sortingLayerYUpdate.enabled = true;
                }
            }
        }
    }

    public override void OnTouch(Vector3 position)
    {
        base.OnTouch(position);

        // The base handler always runs; the cart jump and BeginClick happen only inside the action
        // zone.
        if (m_isTouchAvailable == false)
        {
            return;
        }

        //mine cart jump
        {
            if (m_mineCart)
            {
                m_mineCart.Jump();
            }
        }

        BeginClick();
    }

    public override void OnRelease(Vector3 position)
    {
        base.OnRelease(position);
        EndTeach();
    }

    void RoomActionRunner(RoomAction roomAction)
    {
        // Action names are matched with exact, case-sensitive string equality.
        if (roomAction.ActionName.Equals(ROOM_ACTION_NAME_JUMP_INTO))
        {
            GameController.Instance().CharacterJump(m_jumpIntoForce);
        }
        else if (roomAction.ActionName.Equals(ROOM_ACTION_NAME_JUMP_OUT))
        {
            CharacterBase character = GameController.Instance().GetCharacter();
            // The character leaves the cart only while it is under control. It is detached from
            // its parent, set upright, given dynamic physics with interpolation, gravity 2, an
            // idle state and a looping run animation. Only then is it launched with m_jumpOutForce
            // and the cart stopped. The body is made non-kinematic before the jump because a
            // kinematic Rigidbody2D is not moved by forces.
            if (!(character.IsNotControl()))
            {
                character.transform.SetParent(null);
                character.transform.rotation = Quaternion.identity;
                character.GetComponent<Rigidbody2D>().isKinematic = false;
                character.GetComponent<Rigidbody2D>().interpolation = RigidbodyInterpolation2D.Interpolate;
                character.SetGravityScale(2.0f);
                character.SetState(CharacterBase.eCharacterState.STATE_IDLE);
                character.SetAnimation("run", true);

                GameController.Instance().CharacterJump(m_jumpOutForce);
                m_mineCart.StopMove();
            }
        }
    }

    protected override void OnSetDifficulty(Difficulty difficulty)
    {
        // Activates the difficulty's hazard creator and reads its tuning component. The cart is
        // reset to its spawn point before the track is built.
        difficulty.HazardCreater.SetActive(true);
        m_parameters = difficulty.HazardCreater.GetComponent<MineCartTuningParameters>();

        //Init Cart
        m_mineCart.transform.position = m_mineCartSpawn.position;

        //Create track
        CreateTrack();
    }

    void CreateTrack()
    {
        if (m_parameters == null)
        {
            return;
        }

        // A null entry from Get means no track is built.
        MineCartTuningParameter p = m_parameters.Get();
        if (p == null)
        {
            return;
        }

        var go = GameObject.Instantiate<GameObject>(p.target);
        go.transform.SetParent(transform);
        // Setting the world position to the room's makes the local position zero; adding the
        // prefab's own position then places the track at that offset inside the room. For example,
        // a prefab stored at (12, -1, 0) ends up at local (12, -1, 0).
        go.transform.position = transform.position;
        go.transform.localPosition += p.target.transform.position;

        //save for recycle
        RecycleBin(go);
    }

    float GetCameraHeightHalf()
    {
        // For an orthographic camera this is half the visible height in world units.
        return Camera.main.orthographicSize;
    }

    void DisableAllFireMountainVFX()
    {
        // Presets with no particle system are skipped; the rest are stopped and deactivated.
        if (m_fireMountainVFXPresets == null)
        {
            return;
        }

        for (int i = 0; i < m_fireMountainVFXPresets.Length; i++)
        {
            if (m_fireMountainVFXPresets[i].m_vfx == null)
            {
                continue;
            }

            m_fireMountainVFXPresets[i].m_vfx.Stop();
            m_fireMountainVFXPresets[i].m_vfx.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Rejects an out-of-range index or an empty preset, then waits the preset's delay and shows
    /// its effect. It stops the previous effect and sound before taking over the current-effect
    /// fields, then plays the new one looping. Finally it restarts the Update countdown with the
    /// loop time.
    /// </summary>
    IEnumerator PlayFireMountainVFX(int index)
    {
        //no preset
        if (m_fireMountainVFXPresets == null) yield break;
        if (index < 0 || index >= m_fireMountainVFXPresets.Length) yield break;
        // The struct is copied, so raising m_delay below changes only this copy and leaves the
        // preset unchanged.
        FireMountainVFXProperty property = m_fireMountainVFXPresets[index];
        if (property.m_vfx == null) yield break;

        if (property.m_delay <= 0.0f)
        {
            property.m_delay = 0.05f;
        }
        yield return new WaitForSeconds(property.m_delay);

        property.m_vfx.gameObject.SetActive(true);

        StopCurFireMountainVFX();
        m_curFireMountainVFX = property.m_vfx;
        // The sound comes from an AudioSource on the effect's parent; if the parent has none, the
        // field is null and both sound helpers do nothing.
        m_curFireMountainSFX = m_curFireMountainVFX.transform.parent.GetComponent<AudioSource>();

        PlayFireMountainSound();

        property.m_vfx.loop = true;
        property.m_vfx.Play();

        m_fireMountainVFXTimer = property.m_loopTime;

        yield return null;
    }

    void StopCurFireMountainVFX()
    {
        //VFX
        if (m_curFireMountainVFX != null)
        {
            var curFireMountainVFX = m_curFireMountainVFX;
            if (curFireMountainVFX)
            {
                curFireMountainVFX.Stop();
                // Looping is turned off after stopping, so the system is not left set to loop.
                curFireMountainVFX.loop = false;
            }
        }

        //SFX
        {
            StopFireMountainSound();
        }
    }

    void PlayFireMountainSound()
    {
        // Play is skipped when the source is already playing, so a running sound is not restarted;
        // Stop below likewise acts only on a playing source.
        if (m_curFireMountainSFX && m_curFireMountainSFX.isPlaying == false)
        {
            m_curFireMountainSFX.Play();
        }
    }

    void StopFireMountainSound()
    {
        if (m_curFireMountainSFX && m_curFireMountainSFX.isPlaying)
        {
            m_curFireMountainSFX.Stop();
        }
    }

    int GetFireMountainVFXRandomIndex()
    {
        if (m_fireMountainVFXPresets == null)
        {
            return -1;
        }

        // The integer Random.Range excludes its upper bound, so four presets give an index from 0
        // to 3.
        return Random.Range(0, m_fireMountainVFXPresets.Length);
    }

    /// <summary>
    /// To switch back on paths that are already inactive, includeInactive must be true, because the
    /// default search skips inactive objects. SetAllCameraClampEnable works the same way for
    /// camera-clamp triggers.
    /// </summary>
    public void SetAllPathsEnable(bool isEnable, bool includeInactive = false)
    {
        MinePath[] paths = GetComponentsInChildren<MinePath>(includeInactive);
        if (paths != null)
        {
            for (int i = 0; i < paths.Length; i++)
            {
                paths[i].gameObject.SetActive(isEnable);
            }
        }
    }

    public void SetAllCameraClampEnable(bool isEnable, bool includeInactive = false)
    {
        TriggerToSetCameraClampY[] clamps = GetComponentsInChildren<TriggerToSetCameraClampY>(includeInactive);
        if (clamps != null)
        {
            for (int i = 0; i < clamps.Length; i++)
            {
                clamps[i].gameObject.SetActive(isEnable);
            }
        }
    }

    public override void Reset()
    {
        base.Reset();

        //m_initPaths reset
        {
            // Destroyed entries compare equal to null and are skipped; every other cached object
            // is reactivated.
            if (m_initPaths != null)
            {
                for (int i = 0; i < m_initPaths.Length; i++)
                {
                    if (m_initPaths[i] == null)
                    {
                        continue;
                    }
                    m_initPaths[i].gameObject.SetActive(true);
                }
            }
        }

        //m_initCameraClampY reset
        {
            if (m_initCameraClampY != null)
            {
                for (int i = 0; i < m_initCameraClampY.Length; i++)
                {
                    if (m_initCameraClampY[i] == null)
                    {
                        continue;
                    }
                    m_initCameraClampY[i].gameObject.SetActive(true);
                }
            }
        }

        //m_initMoveEnd reset
        {
            if (m_initMoveEnd != null)
            {
                for (int i = 0; i < m_initMoveEnd.Length; i++)
                {
                    if (m_initMoveEnd[i] == null)
                    {
                        continue;
                    }
                    m_initMoveEnd[i].gameObject.SetActive(true);
                }
            }
        }

        //fire mountain vfx
        {
            // Touch is disabled and the countdown cleared, so effects resume only after the action
            // zone is entered again.
            m_isTouchAvailable = false;
            m_fireMountainVFXTimer = 0.0f;
            StopCurFireMountainVFX();
            // Cleared after stopping, so a later stop call does not touch the old effect.
            m_curFireMountainVFX = null;
        }
    }
}
