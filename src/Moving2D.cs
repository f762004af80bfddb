/*
 * Moves an object inside rectangular local bounds at a constant velocity, bouncing off the edges
 * and notifying listeners at each bounce. Start records the starting local position and speed,
 * which Reset restores while also stopping motion. Start also collects the Moving2DMessageListener
 * components on this object's parents and children into one list without duplicates. Each frame
 * the next position is folded back into the ranges with MinMax.PingPong, and any axis that crossed
 * its range has its speed reversed.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class Moving2D : Moving, Resettable {
    [SerializeField]    private MinMax      m_rangeX;
    [SerializeField]    private MinMax      m_rangeY;
    [SerializeField]    private Vector2     m_speed;

    private Vector2     m_initLocalPos;
    private Vector2     m_initSpeed;

    List<Moving2DMessageListener> listeners;
    Moving2DMessageListener[] parentListeners;
    Moving2DMessageListener[] childrenListeners;

    #region accessor

    public MinMax RangeX {
        get { 
            return m_rangeX;
        }
        set { 
            m_rangeX = value;
        }
    }

    public MinMax RangeY {
        get { 
            return m_rangeY;
        }
        set { 
            m_rangeY = value;
        }
    }

    public Vector2 Speed {
        get { 
            return m_speed;
        }
        set { 
            m_speed = value;
        }
    }

    #endregion

    void Start() {
        m_initLocalPos = transform.localPosition;
        m_initSpeed = m_speed;

        // Both lookups include this object's own components, so a listener here appears in both
        // arrays. Distinct removes that duplicate.
        this.parentListeners = GetComponentsInParent<Moving2DMessageListener>();
        this.childrenListeners = GetComponentsInChildren<Moving2DMessageListener>();

        listeners = new List<Moving2DMessageListener>();
        listeners.AddRange(parentListeners);
        listeners.AddRange(childrenListeners);
        listeners = listeners.Distinct().ToList();
    }

    /// <summary>
    /// The initial values are captured in Start, so calling Reset before Start restores default
    /// zero values.
    /// </summary>
    public void Reset() {
        m_speed = m_initSpeed;
        transform.localPosition = m_initLocalPos;
        IsMoving = false;
    }

    #region API

    public void SetRangeX(MinMax givenRangeX) {
        m_rangeX = givenRangeX;
    }

    public void SetRangeY(MinMax givenRangeY) {
        m_rangeY = givenRangeY;
    }

    public void SetSpeed(Vector2 givenSpeed) {
        m_speed = givenSpeed;
    }

    #endregion

    void Update() {
        if (!IsMoving) {
            return;
        }
        Vector3 pos = transform.localPosition;
        pos.x += m_speed.x  * Time.deltaTime;
        pos.y += m_speed.y  * Time.deltaTime;
        // With range 0 to 10, moving from 9.5 by +1 gives 10.5, which is stored as 9.5. The speed
        // flip below then carries the object back to the left.
        transform.localPosition = new Vector3(m_rangeX.PingPong(pos.x), m_rangeY.PingPong(pos.y), pos.z);

        // Tests the unfolded pos, not the stored position. Crossing both axes in one frame sends
        // two notifications.
        if (pos.x > m_rangeX.Max || pos.x < m_rangeX.Min) {
            m_speed.x *= -1;
            SendMessage();
        }
        if (pos.y > m_rangeY.Max || pos.y < m_rangeY.Min) {
            m_speed.y *= -1;
            SendMessage();
        }
    }

    void  SendMessage() {
        // Only listeners found at Start are notified, and each receives this GameObject as the
        // sender.
        for (int i = 0; i < listeners.Count; ++i) {
            Moving2DMessageListener listener = listeners[i];

            listener.OnMovingToPingPongPoint(gameObject);
        }
    }
}
