/*
 * A trigger zone that points whichever god-mode skill is active on the entering player in this
 * zone's direction. It checks both SkillGodMode and GodModeBase, so either kind is steered.
 */
using UnityEngine;

public class GodModeDirection : MonoBehaviour {

	[SerializeField]
	protected Vector3 m_direction = Vector3.right;

	// Use this for initialization
	void Start () 
	{
	}

	void OnTriggerEnter2D(Collider2D collider) 
	{
		if (collider.gameObject.CompareTag("Player")) {
			CharacterBase character = collider.gameObject.GetComponentInParent<CharacterBase> ();
			SkillGodMode godMode = character.GetComponent<SkillGodMode> ();
			if (godMode && godMode.IsGod) {
				godMode.SetDirection (m_direction);
			}
			GodModeBase newGodMode = character.GetComponent<GodModeBase> ();
			if (newGodMode && newGodMode.IsGod()) {
				newGodMode.SetDirection (m_direction);
			}
		}
	}
}
