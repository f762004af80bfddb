/*
 * Upgrades coins passed to OnTriggerCall: a coin ranked below m_coinType is replaced by that type
 * with probability m_ratio, an effect and an optional sound play at it, and a mission event is
 * raised.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
public class SkillImproveCoin : MonoBehaviour
{	
	public float m_ratio = 0.2f;
	[SerializeField]
	private GameObject m_vfxImproveCoin;
	[SerializeField]
	private AudioClip m_audioImproveCoin;
	[SerializeField]
	private Coin.Type m_coinType = Coin.Type.SliverCoin;
	
	public void ImproveCoin(float probability, ref int typeIndex)
	{
	}

	public void OnTriggerCall(Collider2D coinCollider)
	{
		if (coinCollider.CompareTag("Coin")) {
			Coin coin = coinCollider.GetComponent<Coin>();
			// Compares enum order, so only coins ranked below the target type are upgraded.
			if (coin && m_coinType > coin.CoinType) {
				float prob = UnityEngine.Random.Range (0.0f, 1.0f);
				// A strict comparison, so 0.2 gives roughly a one-in-five chance.
				if (prob < m_ratio) {
					// The coin type is passed by its enum name.
					coin.ReplaceCoin (m_coinType.ToString ());
					GameObject ICVFX = GameObject.Instantiate (m_vfxImproveCoin) as GameObject;
					if (ICVFX != null) {
						ICVFX.transform.position = coin.transform.position;
						Destroy (ICVFX, 0.6f);
						if (m_audioImproveCoin) {
							SingletonBehaviour<AudioManager>.Instance ().Play (m_audioImproveCoin, ICVFX.transform);
						}
					}
					MissionManager.OnEvent (MissionEvent.TriggerSkill, 1);
				}
			}
		}
	}
}
