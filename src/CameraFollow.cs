using UnityEngine;

/// <summary>
/// On the main camera: follows m_trackTarget smoothly in LateUpdate through a CameraFollowPolicy,
/// keeps the camera's height inside the active room's band, and adds zoom and shake on top. The
/// static members act on the main camera's CameraFollow, and do nothing when it has none.
/// Offsets and leads are in half-view units (1 = half the view's width or height).
/// </summary>
public class CameraFollow : MonoBehaviour
{
    public enum eShakeType
    {
        SHAKE_REVIVE,
        SHAKE_TYPE_HIT_THE_WALL,
    }

    private const float DEFAULT_ZOOM_SMOOTH_TIME = 0.5f;

    public Transform m_trackTarget;

    private Camera m_camera;
    private float m_initOrthographicSize = 4.8f;
    public float InitOrthographicSize { get { return m_initOrthographicSize; } }

    private CameraFollowPolicy m_policy;
    private float m_smoothXTime = 0.2f;
    private float m_smoothYTime = 0.2f;
    private float m_minY = float.NegativeInfinity;
    private float m_maxY = float.PositiveInfinity;
    private bool m_scrollY = true;

    private Vector2 m_offset = Vector2.zero;
    private Vector2 m_targetOffset = Vector2.zero;
    private float m_offsetSmoothX = 0f;
    private float m_offsetSmoothY = 0f;

    private bool m_isZooming = false;
    private float m_zoomSize;
    private float m_zoomSmoothTime;

    private float m_shakeTime = 0f;
    private float m_shakeRange = 0f;
    private int m_shakeAxis = 0;         // 0 both, 1 horizontal only, 2 vertical only
    private Vector3 m_shakeOffset = Vector3.zero;

    private static CameraFollow Current
    {
        get
        {
            Camera cam = Camera.main;
            return cam != null ? cam.GetComponent<CameraFollow>() : null;
        }
    }

    #region Policies
    /// <summary>
    /// Follows on both axes with the set smooth times.
    /// </summary>
    private class NormalFollow : CameraFollowPolicy
    {
        protected CameraFollow m_owner;
        public NormalFollow(CameraFollow owner) { m_owner = owner; }

        public override void TrackTarget()
        {
            m_owner.Follow(Vector2.zero, m_owner.m_smoothXTime, m_owner.m_smoothYTime);
        }
    }

    /// <summary>
    /// For fast moves (the god-mode sprint): on the axis of the direction the camera keeps up at
    /// once and looks ahead by the lead.
    /// </summary>
    private class AcceleratedFollow : NormalFollow
    {
        private float m_lead;
        private Vector2 m_direction;

        public AcceleratedFollow(CameraFollow owner, float lead, Vector2 direction) : base(owner)
        {
            m_lead = lead;
            m_direction = direction.normalized;
        }

        public override void TrackTarget()
        {
            bool horizontal = Mathf.Abs(m_direction.x) >= Mathf.Abs(m_direction.y);
            m_owner.Follow(m_direction * m_lead,
                horizontal ? 0f : m_owner.m_smoothXTime,
                horizontal ? m_owner.m_smoothYTime : 0f);
        }
    }
    #endregion

    void Awake()
    {
        m_camera = GetComponent<Camera>();
        if (m_camera != null)
        {
            m_initOrthographicSize = m_camera.orthographicSize;
        }
        m_policy = new NormalFollow(this);
    }

    void LateUpdate()
    {
        // Last frame's shake is taken out first, so shaking never moves the followed position.
        transform.position -= m_shakeOffset;
        m_shakeOffset = Vector3.zero;

        m_offset.x = Approach(m_offset.x, m_targetOffset.x, m_offsetSmoothX);
        m_offset.y = Approach(m_offset.y, m_targetOffset.y, m_offsetSmoothY);

        if (m_trackTarget != null && m_policy != null)
        {
            m_policy.TrackTarget();
        }

        if (m_isZooming && m_camera != null)
        {
            m_camera.orthographicSize = Approach(m_camera.orthographicSize, m_zoomSize, m_zoomSmoothTime);
            if (Mathf.Abs(m_camera.orthographicSize - m_zoomSize) < 0.001f)
            {
                m_camera.orthographicSize = m_zoomSize;
                m_isZooming = false;
            }
        }

        if (m_shakeTime > 0f)
        {
            m_shakeTime -= Time.deltaTime;
            m_shakeOffset = new Vector3(m_shakeAxis == 2 ? 0f : Random.Range(-m_shakeRange, m_shakeRange),
                                        m_shakeAxis == 1 ? 0f : Random.Range(-m_shakeRange, m_shakeRange), 0f);
            transform.position += m_shakeOffset;
        }
    }

