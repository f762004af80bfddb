/*
 * When OnDie is called, asks the character manager, if one exists, to grant a free regeneration.
 */
using UnityEngine;

public class SkillFreeRegen : MonoBehaviour
{
	public void OnDie () {
		CharacterManager cmanager = Helper.GetCharacterManager();
		if (cmanager != null) {
			cmanager.SetFreeRegen();
		}
	}
}
