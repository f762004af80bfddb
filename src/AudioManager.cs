/*
 * Plays clips by spawning a temporary GameObject with its own AudioSource, either parented to an
 * emitter transform or placed at a world point. The shorter overloads fill in defaults (no loop,
 * volume 1, pitch 1). The string overloads first load the clip from Resources under "Audios/",
 * then hand off to the two full AudioClip overloads, which do the actual work.
 */
using UnityEngine;

public class AudioManager : SingletonBehaviour<AudioManager>
{
    private static AudioClip m_defaultAudioClip = Resources.Load("ding") as AudioClip;

    public AudioManager()
    {
    }

	public bool Init()
	{
		return true;
	}

	public AudioSource Play(string audioName, Transform emitter)
	{
		return Play(audioName, emitter, false, 1f, 1f);
	}
	
	public AudioSource Play(string audioName, Transform emitter, bool loop)
	{
		return Play(audioName, emitter, loop, 1f, 1f);
	}
	
	public AudioSource Play(string audioName, Transform emitter, bool loop, float volume)
	{
		return Play(audioName, emitter, loop, volume, 1f);
	}
	
	public AudioSource Play(string audioName, Transform emitter, bool loop, float volume, float pitch)
	{
        // Resources.Load returns null for an unknown name, and the as-cast gives null for a
        // non-audio asset; either way the clip overload returns null.
        AudioClip audioClip = Resources.Load("Audios/" + audioName) as AudioClip;
		return Play(audioClip, emitter, loop, volume, pitch);
	}

	public AudioSource Play(AudioClip clip, Transform emitter)
	{
		return Play(clip, emitter, false, 1f, 1f);
	}
	
	public AudioSource Play(AudioClip clip, Transform emitter, bool loop)
	{
		return Play(clip, emitter, loop, 1f, 1f);
	}
	
	public AudioSource Play(AudioClip clip, Transform emitter, bool loop, float volume)
	{
		return Play(clip, emitter, loop, volume, 1f);
	}
	
	public AudioSource Play(AudioClip clip, Transform emitter, bool loop, float volume, float pitch)
	{
		// A null clip creates nothing and returns null, so callers must check the result.
		if (clip == null)
			return null;
		
		GameObject container = new GameObject("Audio: " + clip.name);
        // Every spawned container carries this tag, so all sound objects can be found by tag.
        container.tag = "AudioSourceGameObject";
		// Parenting makes the sound follow the emitter and be destroyed along with it; a zero
		// local position puts it at the emitter's origin.
		container.transform.parent = emitter;
		container.transform.localPosition = Vector3.zero;
		
		AudioSource source = container.AddComponent<AudioSource>();
		source.clip = clip;
		source.loop = loop;
		source.volume = volume;
		source.pitch = pitch;
		source.Play();
		
		// A one-shot removes its container after clip.length seconds. A looping source is never
		// destroyed here, so the caller must stop or destroy it through the returned AudioSource.
		if (!loop)
		{
			GameObject.Destroy(container, clip.length);
		}
		
		return source;
	}
	
	public AudioSource Play(string audioName, Vector3 point)
	{
		return Play(audioName, point, false, 1f, 1f);
	}
	
	public AudioSource Play(string audioName, Vector3 point, bool loop)
	{
		return Play(audioName, point, loop, 1f, 1f);
	}
	
	public AudioSource Play(string audioName, Vector3 point, bool loop, float volume)
	{
		return Play(audioName, point, loop, volume, 1f);
	}
	
	public AudioSource Play(string audioName, Vector3 point, bool loop, float volume, float pitch)
	{
        AudioClip audioClip = Resources.Load("Audios/" + audioName) as AudioClip;
		return Play(audioClip, point, loop, volume, pitch);
	}
	
	public AudioSource Play(AudioClip clip, Vector3 point)
	{
		return Play(clip, point, false, 1f, 1f);
	}
	
	public AudioSource Play(AudioClip clip, Vector3 point, bool loop)
	{
		return Play(clip, point, loop, 1f, 1f);
	}
	
	public AudioSource Play(AudioClip clip, Vector3 point, bool loop, float volume)
	{
		return Play(clip, point, loop, volume, 1f);
	}
	
	public AudioSource Play(AudioClip clip, Vector3 point, bool loop, float volume, float pitch)
	{
		if (clip == null)
			return null;
		
		GameObject container = new GameObject("Audio: " + clip.name);
        container.tag = "AudioSourceGameObject";
		// The container has no parent, so the sound stays at this world position.
		container.transform.position = point;
		
		AudioSource source = container.AddComponent<AudioSource>();
		source.clip = clip;
		source.loop = loop;
		source.volume = volume;
		source.pitch = pitch;
		source.Play();
		
		if (!loop)
		{
			GameObject.Destroy(container, clip.length);
		}
		
		return source;
	}

    AudioSource PlayDefaultAudioClip(Transform emitter, bool isLoop = false)
    {
        if (m_defaultAudioClip == null)
        {
            m_defaultAudioClip = Resources.Load("ding") as AudioClip;
        }

        // Unity's implicit bool on Object is false for a null or destroyed clip, so a
        // still-missing default returns null.
        if (m_defaultAudioClip)
            return Play(m_defaultAudioClip, emitter, isLoop);
        return null;
    }


    AudioSource PlayDefaultAudioClip(Vector3 pos, bool isLoop)
    {
        if (m_defaultAudioClip == null)
        {
            m_defaultAudioClip = Resources.Load("ding") as AudioClip;
        }

        if (m_defaultAudioClip)
            return Play(m_defaultAudioClip, pos, isLoop);
        return null;
    }
}
