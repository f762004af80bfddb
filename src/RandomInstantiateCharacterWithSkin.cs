/*
 * On Awake, picks one character and skin pair at random, clones the character under this
 * transform, and applies the skin. The clone's collider tag is cleared.
 */
using UnityEngine;


public class RandomInstantiateCharacterWithSkin : MonoBehaviour
{
	[SerializeField] private CharacterAndSkin[] m_characters;

	private void Awake()
	{
		if (m_characters == null)
		{
			return;
		}
		int amount = m_characters.Length;
		if (amount < 1)
		{
			return;
		}
		// The integer Random.Range excludes its maximum, so any index from 0 to amount minus 1 can
		// be chosen.
		CharacterAndSkin characterAndSkin = m_characters[Random.Range(0, amount)];
		if (characterAndSkin.m_character == null)
		{
			return;
		}
		GameObject clone = Instantiate(characterAndSkin.m_character.gameObject);
		if (clone == null)
		{
			return;
		}
		// Uses the number of entries, not the chosen index. For example, "Hero(Clone)" with 5
		// entries becomes "Hero_5".
		clone.name = clone.name.Replace("(Clone)", "_" + amount);
		clone.transform.SetParentE(transform);
		CharacterBase cb = clone.GetComponent<CharacterBase>();
		if (cb != null)
		{
			// Clearing the tag stops tag checks such as CompareTag("Player") from matching this
			// copy.
			cb.CCollider.tag = "Untagged";
			cb.RefreshSkin(characterAndSkin.m_skin);
		}
		
	}

	[System.Serializable]
	private struct CharacterAndSkin
	{
		public CharacterBase m_character;
		[Range(0, 4)] public int m_skin;
	}
}
