/*
 * Drives one bee enemy. It plays looping Spine animations on whichever of its two facing skeletons
 * is active. When sent to swarm toward a point it hovers side to side there, tinted angry. Once
 * the character climbs above it, it drops onto a "down" transform, and it shows an off-screen
 * warning marker as the camera nears. A BeeQueen on the same object takes over the friend and
 * dance animations, and UpdateFaceDirection events swap the skeletons and replay the current loop.
 * SwarmTo and SetDownAndTarget are called from outside, and Update then advances the swarm move,
 * the drop and the warning every frame.
 */
using System.Collections.Generic;
using Spine;
using UnityEngine;

public class Bee : MonoBehaviour
{
    private enum aniType
    {
        UNDEFINED,
        DANCES,
        FRIEND,
        FLYING
    }

    private const string ANI_NAME_SHAKE = "Shake";
    private const string FUNCTION_NAME_START_ANIMATION = "StartPlayingAnimation";
    /// <summary>
    /// The two distances give hysteresis. The marker appears within 15 units of the camera but is
    /// hidden only when a skeleton is visible and the camera is within 6 units, so it does not
    /// toggle back and forth at a single boundary.
    /// </summary>
    private const float DISTANCE_TO_SHOW_WARNING = 15f;
    private const float DISTANCE_TO_HIDE_WARNING = 6f;
    /// <summary>
    /// Index 0 is the right-facing name and index 1 the left-facing one, since PlayAnimation reads
    /// [0] for m_right and [1] for m_left. Any aniType passed to PlayAnimation needs an entry here
    /// or the lookup throws KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<aniType, List<string>> ANI_NAMES = new Dictionary<aniType, List<string>>
	{
		{
			aniType.DANCES,
			new List<string>
			{
				"bee_dancingright",
				"bee_left_dancingleft"
			}
		},
		{
			aniType.FRIEND,
			new List<string>
			{
				"bee_happyright",
				"bee_left_happyleft"
			}
		},
		{
			aniType.FLYING,
			new List<string>
			{
				"bee_flying",
				"bee_left_flying"
			}
		}
	};

    /// <summary>
    /// True from SwarmTo until the bee reaches m_targetPostion; while set, Update moves the bee
    /// toward that point.
    /// </summary>
    private bool m_isSwarm;

    private Vector2 m_targetPostion;

    private Transform m_transform;

    //swarm
    [SerializeField]
    private float m_speedSwarm;

    [SerializeField]
    private MinMax m_radiusSwarmX = new MinMax(0.5f, 1.0f);

    [SerializeField]
    private MinMax m_speedSwarmX;

    private Transform m_down;
    private Transform m_target;
    /// <summary>
    /// One-shot latch so the drop onto m_down is set up only once.
    /// </summary>
    private bool m_isGone;
    private Animator m_animator;

    //spines
    [SerializeField]
    private SkeletonAnimation m_left;

    [SerializeField]
    private SkeletonAnimation m_right;

    [SerializeField]
    private GameObject m_changeDirectionVfxPrefab;

    [SerializeField]
    private GameObject m_warning;

    private UpdateFaceDirection m_direcion;

    private MovePingPongLRSin m_movePingPongLRSin;

    [SerializeField]
    private Color m_colorAngry;
    private aniType m_currentAnimation;

    /// <summary>
    /// The BeeQueen on this object, or null. When present, friend and dance calls are forwarded to
    /// it and this class leaves facing events to it.
    /// </summary>
    private BeeQueen m_isQueen;

    private void Awake()
    {
        m_transform = transform;
        m_isSwarm = false;
        m_targetPostion = Vector2.zero;
        m_down = null;
        m_target = null;
        m_isGone = false;
        m_isQueen = GetComponent<BeeQueen>();
        // Playing FLYING here gives m_currentAnimation a key that exists in ANI_NAMES before any
        // direction change replays it.
        PlayAnimation(aniType.FLYING);
    }

    private void PlayAnimation(aniType animation)
    {
        if (!animation.Equals(m_currentAnimation))
            m_currentAnimation = animation;
        SkeletonAnimation ani = null;
        var aniName = string.Empty;
        if (m_left && m_left.gameObject.activeInHierarchy)
        {
            ani = m_left;
            aniName = ANI_NAMES[m_currentAnimation][1];
        }
        // If both skeletons are active, the right one wins because it is checked last.
        if (m_right && m_right.gameObject.activeInHierarchy)
        {
            ani = m_right;
            aniName = ANI_NAMES[m_currentAnimation][0];
        }
        if (ani != null && !string.IsNullOrEmpty(aniName))
        {
            if (ani.state == null) return;
            var currentTrackEntry = ani.state.GetCurrent(0);
            // When track 0 is empty nothing is started. Otherwise the animation is set only if the
            // name differs or the entry is not looping, so repeated calls leave a running loop
            // undisturbed.
            if (currentTrackEntry != null)
            {
                if (!currentTrackEntry.animation.Name.Equals(aniName) || !currentTrackEntry.Loop)
                {
                    ani.state.SetAnimation(0, aniName, true);
                }
            }
        }
    }

