/*
 * Colours this checkpoint's sprite red on start, then turns it green and plays checkPointSound
 * when a Player-tagged collider enters.
 */
using UnityEngine;

public class Flag : MonoBehaviour
{
	public AudioClip	checkPointSound;

	// Use this for initialization
	void Start()
	{
		this.gameObject.GetComponent<SpriteRenderer>().material.color = Color.red;
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}
	
	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.gameObject.CompareTag("Player"))
		{
			// Going through material rather than sharedMaterial tints only this flag's own
			// material instance.
			this.gameObject.GetComponent<SpriteRenderer>().material.color = Color.green;
			
			this.GetComponent<AudioSource> ().clip = this.checkPointSound;
			this.GetComponent<AudioSource> ().Play ();
		}

	}
}
