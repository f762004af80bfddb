/*
 * Counts down a group of coins and, when the last one is taken, plays a sound, shows a particle
 * effect, and raises a player event and a mission event. The coins are drawn from the PoolManager
 * and handed back to it. GenerateCoins fills each CoinInstantiate child once, until Reset allows
 * it again. Reset and OnDestroy return every child coin to the pool. The static GenerateCoin
 * overload spawns a single loose coin whose metal depends on the active room.
 */
using UnityEngine;

/// <summary>
/// Tracks one group of coins; the bonus fires only when the countdown from CoinNumber reaches
/// exactly zero, so it fires once per Awake or Reset.
/// </summary>
public class CoinSequence : MonoBehaviour, Resettable
{
	[SerializeField]
	public int				CoinNumber;
	
	[SerializeField]
	GameObject	m_vfxAllCollected;

	/// <summary>
	/// Remaining coins to collect; CoinTaken decrements it, and only the step from 1 to 0 triggers
	/// the bonus.
	/// </summary>
	int				CoinsInSequence;

	CoinInstantiate[]	m_coinInstances;
	
	/// <summary>
	/// Guards GenerateCoins so repeated calls do not re-roll coins; only Reset clears it.
	/// </summary>
	bool			m_isCreated;
	
	/// <summary>
	/// Returns this group's coins to the pool and restores the countdown, so the next GenerateCoins
	/// call repopulates the group and the bonus can fire again.
	/// </summary>
	public void	Reset()
	{
		DestroyCoin ();
		CoinsInSequence = CoinNumber;
		m_isCreated = false;
	}

	void Awake()
	{
		// The countdown is set here and restored by Reset.
		CoinsInSequence = CoinNumber;
		m_coinInstances = GetComponentsInChildren<CoinInstantiate> ();
		m_isCreated = false;
	}

	public void CoinTaken (Collider2D other)
	{
		// Calls after the bonus push the count below zero, so the equality check below never
		// matches again.
		CoinsInSequence--;
		
		if (CoinsInSequence == 0)
		{
			SingletonBehaviour<AudioManager>.Instance ().Play (cfgSounds.GetAudioClip (cfgSounds.SoundID.COIN_TAKEN), transform);

			if (m_vfxAllCollected == null)
			{
				// When no effect is serialized, one is loaded from Resources and cached in the
				// field, so later completions skip the load.
				m_vfxAllCollected = Resources.Load ("VFX/VFXCoinSequenceCollected") as GameObject;
			}

			if (m_vfxAllCollected)
			{
				ParticleSystem	ps = Instantiate (m_vfxAllCollected).GetComponent<ParticleSystem>();

				if (ps)
				{
					ps.transform.localScale = Vector3.one;
					// The effect spawns at the collider that took the last coin, not at the
					// sequence, and is destroyed after one play duration.
					ps.transform.position = other.transform.position;
					Destroy (ps.gameObject, ps.duration);
				}
			}

			PlayerEventParam param = new PlayerEventParam();
			param.pe = RoDPlayerEvent.PE_COINSEQUENCE;
			param.paramN = 1;
			Singleton<PlayerEventMgr>.Instance().SendEvent(param);
			MissionManager.OnEvent(MissionEvent.GetCoinGroup, 1);
		}
	}

	public	void	GenerateCoins (int coinLevel)
	{
		if (m_isCreated == true)
		{
			return ;
		}

		m_isCreated = true;
		
		// Children flagged m_assignType keep their own coin setup through InitCoin; the rest get a
		// random coin for coinLevel.
		for (int i = 0; i < m_coinInstances.Length; i++)
		{
			if (m_coinInstances[i].m_assignType == false)
			{
				GenerateCoin (coinLevel, m_coinInstances[i].transform);
			}
			else
			{
				DestroyCoin (m_coinInstances[i].transform);
				m_coinInstances[i].InitCoin (); 
			}
		}
	}

