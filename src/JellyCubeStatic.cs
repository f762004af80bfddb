using UnityEngine;


/// <summary>
/// Simpler two-jelly blocker with no kill handling; only the gap can be set.
/// </summary>
public class JellyCubeStatic : MonoBehaviour
{
    //
    // <sumamry>
    // Jelly Cube Static.
    // <sumamry>


    [SerializeField] Transform m_up;                    //Up jelly object
    [SerializeField] Transform m_down;                  //Down jelly object
    float m_radiusMoving;                                 //Moving range

    // Update is called once per frame
    void Update()
    {


    }

    //
    // <summary>
    // Public methods
    // <summary>

    public void SetDistanceSpace(float distance)
    {
        // Half the distance goes to each side, the same rule JellyCube uses.
        float step = distance / 2f;
        Vector3 pos = m_up.position;
        pos.y += step;
        m_up.position = pos;

        pos = m_down.position;
        pos.y -= step;
        m_down.position = pos;
    }

    public void SetMoveRadius(float radius)
    {

    }
}
