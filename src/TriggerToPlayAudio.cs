/*
 * Plays the configured clip through this object's AudioSource on every trigger or collision
 * contact, whatever touched it.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class TriggerToPlayAudio : MonoBehaviour {

    [SerializeField]
    private AudioClip audioToPlay;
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
        // Play restarts the source, so rapid contacts restart the clip from its beginning.
        AudioSource source = gameObject.GetComponent<AudioSource>();
        source.clip = audioToPlay;
        source.Play();
    }
}
