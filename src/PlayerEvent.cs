/*
 * Whenever an object tagged Player collides with this object or enters its trigger, sends
 * PlayerEventMgr a new PlayerEventParam carrying the configured pe and EventParam.
 */
using UnityEngine;


public class PlayerEvent : MonoBehaviour {

    [SerializeField]
    public RoDPlayerEvent pe;

    /// <summary>
    /// Copied into paramN of every event sent.
    /// </summary>
    [SerializeField]
    public int EventParam = 0;

    // Use this for initialization
    void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Handles solid collisions; the trigger handler below sends the same event.
    /// </summary>
    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            PlayerEventParam eventParam;
            eventParam = new PlayerEventParam();
            eventParam.pe = pe;
            eventParam.paramN = EventParam;
            Singleton<PlayerEventMgr>.Instance().SendEvent(eventParam);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            PlayerEventParam eventParam;
            eventParam = new PlayerEventParam();
            eventParam.pe = pe;
            eventParam.paramN = EventParam;
            Singleton<PlayerEventMgr>.Instance().SendEvent(eventParam);
        }
    }
}
