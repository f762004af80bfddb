using UnityEngine;

/// <summary>
/// A coin slot in a CoinSequence. Slots without an assigned type get a coin picked by the room's
/// coin level; assigned slots always hold a coin of m_coinType.
/// </summary>
public class CoinInstantiate : MonoBehaviour
{
    public bool m_assignType = false;

    [SerializeField]
    private Coin.Type m_coinType = Coin.Type.CopperCoin;

    public void InitCoin()
    {
        Coin coin = SingletonBehaviour<PoolManager>.Instance().NewCoin(m_coinType.ToString());
        if (coin)
        {
            coin.transform.SetParent(transform);
            coin.transform.position = transform.position;
        }
    }
}
