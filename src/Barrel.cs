/*
 * Holds a player character inside a barrel and then fires it out. A Player-tagged collider that
 * enters while the barrel is idle is parented to the barrel, made kinematic and placed at the stay
 * point, and the barrel becomes loaded. Update counts up to m_launchTimer while blinking a warning
 * that speeds up, then calls Launch (which is also public), which gives an impulse toward the
 * launch point and sets the state to launched. A trigger exit on a launched barrel returns it to
 * idle for the next entry. Subclasses add per-frame work through OnUpdate.
 */
using UnityEngine;

public class Barrel : MonoBehaviour
{
    public enum eState
    {
        kIdle,
        kLoaded,
        kLaunched,
        kBroken,
    }

    /// <summary>
    /// The launch point's offset from the barrel's own position sets the launch direction as well
    /// as GetHeight and GetWidth.
    /// </summary>
    [SerializeField] private GameObject m_launchPositin;
    [SerializeField] private GameObject m_stayPosition;
    [SerializeField] private GameObject m_enterPosition;

    [SerializeField] private float m_launchSpeed = 20f;
    [SerializeField] private float m_launchTimer = 5f;
    [SerializeField] protected bool m_isMovingWithinCharacter = true;
    [SerializeField] private GameObject prefabLaunchVFX;
    [SerializeField] private GameObject prefabJumpVFX;
    [SerializeField] private GameObject enterVFX;

    private Animator m_ani;
    private float m_characterOrigScale;

    // barrel state
    protected eState m_curState = eState.kIdle;

    protected CharacterBase m_character;
    protected float m_initAngle;

    private float m_timer;
    private GameObject m_renderer;
    [SerializeField] private GameObject m_warning;
    [SerializeField] private float kWarningInterval = 1f;
    [SerializeField] private float kWarningIntervalDecayRatio = 0.3f;
    [SerializeField] private float kWarningIntervalMin;
    private float m_curWarningInterval = 1f;
    private float m_warningIntervalTimer;
    /// <summary>
    /// Switches between 1 (sprite shown) and -1 (warning shown) on each blink step.
    /// </summary>
    private int m_warningFlag = 1;

    protected virtual void Awake()
    {
        m_ani = GetComponent<Animator>();
        // The Animator stays off until Loading plays "Load", so an idle barrel is not animated.
        if (m_ani)
        {
            m_ani.enabled = false;
        }

        // A child named Sprite is required; it is the part that is hidden while the warning shows.
        m_renderer = transform.FindChild("Sprite").gameObject;
        // Reset runs ResetWarning, which switches the sprite and m_warning, so m_warning must
        // already be assigned when Awake runs.
        Reset();
    }

    public void Init(float angle)
    {
        // The rotation is relative to the current one, and m_initAngle stores the angle passed in,
        // not the resulting absolute angle.
        transform.Rotate(0, 0, angle);
        m_initAngle = angle;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (m_curState != eState.kIdle)
            return;
        Loading(other.gameObject);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (m_curState != eState.kLaunched)
            return;
        // Only a launched barrel goes back to idle here, when a collider leaves the trigger; only
        // after that can OnTriggerEnter2D load a character again.
        m_curState = eState.kIdle;
    }


