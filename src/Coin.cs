using UnityEngine;

/// <summary>
/// A pooled coin. Touching the character pays it into the run's tally, reports it, plays the
/// pickup effect and hands the coin back to the PoolManager.
/// </summary>
public class Coin : MonoBehaviour
{
    /// <summary>
    /// Ordered by worth; the names are also the pool keys and the prefab names under
    /// SceneObjects/Coins.
    /// </summary>
    public enum Type
    {
        CopperCoin,
        SliverCoin,
        GoldCoin,
    }

    [SerializeField]
    private Type m_coinType = Type.CopperCoin;

    private bool m_isCollected;

    public Type CoinType
    {
        get { return m_coinType; }
    }

    // A coin taken from the pool can be collected again.
    void OnEnable()
    {
        m_isCollected = false;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            CharacterBase host = other.GetComponentInParent<CharacterBase>();
            if (host != null && !host.IsDead())
            {
                Collect(host, other);
            }
        }
    }

    /// <summary>
    /// Collects the coin once: the double-coin skill multiplies the count, and the value sent with
    /// PE_COIN is 1 for copper, 2 for silver and 3 for gold. CoinFollow calls it when a pulled coin
    /// reaches the character.
    /// </summary>
    public void Collect(CharacterBase host, Collider2D hostCollider)
    {
        if (m_isCollected)
        {
            return;
        }
        m_isCollected = true;

        int count = 1;
        SkillDoubleCoin skillDoubleCoin = host.GetComponent<SkillDoubleCoin>();
        if (skillDoubleCoin != null)
        {
            count *= skillDoubleCoin.Multiple;
        }

        switch (m_coinType)
        {
            case Type.GoldCoin:
                Helper.AddGold(count);
                break;
            case Type.SliverCoin:
                Helper.AddSliver(count);
                break;
            default:
                Helper.AddCopper(count);
                break;
        }

        host.GetCoin((int)m_coinType + 1);
        MissionManager.OnEvent(MissionEvent.GetCoin, 1);

        CoinSequence sequence = GetComponentInParent<CoinSequence>();
        if (sequence != null)
        {
            sequence.CoinTaken(hostCollider);
        }

        PoolManager pool = SingletonBehaviour<PoolManager>.Instance();
        ParticleSystem vfx = pool.NewCoinVFX();
        if (vfx != null)
        {
            vfx.transform.position = transform.position;
            vfx.Play();
        }
        pool.StoreCoin(this);
    }

    /// <summary>
    /// Puts a pooled coin of the named type (a Type name) in this coin's place and returns this
    /// one to the pool.
    /// </summary>
    public void ReplaceCoin(string typeName)
    {
        // A coin already collected is back in the pool and stays there.
        if (m_isCollected)
        {
            return;
        }
        PoolManager pool = SingletonBehaviour<PoolManager>.Instance();
        Coin coin = pool.NewCoin(typeName);
        if (coin == null)
        {
            return;
        }
        coin.transform.SetParent(transform.parent);
        coin.transform.position = transform.position;
        coin.transform.localScale = transform.localScale;
        pool.StoreCoin(this);
    }
}
