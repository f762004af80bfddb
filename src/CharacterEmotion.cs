/*
 * Loads an emotion sprite for a character, falling back to the active room's icon when the
 * character has none. It then fades the object out and destroys it after a timed delay.
 */
using UnityEngine;

public class CharacterEmotion : MonoBehaviour 
{

	[SerializeField]
	private FadeInOut m_fadeInOut;

	public SpriteRenderer			m_emotion;
	public float					m_destroyTimer = 1;
	// Use this for initialization
	public void Init(int CharacterID) 
	{
		if ( m_fadeInOut == null )
		{
			Debug.LogError("Component FadeInOut is miss!!");
		}

		if (m_emotion)
		{
			CharacterManager.CharacterInfo info = Singleton<CharacterManager>.Instance().GetCharacterInfo(CharacterID);
			// An empty icon path counts as missing, so the room's icon is used instead.
			if (info != null && info.m_emotionIcon != string.Empty)
			{
				m_emotion.sprite = Resources.Load(info.m_emotionIcon, typeof(Sprite)) as Sprite;
			}
			else
			{
				int roomID	= Helper.GetGameController().GetActiveRoom().GetRoomID();
				RoomManager.RoomInfo roomInfo = Helper.GetRoomManager().GetRoomInfo(roomID);
				if (roomInfo != null)
				{
					m_emotion.sprite = Resources.Load(roomInfo.m_emotionIcon, typeof(Sprite)) as Sprite;
				}
			}
		}
		// The delay covers the fade-in plus the display time; e.g. a 1 s timer and a 0.5 s fade-in
		// call DestroySelf after 1.5 s.
		Invoke("DestroySelf", m_destroyTimer + m_fadeInOut.m_fadeInTime);
	}

	public void DestroySelf()
	{
		m_fadeInOut.Hide();
		// Destruction waits for the fade-out time, so Hide has that long to fade the object.
		Destroy(gameObject, m_fadeInOut.m_fadeOutTime);
	}
}
