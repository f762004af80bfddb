/*
 * Shows queued messages one at a time: ShowWithInfo enqueues a message and starts the StartAnim
 * coroutine if none is running, which plays the Reset animation for each message 1.5 seconds
 * apart; disabling the component clears the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMissionCompleteHint : MonoBehaviour 
{
	[SerializeField]
	private Text m_missionText;

	[SerializeField]
	private Animator m_anim;

	private Queue<string> m_msgQueue;
	private bool m_isOnAnim;

	void Awake()
	{
		m_msgQueue = new Queue<string>();
		m_isOnAnim = false;
	}

	void OnDisable()
	{
		m_msgQueue.Clear ();
		StopCoroutine ("StartAnim");
		m_isOnAnim = false;
	}
	
	public void ShowWithInfo (string msg)
	{
		m_msgQueue.Enqueue (msg);
		// The flag stops a second coroutine from starting while one is still draining the queue.
		if (!m_isOnAnim)
		{
			StartCoroutine ("StartAnim");
		}
	}

	IEnumerator StartAnim ()
	{
		float time = 1.5f;
		string animName = "Reset";
		m_isOnAnim = true;
		while (m_msgQueue.Count > 0)
		{
			string msg = m_msgQueue.Dequeue ();
			m_missionText.text = msg;
			m_anim.Play (animName);
			yield return new WaitForSeconds(time);
		}

		m_isOnAnim = false;
	}
}
