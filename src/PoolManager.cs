/*
 * Holds object pools for three coin kinds and for coin particle effects, all created by Init from
 * prefabs under Resources. Coins are handed out and returned by name. A pooled coin carries its
 * prefab's name, so StoreCoin can send it back through coin.name to the pool it came from. Each
 * effect handed out is stored back in its pool automatically after its particle duration, through
 * a coroutine running on this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : SingletonBehaviour<PoolManager> {
    public const string kCopperCoinName = "CopperCoin";
    public const string kSliverCoinName = "SliverCoin";
    public const string kGoldCoinName = "GoldCoin";
    const int kInitCoinCount = 7;
    const int kInitCoinVFXCount = 7;

    Dictionary<string, GameObjectPool<Coin>> m_coinMap = new Dictionary<string, GameObjectPool<Coin>>();
    GameObjectPool<ParticleSystem> m_coinVFX = null;

    public PoolManager() {
        
    }

    /// <summary>
    /// Both steps skip work that is already done, so calling Init again has no effect. It always
    /// returns true.
    /// </summary>
    public bool Init() {
        InitPoolCoin();
        InitPoolCoinVFX();
        return true;
    }

    void InitPoolCoin() {
        if (m_coinMap.Count <= 0) {
            string[] coinnames = new string[] { kCopperCoinName, kSliverCoinName, kGoldCoinName };
            for (int i = 0; i < coinnames.Length; ++i) {
                Object prefab;
                prefab = Resources.Load("SceneObjects/Coins/" + coinnames[i]);
                // A missing prefab leaves that coin kind without a pool. NewCoin for that kind
                // then logs an error and returns null.
                if (prefab == null) {
                    continue;
                }
                m_coinMap[coinnames[i]] = new GameObjectPool<Coin>(transform, kInitCoinCount, prefab as GameObject, this.ResetCoin);
            }
        }
    }

    /// <summary>
    /// Runs on every New, so each coin handed out draws in the FGObjects layer at order 2 whatever
    /// was set on it before.
    /// </summary>
    void ResetCoin(Coin coin) {
        Renderer render = coin.GetComponent<Renderer>();
        if(render) {
            render.sortingLayerName = "FGObjects";
            render.sortingOrder = 2;
        }
    }

    public Coin NewCoin(string coinName) {
        if (m_coinMap.Count <= 0 || !m_coinMap.ContainsKey(coinName)) {
            Debug.LogError("ResourceManager, NewCoin: " + coinName + " Pool is null");
            return null;
        }
        return m_coinMap[coinName].New();
    }

    public void StoreCoin(Coin coin) {
        if (coin == null) {
            return;
        }
        // Pools are looked up by coin.name, so a renamed coin, or one that did not come from these
        // pools, is rejected with an error.
        if (m_coinMap.Count <= 0 || !m_coinMap.ContainsKey(coin.name)) {
            Debug.LogError("ResourceManager, StoreCoin: " + coin.name + " Pool is null");
            return;
        }
        m_coinMap[coin.name].Store(coin);
    }

    void InitPoolCoinVFX() {
        if (m_coinVFX == null) {
            GameObject prefab = Resources.Load("VFX/VFXCoin") as GameObject;
            // The reset stops the particle system each time it is handed out.
            m_coinVFX = new GameObjectPool<ParticleSystem>(transform, kInitCoinVFXCount, prefab, (ParticleSystem particalSystem) => {
                particalSystem.Stop();
            });
        }
    }

    /// <summary>
    /// Init must have run first, because m_coinVFX is null until then.
    /// </summary>
    public ParticleSystem NewCoinVFX() {
        ParticleSystem vfx = m_coinVFX.New();
        // The return to the pool is scheduled at once, so the effect goes back after
        // ParticleSystemLength seconds even if the caller still holds it. Storing it manually as
        // well would push it onto the stack twice.
        StartCoroutine(DelayToInvoke.DelayToInvokeDo(() => {
                m_coinVFX.Store(vfx);
        }, vfx.transform.ParticleSystemLength()));
        return vfx;
    }
}
