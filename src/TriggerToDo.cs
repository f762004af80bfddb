using UnityEngine;

/// <summary>
/// Base class for trigger actions. Subclasses implement OnTriggerToDo, which runs on every contact
/// whose tag is in m_targetTags.
/// </summary>
public abstract class TriggerToDo : MonoBehaviour
{
    // setting by each instance -> exactly do someting by trigger
    public delegate void DoAction(GameObject target);
    public DoAction Action;

    private bool m_isTrigged = false;

    [SerializeField]
    private string[] m_targetTags = new string[] { "Player", "Untagged" };

    public abstract void OnTriggerToDo(GameObject gObject);

    public void Reset()
    {
        m_isTrigged = false;
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        Check(collider.gameObject);
    }
    void OnCollisionEnter2D(Collision2D coll)
    {
        Check(coll.gameObject);
    }

    /// <summary>
    /// The first matching tag runs the action once per contact. m_isTrigged is set, but this check
    /// never reads it.
    /// </summary>
    void Check( GameObject gObject )
    {
		if( gObject == null )
			return;

        for ( int i = 0; i < m_targetTags.Length; ++i )
        {
            if ( gObject.CompareTag( m_targetTags[ i ] ) )
            {
                m_isTrigged = true;

                OnTriggerToDo( gObject );

                break;
            }
        }
    }
}
