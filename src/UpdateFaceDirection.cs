using UnityEngine;

/// <summary>
/// Keeps the facing side in step with the object's horizontal movement and tells listeners
/// (OnChangeDirection, with true for left) each time it turns.
/// </summary>
public class UpdateFaceDirection : MonoBehaviour
{
    public delegate void ChangeDirectionHandler(bool isFaceLeft);
    public event ChangeDirectionHandler OnChangeDirection;

    [SerializeField] private bool m_isFaceLeft = true;
    /// <summary>
    /// Movement smaller than this per frame does not turn the object.
    /// </summary>
    [SerializeField] private float m_minDeltaX = 0.001f;
    /// <summary>
    /// A larger step in one frame is a placement (teleport), not movement, and turns nothing.
    /// </summary>
    [SerializeField] private float m_maxDeltaX = 1f;

    private float m_lastX;

    public bool IsFaceLeft { get { return m_isFaceLeft; } }

    void Start()
    {
        m_lastX = transform.position.x;
    }

    void LateUpdate()
    {
        float deltaX = transform.position.x - m_lastX;
        m_lastX = transform.position.x;
        if (Mathf.Abs(deltaX) > m_maxDeltaX)
        {
            return;
        }
        if ((deltaX < -m_minDeltaX && !m_isFaceLeft) || (deltaX > m_minDeltaX && m_isFaceLeft))
        {
            ChangeDirection();
        }
    }

    public void ChangeDirection()
    {
        m_isFaceLeft = !m_isFaceLeft;
        if (OnChangeDirection != null)
        {
            OnChangeDirection(m_isFaceLeft);
        }
    }
}
