using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One character cell of the character screen (UICharacters): icon, name and lock and resting
/// marks. Clicking it selects it on the screen.
/// </summary>
public class CellCharacter : MonoBehaviour {

	public Image		m_icon;
	public Text			m_nameLab;
	public GameObject	m_lockMark;
	public GameObject	m_cooldownMark;

	const string TEXT_UNKNOWN_SHORT = "???";

	CharacterManager.CharacterInfo m_info;

	public int GetChaID() {
		return m_info != null ? m_info.m_index : -1;
	}

	public int Index() {
		return GetChaID();
	}

	public void Init(CharacterManager.CharacterInfo info) {
		m_info = info;
		Refresh();
	}

	/// <summary>
	/// Redraws from the stored info; a locked character shows "???" and its lock mark.
	/// </summary>
	public void Refresh() {
		if (m_info == null)
			return;

		if (m_nameLab != null)
			m_nameLab.text = m_info.m_isUnlocked ? m_info.GetCharName() : TEXT_UNKNOWN_SHORT;
		if (m_lockMark != null)
			m_lockMark.SetActive(!m_info.m_isUnlocked);
		if (m_cooldownMark != null)
			m_cooldownMark.SetActive(m_info.m_isUnlocked && m_info.IsColdDown());
		if (m_icon != null)
			m_icon.overrideSprite = Resources.Load(m_info.m_uiTexture, typeof(Sprite)) as Sprite;
	}

	public void OnClickBtnCharacter() {
		UICharacters screen = GetComponentInParent<UICharacters>();
		if (screen != null)
			screen.Click(this);
	}
}
