using System.IO;
using UnityEngine;

/// <summary>
/// The death close-up on the main camera: after ZoomInDelay the camera closes in on a point (or a
/// moving transform) at ZoomInSpeed while its size shrinks to ZoomInRatio of the size it had,
/// taking ZoomInLength seconds; ScreenshotDelay seconds after the zoom starts a snapshot is
/// taken. Times are unscaled, since deaths often run in slow motion. Reset puts the camera back.
/// </summary>
public class CameraZoom : MonoBehaviour
{
    private const string SNAPSHOT_FILE = "RoDScreenShot.png";

    public bool DoZoomIn { get; set; }
    public float ZoomInDelay { get; set; }
    public float ZoomInLength { get; set; }
    public float ZoomInRatio { get; set; }
    public float ZoomInSpeed { get; set; }
    public float ScreenshotDelay { get; set; }

    private Camera m_camera;
    private bool m_isZooming = false;
    private bool m_isZoomed = false;
    private float m_timer;
    private bool m_isShotTaken;
    private Vector3 m_targetPos;
    private Transform m_target;
    private float m_origSize;
    private Vector3 m_origPos;
    private bool m_followWasEnabled;

    private Texture2D m_snapShot;

    void Awake()
    {
        m_camera = GetComponent<Camera>();
    }

    public void ZoomIn(Vector3 pos)
    {
        m_target = null;
        m_targetPos = pos;
        StartZoom();
    }

    public void ZoomIn(Transform target)
    {
        m_target = target;
        if (target != null)
            m_targetPos = target.position;
        StartZoom();
    }

    private void StartZoom()
    {
        if (!DoZoomIn || m_camera == null)
            return;

        // The first zoom remembers the view to go back to; the follower is stopped so it does not
        // pull the camera away from the close-up.
        if (!m_isZoomed)
        {
            m_origSize = m_camera.orthographicSize;
            m_origPos = transform.position;
            CameraFollow follow = GetComponent<CameraFollow>();
            m_followWasEnabled = follow != null && follow.enabled;
            if (follow != null)
                follow.enabled = false;
            m_isZoomed = true;
        }
        m_timer = 0f;
        m_isShotTaken = false;
        m_isZooming = true;
    }

    void LateUpdate()
    {
        if (!m_isZooming)
            return;

        m_timer += Time.unscaledDeltaTime;
        if (!m_isShotTaken && ScreenshotDelay > 0f && m_timer >= ScreenshotDelay)
        {
            m_isShotTaken = true;
            Shot();
        }

        float t = m_timer - ZoomInDelay;
        if (t < 0f)
            return;

        if (m_target != null)
            m_targetPos = m_target.position;

        Vector3 pos = transform.position;
        Vector3 goal = new Vector3(m_targetPos.x, m_targetPos.y, pos.z);
        transform.position = Vector3.MoveTowards(pos, goal, ZoomInSpeed * Time.unscaledDeltaTime);

        float k = ZoomInLength > 0f ? Mathf.Clamp01(t / ZoomInLength) : 1f;
        m_camera.orthographicSize = Mathf.Lerp(m_origSize, m_origSize * ZoomInRatio, k);

        // Done once the size is reached, the camera is on a still target and the shot is taken.
        if (k >= 1f && m_target == null && transform.position == goal && (m_isShotTaken || ScreenshotDelay <= 0f))
            m_isZooming = false;
    }

    /// <summary>
    /// Ends any close-up and restores the view it started from.
    /// </summary>
    public void Reset()
    {
        m_isZooming = false;
        m_target = null;
        if (!m_isZoomed)
            return;

        m_isZoomed = false;
        if (m_camera != null)
            m_camera.orthographicSize = m_origSize;
        transform.position = m_origPos;
        CameraFollow follow = GetComponent<CameraFollow>();
        if (follow != null && m_followWasEnabled)
            follow.enabled = true;
    }

    /// <summary>
    /// Keeps a snapshot of the screen as it is now.
    /// </summary>
    public void Shot()
    {
        m_snapShot = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
        m_snapShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        m_snapShot.Apply();
    }

    /// <summary>
    /// Writes the last snapshot to persistentDataPath/RoDScreenShot.png, for sharing.
    /// </summary>
    public void SaveSnapShotToFile()
    {
        if (m_snapShot == null)
            return;

        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, SNAPSHOT_FILE), m_snapShot.EncodeToPNG());
    }
}