    public void FriendEffect()
    {
        if (m_isQueen)
        {
            m_isQueen.FriendEffect();
            return;
        }
        PlayAnimation(aniType.FRIEND);
    }

    public void FriendDances()
    {
        if (m_isQueen)
        {
            m_isQueen.FriendDances();
        }
        else
        {
            PlayAnimation(aniType.DANCES);
        }
        // Disabling the collider stops any further trigger contact for the dancing bee.
        var col = GetComponent<Collider2D>();
        if (col)
        {
            col.enabled = false;
        }
        var roomBase = GameController.Instance().GetActiveRoom() as RoomBase;
        if (roomBase)
        {
            // The bee is reparented to the active room while keeping its world position, then
            // handed to the room's RecycleBin.
            transform.SetParentE(roomBase.transform, true);
            roomBase.RecycleBin(gameObject);
        }
    }

    public virtual void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Untagged"))
        {
            return;
        }
        if (other.gameObject.CompareTag("Player"))
        {
            if (transform.parent && transform.parent.CompareTag("HazardDown"))
                return;
            if (m_isSwarm)
                return;
            if (m_movePingPongLRSin)
                return;
        }
    }

    /// <summary>
    /// Plays the Animator state Shake on the left skeleton's object if it is active, otherwise on
    /// the right's.
    /// </summary>
    private void PlayShakeAni()
    {
        if (m_left && m_left.gameObject.activeSelf)
        {
            var animator = m_left.GetComponent<Animator>();
            if (animator)
            {
                animator.Play(ANI_NAME_SHAKE);
            }
        }
        else if (m_right && m_right.gameObject.activeSelf)
        {
            var animator = m_right.GetComponent<Animator>();
            if (animator)
            {
                animator.Play(ANI_NAME_SHAKE);
            }
        }
    }

    private void Start()
    {
        // Do not play animation until random time to Play.
        m_animator = GetComponent<Animator>();
        if (m_animator)
        {
            // Freezing the Animator and resuming it after a random 0 to 2 second delay keeps bees
            // that spawn together out of step. Invoke finds the method by its name string, so
            // renaming StartPlayingAnimation breaks this call.
            m_animator.speed = 0.0f;
            Invoke(FUNCTION_NAME_START_ANIMATION, Random.Range(0.0f, 2.0f));
        }
        m_direcion = GetComponent<UpdateFaceDirection>();
        // A queen's facing is wired to BeeQueen.OnChangeDirection by BeeSettings instead, so only
        // plain bees subscribe here.
        if (m_direcion && m_isQueen == null)
        {
            m_direcion.OnChangeDirection += OnChangeDireciton;
        }
    }

    private void OnChangeDireciton(bool left)
    {
        if (m_left)
        {
            m_left.gameObject.SetActive(left);
        }
        if (m_right)
        {
            m_right.gameObject.SetActive(!left);
        }
        // The newly shown skeleton keeps its own track state, so the current animation is replayed
        // on it.
        PlayAnimation(m_currentAnimation);

        if (m_changeDirectionVfxPrefab)
        {
            var vfx = TriggerToAddVFXR.CreateAndPlayVFX(m_changeDirectionVfxPrefab, false, 0f);
            if (vfx)
            {
                vfx.transform.position = transform.position;
            }
        }

        // SetRedColor tints only the active skeletons, so after a flip the newly shown side of a
        // hovering bee has to be tinted again.
        if (m_movePingPongLRSin)
        {
            SetRedColor();
        }
    }

    private void StartPlayingAnimation()
    {
        m_animator.speed = 1.0f;
    }

    private void SetRedColor()
    {
        if (m_left && m_left.gameObject.activeSelf)
        {
            var ani = m_left.GetComponent<SkeletonAnimation>();
            if (ani)
            {
                ani.skeleton.SetColor(m_colorAngry);
            }
        }
        if (m_right && m_right.gameObject.activeSelf)
        {
            var ani = m_right.GetComponent<SkeletonAnimation>();
            if (ani)
            {
                ani.skeleton.SetColor(m_colorAngry);
            }
        }
    }

    private void Update()
    {
        if (m_isSwarm)
        {
            // MoveTowards never overshoots, so the bee ends exactly on the target. For example,
            // speed 4 at 0.02 seconds per frame moves it 0.08 units each frame.
            m_transform.position = Vector2.MoveTowards(m_transform.position, m_targetPostion, m_speedSwarm * Time.deltaTime);

            var delta = Vector2.Distance(m_transform.position, m_targetPostion);
            if (delta <= 0.0001f)
            {
                // On arrival the swarm move ends and a MovePingPongLRSin is added, centred on the
                // arrival point with a random radius and speed. A non-null m_movePingPongLRSin is
                // what later marks the bee as angry.
                m_isSwarm = false;
                m_movePingPongLRSin = gameObject.AddComponent<MovePingPongLRSin>();
                if (m_movePingPongLRSin)
                {
                    var radius = m_radiusSwarmX.RandomBetween();
                    m_movePingPongLRSin.PositionCenter = m_transform.position;
                    m_movePingPongLRSin.RadiusMove = radius;
                    m_movePingPongLRSin.SpeedMove = m_speedSwarmX.RandomBetween();
                    m_movePingPongLRSin.IsMoving = true;
                    SetRedColor();
                }
            }
        }

        if (m_target && !m_isGone)
        {
            var y = m_target.position.y;
            var y2 = m_transform.position.y;
            // Fires once the target is more than 1 unit above the bee; for example, a target at y
            // 5.2 and the bee at y 4.0 give 1.2.
            if ((y - y2) > 1.0f)
            {
                m_isGone = true;
                // Starting min and max at 0 keeps 0 inside the range. Children at local x 2 and 5
                // give a range from 0 to 5, and with no children the offset is 0.
                float minX = 0.0f, maxX = 0.0f;
                foreach (Transform tf in m_down)
                {
                    minX = Mathf.Min(minX, tf.localPosition.x);
                    maxX = Mathf.Max(maxX, tf.localPosition.x);
                }
                var offsetTarget = Vector2.zero;
                offsetTarget.x = Random.Range(minX, maxX);
                // Reuses an existing TweenPositionArc or adds one. It is given the current
                // position as its source, m_down as its target, the random x offset and a random y
                // offset between -1 and 0, and then the bee is parented under m_down.
                var tween = GetComponent<TweenPositionArc>();
                if (tween == null)
                {
                    tween = gameObject.AddComponent<TweenPositionArc>();
                }
                tween.OffsetSource = m_transform.position;
                tween.Target = m_down;
                tween.OffsetTarget = offsetTarget;
                var offset = Vector3.zero;
                offset.y = Random.Range(0f, -1f);
                tween.Offset = offset;
                m_transform.SetParentE(m_down);
            }
        }

        if (m_warning != null)
        {
            if (!m_warning.activeSelf)
            {
                // The marker is shown only when the bee is within range, above the camera's centre
                // and neither skeleton renderer is visible.
                if (Vector3.Distance(Camera.main.transform.position, gameObject.transform.position) < DISTANCE_TO_SHOW_WARNING)
                {
                    if (gameObject.transform.position.y > Camera.main.transform.position.y
                        && !m_left.gameObject.GetComponent<Renderer>().isVisible
                        && !m_right.gameObject.GetComponent<Renderer>().isVisible)
                    {
                        m_warning.SetActive(true);
                    }
                }
            }
            else
            {
                // While the marker is up, it is hidden once a skeleton renders and the camera is
                // within 6 units. Until then it follows the bee.
                if (m_left.gameObject.GetComponent<Renderer>().isVisible
                    || m_right.gameObject.GetComponent<Renderer>().isVisible)
                {
                    if (Vector3.Distance(Camera.main.transform.position, gameObject.transform.position) < DISTANCE_TO_HIDE_WARNING)
                    {
                        m_warning.SetActive(false);
                    }
                }
                else
                {
                    // Screen y runs up from the bottom, so pixelHeight - 20 is 20 pixels below the
                    // top edge. The marker takes the bee's x at that height.
                    var pointBottomCamera = Camera.main.ScreenToWorldPoint(
                            new Vector3(Camera.main.pixelWidth / 2, Camera.main.pixelHeight - 20, 0));
                    var pointWarning = new Vector3(gameObject.transform.position.x, pointBottomCamera.y, 0);
                    m_warning.transform.position = pointWarning;
                }
            }
        }
    }

    /// <summary>
    /// Removes the follower tween and stops every Moving on this object and its parents. It also
    /// disables the Animators on this object, its parents and its children, so none of them fight
    /// the MoveTowards in Update.
    /// </summary>
    public void SwarmTo(Vector2 position)
    {
        m_isSwarm = true;
        m_targetPostion = position;
        //bee follower
        var tween = GetComponent<TweenPositionArc>();
        if (tween)
        {
            Destroy(tween);
        }
        //disable action from path
        var list = GetComponentsInParent<Moving>();
        foreach (Moving action in list)
        {
            action.IsMoving = false;
        }
        var animList = GetComponentsInParent<Animator>();
        foreach (Animator anim in animList)
        {
            anim.enabled = false;
        }
        animList = GetComponentsInChildren<Animator>();
        foreach (Animator anim in animList)
        {
            anim.enabled = false;
        }
    }

    /// <summary>
    /// The character is looked up only here. If none exists, m_target stays unset and the drop
    /// check in Update never runs.
    /// </summary>
    public void SetDownAndTarget(Transform down)
    {
        m_down = down;
        var character = GameController.Instance().GetCharacter();
        if (character)
        {
            m_target = character.transform;
        }
    }
}
