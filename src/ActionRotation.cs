using UnityEngine;

/// <summary>
/// Spins the object by EulerAnglesSpeed degrees per second.
/// </summary>
public class ActionRotation : Moving
{
    [SerializeField] private Vector3 m_eulerAnglesSpeed;

    public Vector3 EulerAnglesSpeed { set { m_eulerAnglesSpeed = value; } }

    void Update()
    {
        if (IsMoving)
        {
            transform.Rotate(m_eulerAnglesSpeed * Time.deltaTime);
        }
    }
}
