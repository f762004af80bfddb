/*
 * Carries a player across the level while sweeping a laser. When a Player-tagged CharacterBase
 * touches it, that character becomes the driver and the move starts. Update then drives this
 * object right at m_speed, pins the driver to it, and rotates m_laser between 0 and m_maxAngle
 * degrees. The move stops when the driver dies or EndMove is called.
 */
using UnityEngine;

public class LaserVehicle : MonoBehaviour
{
	public Transform m_laser;	// 해당 레이저 몸체.
    public float m_speed = 6;
    public float m_interval = 0.3f;
    public float m_maxAngle = 90;
    public float m_angularVelocity = 10;    // 회전속도
    protected bool m_ableShoot = true;
    protected int m_rotateDirection = -1;

	protected bool m_switch = false;
    protected CharacterBase m_driver = null;
	
    #region MonoBehaviour

	void Start () {
        if (m_laser == null)
        {
			Debug.LogError("Laser is miss");
        }
	}
	
	void Update () {
        // Nothing moves until a collision has set m_driver and m_switch is on.
        if (m_switch && m_driver != null)
        {
            // 해당 객체 전진.
            transform.Translate(Vector3.right * m_speed * Time.deltaTime);
			
            // 탑승객 체크
            if (!m_driver.IsDead())
			{
                m_driver.transform.position = this.transform.position;
			}
			else
			{
				EndMove();
			}

            // 레이저 회전
            float rotZ = m_laser.eulerAngles.z;
            if (rotZ > 180f) rotZ -= 360f;
            // With a positive direction the laser turns until it reaches m_maxAngle; with a
            // negative one it turns back until it reaches 0.
            if (m_rotateDirection > 0 && rotZ < m_maxAngle)
                m_laser.Rotate(Vector3.forward, m_angularVelocity * Time.deltaTime * m_rotateDirection);
            if (m_rotateDirection < 0 && rotZ > 0f)
                m_laser.Rotate(Vector3.forward, m_angularVelocity * Time.deltaTime * m_rotateDirection);
        }
	}
	#endregion

	public void StartMove()
	{
		m_switch = true;
	}


	void OnCollisionEnter2D(Collision2D other)
	{
		if(other.gameObject.CompareTag("Player"))
		{
			var player = other.gameObject.GetComponent<CharacterBase>();
			if (player)
			{
                // The rider's body is made non-kinematic and stopped before being carried; Update
                // then sets its position each frame.
                player.GetComponent<Rigidbody2D>().isKinematic = false;
                player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                m_driver = other.gameObject.GetComponent<CharacterBase>();
                StartMove();
            }	
		}
	}

    #region Bullet & ClearMove
    
    private void CanShoot()
    {
        m_ableShoot = true;
    }

    public void ReverseShoot()
    {
        // The direction flips only while moving, so the sweep direction can't be changed before
        // the ride starts.
        if (m_switch)
            m_rotateDirection *= -1;
    }
	
	public void EndMove()
	{
		m_switch = false;
		
	}
	
    #endregion


	
	// get
    public bool IsStart()
    {
        return m_switch;
    }

    public void DestroyAll()
    {
        Destroy(this.gameObject);
    }

}
