/*
 * Keeps a looping Spine animation on track 0 in step with the parent room's difficulty, choosing
 * one of three animation names set in the inspector.
 */
using UnityEngine;
using UnityEngine;

public class SpineAniViaDifficulty : MonoBehaviour 
{
	private RoomBase m_room = null;
	private SkeletonAnimation m_skelectonAni = null; 
	
	[SerializeField]
	private string m_aniNameEasy = "";
	[SerializeField]
	private string m_aniNameMedium = "";
	[SerializeField]
	private string m_aniNameHard = "";
	
	private eDifficulty m_current = eDifficulty.EASY;
	// Use this for initialization
	void Start () 
	{
		m_skelectonAni = GetComponent<SkeletonAnimation>();
		m_room = GetComponentInParent<RoomBase>();
		
		m_current = eDifficulty.EASY;
		
		// Plays the easy animation at start; Update swaps it only when the room reports a
		// different difficulty.
		UpdateAni();
	}
	
	private void UpdateAni()
	{
		if(m_room == null || m_skelectonAni == null)	return ;
		
		switch(m_current)
		{
			case eDifficulty.EASY:
				m_skelectonAni.state.SetAnimation(0, m_aniNameEasy, true);
				break;
			case eDifficulty.MEDIUM:
				m_skelectonAni.state.SetAnimation(0, m_aniNameMedium, true);
				break;
			case eDifficulty.HARD:
				m_skelectonAni.state.SetAnimation(0, m_aniNameHard, true);
				break;
			// Any other difficulty value leaves the current animation playing.
			default:
				break;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(m_room && m_skelectonAni)
		{
			eDifficulty difficulty = m_room.GetDifficulty();
			// Comparing against the cached value avoids restarting the animation every frame.
			if(difficulty != m_current)
			{
				m_current = difficulty;
				UpdateAni();
			}
		}
	}
}
