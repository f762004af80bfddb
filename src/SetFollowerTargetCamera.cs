/*
 * Sets the Target of the Follower on this object to the main camera once the camera reaches this
 * object's x, then clears the target when the object's local x reaches m_maxFollowedX. Start
 * records the starting local position and the Follower. Reset clears the target, puts the object
 * back and rearms the trigger.
 */
using UnityEngine;

public class SetFollowerTargetCamera : MonoBehaviour, Resettable
{
    private Follower m_follower;
    private bool m_isTriggered;

    [SerializeField]
    private float m_maxFollowedX;

    private Vector2 m_initPos;


    public void Reset()
    {
        if (m_follower)
        {
            m_follower.Target = null;
        }
        transform.localPosition = m_initPos;
        m_isTriggered = false;
    }

    void Start()
    {
        m_initPos = transform.localPosition;
        m_follower = GetComponent<Follower>();
    }

    void Update()
    {
        if (m_follower)
        {
            if (m_isTriggered)
            {
                if (m_follower.Target)
                {
                    // Once cleared, the target is not set again until Reset, because m_isTriggered
                    // stays true.
                    if (this.transform.localPosition.x >= m_maxFollowedX)
                    {
                        m_follower.Target = null;
                    }
                }
            }
            else
            {
                Camera cameraMain = Camera.main; 
                if (cameraMain != null)
                {
                    if (cameraMain.transform.position.x >= transform.position.x)
                    {
                        m_follower.Target = cameraMain.transform;
                        m_isTriggered = true;
                    }
                }
            }
        }
    }
}
