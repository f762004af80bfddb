using UnityEngine;

/// <summary>
/// Moves the hub camera between the main room, the view above it (Move) and the room gallery
/// below it (MoveToRoomGallery), and back (MoveBack). While the camera is away from the main room
/// the CameraFollow on it is switched off, so it does not pull the camera back.
/// </summary>
public class CameraMove : MonoBehaviour
{
    private enum eLocation
    {
        MainRoom,
        Up,
        RoomGallery,
    }

    // Where the views are, relative to the main-room position.
    [SerializeField] private Vector3 m_upOffset = new Vector3(0f, 10f, 0f);
    [SerializeField] private Vector3 m_roomGalleryOffset = Vector3.zero;
    [SerializeField] private float m_moveTime = 0.5f;

    public event System.Action OnCameraMoveUp;
    public event System.Action OnCameraMoveDown;
    public event System.Action OnCameraMoveBack;

    private eLocation m_location = eLocation.MainRoom;
    private Vector3 m_mainRoomPos;
    private Vector3 m_fromPos;
    private Vector3 m_toPos;
    private float m_timer = 0f;
    private bool m_isTransitioning = false;
    private bool m_followWasEnabled = false;

    public bool IsAtMainRoom()
    {
        return m_location == eLocation.MainRoom && !m_isTransitioning;
    }

    public bool IsAtRoomGallery()
    {
        return m_location == eLocation.RoomGallery;
    }

    public bool IsTransitioning()
    {
        return m_isTransitioning;
    }

    public void Move()
    {
        if (m_location != eLocation.MainRoom || m_isTransitioning)
            return;

        Leave(eLocation.Up, m_upOffset);
        if (OnCameraMoveUp != null)
            OnCameraMoveUp();
    }

    public void MoveToRoomGallery()
    {
        if (m_location == eLocation.RoomGallery)
            return;

        Leave(eLocation.RoomGallery, m_roomGalleryOffset);
        if (OnCameraMoveDown != null)
            OnCameraMoveDown();
    }

    /// <summary>
    /// Back to the main room; OnCameraMoveBack is raised when the camera arrives.
    /// </summary>
    public void MoveBack()
    {
        if (m_location == eLocation.MainRoom)
            return;

        m_location = eLocation.MainRoom;
        StartTransition(m_mainRoomPos);
    }

    private void Leave(eLocation location, Vector3 offset)
    {
        if (m_location == eLocation.MainRoom)
        {
            m_mainRoomPos = m_isTransitioning ? m_toPos : transform.position;
            CameraFollow follow = GetComponent<CameraFollow>();
            m_followWasEnabled = follow != null && follow.enabled;
            if (follow != null)
                follow.enabled = false;
        }
        m_location = location;
        StartTransition(m_mainRoomPos + offset);
    }

    private void StartTransition(Vector3 to)
    {
        m_fromPos = transform.position;
        m_toPos = to;
        m_timer = 0f;
        m_isTransitioning = true;
    }

    void LateUpdate()
    {
        if (!m_isTransitioning)
            return;

        m_timer += Time.unscaledDeltaTime;
        float t = m_moveTime > 0f ? Mathf.Clamp01(m_timer / m_moveTime) : 1f;
        // Eased in and out.
        transform.position = Vector3.Lerp(m_fromPos, m_toPos, t * t * (3f - 2f * t));
        if (t < 1f)
            return;

        m_isTransitioning = false;
        if (m_location == eLocation.MainRoom)
        {
            CameraFollow follow = GetComponent<CameraFollow>();
            if (follow != null && m_followWasEnabled)
                follow.enabled = true;
            if (OnCameraMoveBack != null)
                OnCameraMoveBack();
        }
    }
}
