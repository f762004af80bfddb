/*
 * Stops the assigned AudioSource on any trigger or collision contact. When no source is assigned,
 * it does nothing.
 */
using UnityEngine;

public class TriggerToStopAudio : MonoBehaviour {

    [SerializeField]
    private AudioSource m_stopAudioTarget;
        
    void OnTriggerEnter2D(Collider2D other)
    {
       Triggering(other.gameObject);
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        Triggering(other.gameObject);
    }

    void Triggering(GameObject target)
    {
        if ( m_stopAudioTarget != null )
        {
            m_stopAudioTarget.Stop();
        }
    }
}
