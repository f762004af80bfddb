/*
 * Fills a title and a content text label with text and a font size, blanking both at size 20 on
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMessage : MonoBehaviour
{
	[SerializeField]
	private Text m_textTitle;

	[SerializeField]
	private Text m_textContent;

	void Awake()
	{
		SetTitle (string.Empty, 20);
		SetContent (string.Empty, 20);
	}

	public void SetTitle (string title, int fontSize = 20)
	{
		// An unassigned label is silently skipped.
		if (m_textTitle)
		{
			m_textTitle.text = title;
			m_textTitle.fontSize = fontSize;
		}
	}

	public void SetContent (string content, int fontSize = 20)
	{
		if (m_textContent)
		{
			m_textContent.text = content;
			m_textContent.fontSize = fontSize;
		}
	}
}