	/// <summary>
	/// Picks the coin metal from coinLevel and a uniform roll: level 2 gives silver below 0.3,
	/// level 3 below 0.8, level 4 silver below 0.6 and gold otherwise, levels 5 and 6 gold, and any
	/// other level copper. For example, a roll of 0.45 at level 3 gives type 1 and spawns
	/// "SliverCoin".
	/// </summary>
	void	GenerateCoin (int coinLevel, Transform kParent)
	{
		int		coinType = 0;
		float	ratio = UnityEngine.Random.Range (0.0f, 1.0f);

		if (coinLevel == 2)
		{
			if (ratio < 0.3f)		{	coinType = 1;	}
		}
		else
		if (coinLevel == 3)
		{
			if (ratio < 0.8f)		{	coinType = 1;	}
		}
		else
		if (coinLevel == 4)
		{
			if (SingletonBehaviour<GameController>.Instance ().GetEnteredRoom () > 20)
			{
				coinType = 1;
			}
			
			if (ratio < 0.6f)
			{
				coinType = 1;	
			}
			else
			{
				coinType = 2;
			}
		}
		else
		if (coinLevel == 5)
		{
			coinType = 2;
			
			if (SingletonBehaviour<GameController>.Instance().GetEnteredRoom() > 15 && ratio < 0.5f)
			{
				coinType = 2;
			}
		}
		else
		if (coinLevel == 6)
		{
			coinType = 2;	
		}
		
		string	coinName = "CopperCoin";	
		
		if (coinType == 1)
		{
			coinName = "SliverCoin";	
		}
		else
		if (coinType == 2)
		{
			coinName = "GoldCoin";		
		}
		
		// Any coin already under this slot goes back to the pool first, so a slot never holds two
		// coins.
		DestroyCoin (kParent);
		
		Coin	newCoin = SingletonBehaviour<PoolManager>.Instance().NewCoin (coinName);
		
		if (newCoin)
		{
			newCoin.transform.SetParent (kParent);
			newCoin.transform.position = kParent.transform.position;
		}
	}

	/// <summary>
	/// Spawns one coin at kPos under the active room and does nothing when no room is active. Room
	/// 2 gives silver on rolls below 0.3, room 3 below 0.6, room 4 after more than 20 entered
	/// rooms, room 5 gold after more than 15 rooms on rolls below 0.5, room 6 gold after more than
	/// 10 rooms, and anything else copper.
	/// </summary>
	public	static void	GenerateCoin (Vector3 kPos)
	{
		int		coinType = 0;
		
		Room	activeRoom = Helper.GetGameController ().GetActiveRoom ();
		
		if (activeRoom == null)
		{
			return ;	
		}
		
		int		roomID = activeRoom.GetRoomID ();
		float	ratio = UnityEngine.Random.Range (0.0f, 1.0f);
		
		if (roomID == 2)
		{
			if (ratio < 0.3f)				{	coinType = 1;	}
		}
		else
		if (roomID == 3)
		{
			if (ratio < 0.6f)				{	coinType = 1;	}
		}
		else
		if (roomID == 4)
		{
			if (SingletonBehaviour<GameController>.Instance().GetEnteredRoom () > 20)
			{
				coinType = 1;
			}
		}
		else
		if (roomID == 5)
		{
			if (SingletonBehaviour<GameController>.Instance().GetEnteredRoom () > 15 && ratio < 0.5f)
			{
				coinType = 2;
			}
		}
		else
		if (roomID == 6)
		{
			if (SingletonBehaviour<GameController>.Instance().GetEnteredRoom () > 10)
			{
				coinType = 2;
			}
		}

		string	coinName = "CopperCoin";		
		
		if (coinType == 1)
		{
			coinName = "SliverCoin";	
		}
		else
		if (coinType == 2)
		{
			coinName = "GoldCoin";		
		}
		
		Coin	newCoin = SingletonBehaviour<PoolManager>.Instance ().NewCoin (coinName);

		if (newCoin)
		{
			newCoin.transform.SetParent (activeRoom.transform);
			newCoin.transform.position = kPos;
			// Loose coins are drawn at 0.6 of full size.
			newCoin.transform.localScale = Vector3.one * 0.6f;
		}
	}

	void	OnDestroy()
	{
		DestroyCoin ();
	}
	
	/// <summary>
	/// With no parent, it searches the whole sequence, inactive children included, and returns
	/// every coin found to the pool.
	/// </summary>
	void	DestroyCoin (Transform parent = null)
	{
		Coin[]	coins = null;
		
		if (parent == null)
		{
			coins = GetComponentsInChildren<Coin> (true);	
		}
		else
		{
			coins = parent.GetComponentsInChildren<Coin> (true);	
		}

		if (coins != null)
		{
			for (int i = 0; i < coins.Length; i++)
			{
				SingletonBehaviour<PoolManager>.Instance().StoreCoin (coins [i]);
			}
		}
	}
}
