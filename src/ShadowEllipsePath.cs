/*
 * Shows a trail of shadows along an ellipse while an ActionCycleZ path turns, then hides them in
 * the same order. SetPath must come before BeginRun, which records the path's current angle. Each
 * Update compares how far the path has turned against multiples of a fixed step, and ShowAShadow
 * handles one step per call. IsOver returns true once the hide pass has ended the run.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShadowEllipsePath : MonoBehaviour
{
    /// <summary>
    /// The step between shadows in radians, a quarter of pi (45 degrees).
    /// </summary>
    private float m_radianInterval = 0.7853982f;

    private bool m_firstShowStay;	//原點產生的那個是否要停著

    private ActionCycleZ m_path;
    private int m_indexCounter;
    private float m_radianOriginal;

    private bool m_begin;
    private bool m_showShadow;

    [SerializeField]
    private List<GameObject> m_shadows = new List<GameObject>();

    public void SetEulerAnglesSpeed(Vector3 speed)
    {
        int i = 0;
        for(; i < m_shadows.Count; i++)
        {
            ActionRotation ar = m_shadows[i].GetComponent<ActionRotation>();
            if(ar)
            {
                ar.EulerAnglesSpeed = speed;
            }   
        }
    }

    public void BeginRun()
    {
        // An empty list returns here, which also keeps the modulo in ShowAShadow from dividing by
        // zero.
        if (m_shadows.Count == 0)
        {
            return;
        }
        
        m_begin = true;
        m_showShadow = true;
		m_radianOriginal = m_path.RadianCurrent;
        m_indexCounter = 0;
    }

    public bool IsOver()
    {
        return !m_begin;
    }

    public void SetPath(ActionCycleZ path)
    {
        m_path = path;
    }

    public void Init()
    {
        //Allsetactive false	先減產生的
		for (int i = 0; i < m_shadows.Count; i++)
        {
            m_shadows[i].SetActive(false);
        }
    }

	void Update()
    {
        if (m_path && m_begin)
        {
            UpdateShadow();
        }
	}

    void UpdateShadow()
    {
        // Recurses while the path has already turned past the next step, so a fast turn can emit
        // several steps in one frame. Step 0 needs no turn and fires on the first Update.
        float targetRadian = m_radianInterval * m_indexCounter;

        float deltaRadian = Mathf.Abs(m_path.RadianCurrent - m_radianOriginal);

        if (deltaRadian >= targetRadian)
        {
            ShowAShadow();
            UpdateShadow();
        }
    }

    void ShowAShadow()
    {
        // Steps run from 0 to twice the count. With four shadows, steps 0 to 3 show shadows at 0,
        // 45, 90 and 135 degrees from the start, steps 4 to 7 hide them in order, and step 8 hides
        // the first again and ends the run.
        if (m_indexCounter == m_shadows.Count * 2)
        {
            m_begin = false;
        }

        int shadowIndex = m_indexCounter % m_shadows.Count;

        m_shadows[shadowIndex].SetActive(m_showShadow);

        if (m_showShadow)
        {
            // The sign of SpeedEuler decides which way around the ellipse the shadows are laid
            // out.
            float targetRadian = m_path.RadianInit + m_radianOriginal + shadowIndex * m_radianInterval * (m_path.SpeedEuler > 0 ? 1 : -1);

            float pX = m_path.Radius.x * Mathf.Cos(targetRadian);
            float pY = m_path.Radius.y * Mathf.Sin(targetRadian);

            // The point uses the path's two radii and is set in the shadow's local space.
            m_shadows[shadowIndex].transform.localPosition = new Vector2(pX, pY);
        }

        m_indexCounter += 1;
        if (m_indexCounter == m_shadows.Count)
        {
            if (m_firstShowStay)
            {
                m_indexCounter += 1;
            }

            m_showShadow = false;
        }
    }
}