    /// <summary>
    /// Moves toward the target plus offset and lead; a smooth time of 0 keeps up at once, an
    /// infinite one never moves.
    /// </summary>
    private void Follow(Vector2 lead, float smoothX, float smoothY)
    {
        float halfHeight = m_camera != null ? m_camera.orthographicSize : 0f;
        float halfWidth = m_camera != null ? halfHeight * m_camera.aspect : 0f;
        Vector2 shift = m_offset + lead;

        Vector3 pos = transform.position;
        Vector3 target = m_trackTarget.position;
        float x = target.x + shift.x * halfWidth;
        float y = m_scrollY ? target.y + shift.y * halfHeight : pos.y;
        if (m_minY <= m_maxY)
        {
            y = Mathf.Clamp(y, m_minY, m_maxY);
        }
        pos.x = Approach(pos.x, x, smoothX);
        pos.y = Approach(pos.y, y, smoothY);
        transform.position = pos;
    }

    private static float Approach(float current, float target, float smoothTime)
    {
        if (smoothTime <= 0f)
            return target;
        return Mathf.Lerp(current, target, Time.deltaTime / smoothTime);
    }

    #region Instance settings
    public void SetSmoothTime(float smoothXTime, float smoothYTime)
    {
        m_smoothXTime = smoothXTime;
        m_smoothYTime = smoothYTime;
    }

    public void SetMinYAndMaxY(float minY, float maxY)
    {
        m_minY = minY;
        m_maxY = maxY;
    }

    /// <summary>
    /// A room that does not scroll vertically keeps the camera's height (inside its band).
    /// </summary>
    public void SetScrollY(bool scrollY)
    {
        m_scrollY = scrollY;
    }

    public void ResetShake()
    {
        m_shakeTime = 0f;
        transform.position -= m_shakeOffset;
        m_shakeOffset = Vector3.zero;
    }

    public void ResetZoom()
    {
        m_isZooming = false;
    }

    public void ResetFollowPolicy()
    {
        m_policy = new NormalFollow(this);
    }
    #endregion

    #region Static controls
    public static void Shake(eShakeType type)
    {
        switch (type)
        {
            case eShakeType.SHAKE_REVIVE:
                Shake(0.5f, 0.1f);
                break;
            case eShakeType.SHAKE_TYPE_HIT_THE_WALL:
                Shake(0.3f, 0.2f);
                break;
        }
    }

    /// <summary>
    /// Shakes for time seconds by up to range units; a long time shakes until ResetShake.
    /// </summary>
    public static void Shake(float time, float range)
    {
        Shake(time, range, 0);
    }

    /// <summary>
    /// Like Shake(time, range), on one axis: 0 both, 1 horizontal, 2 vertical.
    /// </summary>
    public static void Shake(int time, float range, int axis)
    {
        Shake((float)time, range, axis);
    }

    private static void Shake(float time, float range, int axis)
    {
        CameraFollow follow = Current;
        if (follow != null)
        {
            follow.m_shakeTime = time;
            follow.m_shakeRange = range;
            follow.m_shakeAxis = axis;
        }
    }

    /// <summary>
    /// Back to the camera's first size.
    /// </summary>
    public static void ZoomIn()
    {
        CameraFollow follow = Current;
        if (follow != null)
        {
            ZoomIn(follow.m_initOrthographicSize, DEFAULT_ZOOM_SMOOTH_TIME);
        }
    }

    public static void ZoomIn(float size, float smoothTime)
    {
        ZoomTo(size, smoothTime);
    }

    public static void ZoomOut(float size, float smoothTime)
    {
        ZoomTo(size, smoothTime);
    }

    private static void ZoomTo(float size, float smoothTime)
    {
        CameraFollow follow = Current;
        if (follow != null)
        {
            follow.m_zoomSize = size;
            follow.m_zoomSmoothTime = smoothTime;
            follow.m_isZooming = true;
        }
    }

    public static void SetOffset(float x, float y, float smoothTime)
    {
        SetOffset(x, y, smoothTime, smoothTime);
    }

    public static void SetOffset(float x, float y, float smoothXTime, float smoothYTime)
    {
        CameraFollow follow = Current;
        if (follow != null)
        {
            // An infinite smooth time leaves that axis's offset where it is.
            follow.m_targetOffset = new Vector2(x, y);
            follow.m_offsetSmoothX = smoothXTime;
            follow.m_offsetSmoothY = smoothYTime;
        }
    }

    public static void AccelerateFollow(float lead, Vector2 direction)
    {
        CameraFollow follow = Current;
        if (follow != null)
        {
            follow.m_policy = new AcceleratedFollow(follow, lead, direction);
        }
    }

    public static void DeleteAccelerateFollow()
    {
        CameraFollow follow = Current;
        if (follow != null)
        {
            follow.ResetFollowPolicy();
        }
    }
    #endregion
}
