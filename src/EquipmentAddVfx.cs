/*
 * Plays an attach or detach effect on the player character, each destroyed after 1 s, along with
 * an optional one-shot sound.
 */
using UnityEngine;

[RequireComponent (typeof (AudioSource))]

public class EquipmentAddVfx : MonoBehaviour
{
	public GameObject	m_vfxAttachPrefab = null;
	public GameObject	m_vfxDetachPrefab = null;
	
	public AudioClip	m_soundAttach;
	public AudioClip	m_soundDetach;

	AudioSource       	m_audio;

	Transform			m_host;

	void	Awake ()
	{
		if (m_vfxAttachPrefab == null)
		{
			Debug.LogError ("attach vfx is miss!");	
		}

		if (m_vfxDetachPrefab == null)
		{
			Debug.LogError ("detach vfx is miss!");	
		}
	}

	/// <summary>
	/// Looks up the AudioSource and the character's transform lazily, on the first PlayAttachVfx
	/// call.
	/// </summary>
	void	Init ()
	{
		m_audio = GetComponent <AudioSource>();
		
		m_host = Helper.GetGameController().GetCharacter().transform;
	}
	
	public	void	PlayAttachVfx ()
	{
		if (m_audio == null)
		{
			Init ();	
		}

		GameObject	go = Instantiate (m_vfxAttachPrefab);
	
		if (go && m_host)
		{
			go.transform.SetParent (m_host);
			go.transform.localPosition = Vector3.zero;
			Destroy (go, 1.0f);
		}

		if (m_soundAttach && m_audio)
		{
			m_audio.PlayOneShot (m_soundAttach);
		}
	}

	/// <summary>
	/// Uses m_host and m_audio as set by Init, which only PlayAttachVfx calls.
	/// </summary>
	public	void	PlayDetachVfx ()
	{
		GameObject	go = Instantiate (m_vfxDetachPrefab);
		
		if (go && m_host)
		{
			go.transform.SetParent (m_host);
			go.transform.localPosition = Vector3.zero;
			Destroy (go, 1.0f);
		}

		if (m_soundDetach && m_audio)
		{
			m_audio.PlayOneShot (m_soundDetach);
		}
	}
}