    void Loading(GameObject target)
    {
        // The barrel holds one occupant at a time; Launch clears m_character so the barrel can
        // take the next one.
        if (m_character != null)
            return;

        if (!target.CompareTag("Player"))
        {
            return;
        }

        CharacterBase chr = target.GetComponentInParent<CharacterBase>();
        if (chr == null || chr.IsNotControl())
        {
            return;
        }

        m_character = chr;

        float z = this.gameObject.transform.localEulerAngles.z;

        // The character is turned to the barrel's z angle plus 90: for example, a barrel at 30
        // degrees gives 120.
        m_character.transform.localEulerAngles = new Vector3(0, 0, z + 90);
        // Only the x scale is stored. It is then used for all three axes, both for the 0.98
        // squeeze here and for the restore in Launch.
        m_characterOrigScale = m_character.gameObject.transform.localScale.x;

        m_character.ShowShadow(false);
        m_character.SetState(CharacterBase.eCharacterState.STATE_IDLE);
        m_character.SetAnimation("stand", true);


        // A kinematic body keeps moving at its velocity, so the run speed is dropped first.
        m_character.CRigidbody.velocity = Vector2.zero;
        m_character.CRigidbody.isKinematic = true;
        m_character.SetGravityScale(0f);

        if (m_stayPosition != null)
        {
            m_character.transform.position = m_stayPosition.transform.position;
        }

        m_character.transform.parent = transform;
        m_character.transform.localScale = new Vector3(m_characterOrigScale * 0.98f, m_characterOrigScale * 0.98f, m_characterOrigScale * 0.98f);

        // update state
        m_curState = eState.kLoaded;
        if (m_ani)
        {
            m_ani.enabled = true;
            m_ani.Play("Load");
        }

        // play enter effect
        CreateEnterVFX(m_enterPosition.transform.position);
        BarrelRoom.DestroyFollowingVFX(m_character.gameObject);

        // sound
        SingletonBehaviour<AudioManager>.Instance().Play(m_character.m_soundBarrelEnter, transform);


        // SendEvent
        PlayerEventParam peParam = new PlayerEventParam();
        peParam.pe = RoDPlayerEvent.PE_FALLINBARREL;
        peParam.paramF = transform.position.x;
        Singleton<PlayerEventMgr>.Instance().SendEvent(peParam);

    }

    private void CreateLaunchVFX(Vector3 position) {

        var vfx = Instantiate(prefabLaunchVFX);
        vfx.transform.SetParent(transform);
        vfx.transform.position = position;
        vfx.transform.localScale = prefabLaunchVFX.transform.localScale;
        var particle = vfx.GetComponentInChildren<ParticleSystem>();
        // Looping is switched off, then Stop followed by Play restarts the particle from the
        // beginning, so the object can be destroyed after one duration; without a particle system
        // it is removed after 0.2 seconds.
        if ( particle ) {
            particle.loop = false;
            particle.Stop();
            particle.Play();
            Destroy( vfx, particle.duration);
        } else {
            Destroy( vfx, 0.2f );
        }
    }

    private void CreateEnterVFX(Vector3 position) {
        var vfx = Instantiate(enterVFX);
        vfx.transform.SetParent(transform);
        vfx.transform.position = position;
        // The scale is read from prefabLaunchVFX, so that prefab is needed here as well. If no
        // ParticleSystem is found, this effect is not scheduled for destruction.
        vfx.transform.localScale = prefabLaunchVFX.transform.localScale;
        var particle = vfx.GetComponentInChildren<ParticleSystem>();
        if (particle) {
            particle.loop = false;
            particle.Stop();
            particle.Play();
            Destroy(vfx, particle.duration);
        }
    }

    public bool IsLoaded()
    {
        return m_curState == eState.kLoaded;
    }

    public Vector3 GetLaunchPosition()
    {
        return m_launchPositin.transform.position;
    }

    public Vector2 GetLaunchDirection()
    {
        Vector2 direction = (GetLaunchPosition() - transform.position).normalized;
        return direction;
    }

    public float GetHeight()
    {
        // Returns twice the launch point's height above the barrel. For example, a launch point
        // 1.5 units above gives 3 here and 1.5 from GetWidth.
        return 2 * (GetLaunchPosition().y - transform.position.y);
    }

    public float GetWidth()
    {
        return GetLaunchPosition().y - transform.position.y;
    }

    public bool Launch()
    {
        if (!Launch(m_launchSpeed))
            return false;
        // The warning state is reset only when a character was actually fired.
        ResetWarning();
        return true;
    }

