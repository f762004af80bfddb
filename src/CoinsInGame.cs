using UnityEngine;

/// <summary>
/// The copper, silver (Sliver) and gold coins picked up in the current run. Every change notifies
/// the matching Coin*ChangedSubject so the HUD follows. At game over Statistics pays the tally into
/// the wallet at the *_RATE_GOLD rates.
/// </summary>
public class CoinsInGame : Singleton<CoinsInGame>
{
    /// <summary>
    /// Wallet coins paid for one run coin of each kind.
    /// </summary>
    public const int GOLD_RATE_GOLD = 10;
    public const int SLIVER_RATE_GOLD = 5;
    public const int COPPER_RATE_GOLD = 1;

    private int m_coinGold;
    private int m_coinSliver;
    private int m_coinCopper;

    // The tally when the current room was entered; a tutorial rewind goes back to it.
    private int m_goldOnEnterRoom;
    private int m_sliverOnEnterRoom;
    private int m_copperOnEnterRoom;

    private CoinGoldChangedSubject m_goldChangedSubject;
    private CoinSliverChangedSubject m_sliverChangedSubject;
    private CoinCopperChangedSubject m_copperChangedSubject;

    private CoinsInGame() { }

    public void Init()
    {
        m_goldChangedSubject = SingletonBehaviour<SubjectManager>.Instance().GetSubject<CoinGoldChangedSubject>();
        m_sliverChangedSubject = SingletonBehaviour<SubjectManager>.Instance().GetSubject<CoinSliverChangedSubject>();
        m_copperChangedSubject = SingletonBehaviour<SubjectManager>.Instance().GetSubject<CoinCopperChangedSubject>();

        Reset();
    }

    /// <summary>
    /// Empties the tally for a new run or after a paid revive.
    /// </summary>
    public void Reset()
    {
        m_coinGold = m_coinSliver = m_coinCopper = 0;
        RecordCoinsOnEnterRoom();
        NotifyAll();
    }

    public void AddCoinGold(int count)
    {
        m_coinGold = Mathf.Max(0, m_coinGold + count);
        if (m_goldChangedSubject != null)
            m_goldChangedSubject.Notify();
    }

    public void AddCoinSliver(int count)
    {
        m_coinSliver = Mathf.Max(0, m_coinSliver + count);
        if (m_sliverChangedSubject != null)
            m_sliverChangedSubject.Notify();
    }

    public void AddCoinCopper(int count)
    {
        m_coinCopper = Mathf.Max(0, m_coinCopper + count);
        if (m_copperChangedSubject != null)
            m_copperChangedSubject.Notify();
    }

    public int GetCoinGold()
    {
        return m_coinGold;
    }

    public int GetCoinSliver()
    {
        return m_coinSliver;
    }

    public int GetCoinCopper()
    {
        return m_coinCopper;
    }

    /// <summary>
    /// The tally's worth in wallet coins: 2 gold, 1 silver and 3 copper give 2*10 + 5 + 3 = 28.
    /// </summary>
    public int GetCoinsToCoin()
    {
        return m_coinGold * GOLD_RATE_GOLD + m_coinSliver * SLIVER_RATE_GOLD + m_coinCopper * COPPER_RATE_GOLD;
    }

    public void RecordCoinsOnEnterRoom()
    {
        m_goldOnEnterRoom = m_coinGold;
        m_sliverOnEnterRoom = m_coinSliver;
        m_copperOnEnterRoom = m_coinCopper;
    }

    /// <summary>
    /// Drops the coins picked up since entering the current room.
    /// </summary>
    public void ResetCoinsToEnterRoom()
    {
        m_coinGold = m_goldOnEnterRoom;
        m_coinSliver = m_sliverOnEnterRoom;
        m_coinCopper = m_copperOnEnterRoom;
        NotifyAll();
    }

    /// <summary>
    /// Called once at game over: pays the run's coins into the wallet. The tally is kept for the
    /// game-over count-up; a paid revive or the next run resets it, so nothing is paid twice.
    /// </summary>
    public void Statistics()
    {
        int coins = GetCoinsToCoin();
        if (coins > 0)
        {
            Helper.AddCoin(coins);
        }
    }

    private void NotifyAll()
    {
        if (m_goldChangedSubject != null)
            m_goldChangedSubject.Notify();
        if (m_sliverChangedSubject != null)
            m_sliverChangedSubject.Notify();
        if (m_copperChangedSubject != null)
            m_copperChangedSubject.Notify();
    }
}