    // launch the player character
    bool Launch(float speed)
    {
        if (m_character == null)
            return false;

        // The character is unparented first, so the restored scale is no longer relative to the
        // barrel.
        m_character.transform.parent = null;

        // Reset the character position & scale.
        m_character.transform.localEulerAngles = Vector3.zero;
        m_character.transform.localScale = new Vector3(m_characterOrigScale, m_characterOrigScale, m_characterOrigScale);
        m_character.transform.position = GetLaunchPosition();
        m_character.ShowShadow(true);

        m_character.gameObject.SetActive(true);
        m_character.SetState(CharacterBase.eCharacterState.STATE_IDLE);
        m_character.SetSpecialState(CharacterBase.eSpecialCharState.SCS_BEINGSHOTBYBARREL);
        m_character.SetAnimation("death", true);
        m_character.ShowShadow(true);



        // The body becomes dynamic again with a gravity scale of 2 and receives one impulse equal
        // to GetLaunchDirection times speed; with the default of 20, that is an impulse of
        // magnitude 20 toward the launch point.
        Rigidbody2D rb = m_character.GetComponent<Rigidbody2D>();
        if (rb)
        {
            rb.isKinematic = false;
            m_character.SetGravityScale(2.0f);
            Vector2 dir = GetLaunchDirection() * speed;
            rb.AddForce(dir, ForceMode2D.Impulse);
        }

        Helper.LoadVFX(prefabJumpVFX, GetLaunchPosition(), false);

        CreateLaunchVFX(GetLaunchPosition());

        BarrelRoom.CreateFollowingVFX(m_character.gameObject);

        // set the barrel state
        m_curState = eState.kLaunched;

        PlayerEventParam peParam = new PlayerEventParam();
        peParam.pe = RoDPlayerEvent.PE_LAUNCHBYBARREL;
        peParam.paramF = transform.position.x;
        Singleton<PlayerEventMgr>.Instance().SendEvent(peParam);

        SingletonBehaviour<AudioManager>.Instance().Play(m_character.m_soundBarrelShoot, transform);

        // The launch is counted on BarrelRoom and the barrel is freed, but it stays in the
        // launched state until a trigger exit returns it to idle.
        BarrelRoom.useBarrelCount++;
        m_character = null;

        return true;
    }

    void Update()
    {
        if (m_curState == eState.kLoaded)
        {
            m_timer += Time.deltaTime;
            // While the barrel is loaded, m_timer counts up to m_launchTimer (5 seconds by
            // default) and then fires automatically.
            if (m_timer >= m_launchTimer)
            {
                m_timer = 0f;

                Launch();
                // These lines run after Launch, whose ResetWarning showed the sprite, so a timed
                // launch leaves the warning object showing and the sprite hidden until the next
                // ResetWarning.
                m_renderer.SetActive(false);
                m_warning.SetActive(true);
            }
            else
            {
                m_warningIntervalTimer += Time.deltaTime;
                if (m_warningIntervalTimer >= m_curWarningInterval)
                {
                    m_warningIntervalTimer = 0f;
                    // Each blink shortens the interval by kWarningIntervalDecayRatio, with
                    // kWarningIntervalMin as the floor. With values of 1 and 0.3, the waits are 1,
                    // 0.7, 0.49 and 0.343 seconds, so the blinking speeds up as the launch
                    // approaches.
                    m_curWarningInterval -= (m_curWarningInterval * kWarningIntervalDecayRatio);
                    if (m_curWarningInterval < kWarningIntervalMin)
                    {
                        m_curWarningInterval = kWarningIntervalMin;
                    }
                    m_warningFlag = -m_warningFlag;
                    // The first blink sets the flag to -1, which hides the sprite and shows the
                    // warning.
                    if (m_warningFlag == 1)
                    {
                        m_renderer.SetActive(true);
                        m_warning.SetActive(false);
                    }
                    else
                    {
                        m_renderer.SetActive(false);
                        m_warning.SetActive(true);
                    }
                }
            }
        }

        // OnUpdate runs every frame, whatever the state.
        OnUpdate();
    }

    protected virtual void OnUpdate() { }

    public void Reset()
    {
        m_curState = eState.kIdle;
        ResetWarning();
    }

    // The launch timer and the blink start over, with the barrel sprite shown.
    void ResetWarning()
    {
        m_curWarningInterval = kWarningInterval;
        m_timer = 0f;
        m_warningIntervalTimer = 0f;
        m_warningFlag = 1;
        m_renderer.SetActive(true);
        m_warning.SetActive(false);
    }
}
