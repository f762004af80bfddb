using UnityEngine;
using System.Text;
using System;

#if UNITY_5
using UnityEngine.SceneManagement;
#endif

public static class Helper
{
	public static UserData GetUserData()
    {
        UserData ud = Singleton<UserData>.Instance();
        if (ud != null)
            return ud;

        Debug.LogError("UserData is missing!");
        return null;
    }

    public static int GetCoin()
    {
        UserData ud = GetUserData();
        if (ud != null)
            return ud.GetCoin();

        return 0;
    }

    public static string GetCoinToShow()
    {
        string str = string.Empty + GetCoin();
        return str;
    }

    public static string GetCoinToShow(int coin)
    {
        if (coin < 0)
        {
            coin = 0;
        }
        string str = string.Empty + coin;
        return str;
    }

    public static void AddCopper(int count)
    {
        CoinsInGame coinsInGame = Singleton<CoinsInGame>.Instance();
        if (coinsInGame != null)
            coinsInGame.AddCoinCopper(count);
    }

    public static void AddSliver(int count)
    {
        CoinsInGame coinsInGame = Singleton<CoinsInGame>.Instance();
        if (coinsInGame != null)
            coinsInGame.AddCoinSliver(count);
    }

    public static void AddGold(int count)
    {
        CoinsInGame coinsInGame = Singleton<CoinsInGame>.Instance();
        if (coinsInGame != null)
            coinsInGame.AddCoinGold(count);
    } 

    public static int GetGoldInGame()
    {
        CoinsInGame coinsInGame = Singleton<CoinsInGame>.Instance();
        if (coinsInGame != null)
        {
            return coinsInGame.GetCoinGold();
        }
        return 0;
    }

    public static int GetSliverInGame()
    {
        CoinsInGame coinsInGame = Singleton<CoinsInGame>.Instance();
        if (coinsInGame != null)
        {
            return coinsInGame.GetCoinSliver();
        }
        return 0;
    }

    public static int GetCopperInGame()
    {
        CoinsInGame coinsInGame = Singleton<CoinsInGame>.Instance();
        if (coinsInGame != null)
        {
            return coinsInGame.GetCoinCopper();
        }
        return 0;
    }

    public static int GetGoldCoinsInGame()
    {
        CoinsInGame coinsInGame = Singleton<CoinsInGame>.Instance();
        if (coinsInGame != null)
            return coinsInGame.GetCoinsToCoin();

        return 0;      
    }

    public static void StatisticsCoins()
    {
        CoinsInGame coinsInGame = Singleton<CoinsInGame>.Instance();
        if (coinsInGame != null)
            coinsInGame.Statistics();
    }

    public static void ResetCoinsInGame()
    {
        CoinsInGame coinsInGame = Singleton<CoinsInGame>.Instance();
        if (coinsInGame != null)
            coinsInGame.Reset();
    }

    public static void AddCoin(int count)
    {
        UserData ud = GetUserData() ;
        if (ud != null)
            ud.AddCoin(count);

        SingletonBehaviour<GameController>.Instance().AddLevelCoinCount(count);
    }

    public static int GetKey()
    {
        UserData ud = GetUserData() ;
        if (ud != null)
            return ud.GetKey();

        return 0;
    }

    public static void AddKey(int count)
    {
        UserData ud = GetUserData();
        if (ud != null)
            ud.AddKey(count);
    }

    public static void GetSelectedItems(string[] items)
    {
        ItemManager im = GetItemManager();
        if (im != null)
            im.GetSelectedItems(items);
    }

    public static CharacterManager GetCharacterManager()
    {
        CharacterManager cm = Singleton<CharacterManager>.Instance();
        if (cm != null) {
            return cm;
        }
        return null;
    }

    public static ItemManager GetItemManager()
    {
        ItemManager im = Singleton<ItemManager>.Instance();
        if (im != null)
            return im;

        Debug.Log("ItemManager is missing!");
        return null;
    }

    public static PowerupManager GetPowerupManager()
    {
        PowerupManager pum = Singleton<PowerupManager>.Instance();
        if (pum != null)
            return pum;

        Debug.Log("PowerupManager is missing!");
        return null;
    }

    public static RoomManager GetRoomManager()
    {
        RoomManager rm = Singleton<RoomManager>.Instance();
        if (rm != null)
            return rm;

        Debug.Log("RoomManager is missing!");
        return null;
    }

    public static bool IsGamePaused()
    {
        GameController gc = SingletonBehaviour<GameController>.Instance();
        if (gc != null) {
            if (gc.GetGameState() == GameController.eGameState.PAUSE 
                || gc.GetGameState() == GameController.eGameState.COMMON_PAUSE)
            {
                return true;
            }
        }
        return false;
    } 

    public static bool IsOutMainCamere(Vector3 pos)
    {
		Vector3 ps = Camera.main.WorldToViewportPoint(pos);
		if (ps.x < 0 || ps.x > 1 || ps.y < 0 || ps.y > 1)
		{
			return true;
		} 
        return false;
    }

    public static GameController GetGameController()
    {
        GameController gc = SingletonBehaviour<GameController>.Instance();
        if (gc != null)
        {
            return gc;
        }
        Debug.Log("GameController is missing!");
        return null;
    }

    public static UIManager GetUIManager()
    {
        UIManager uiMgr = SingletonBehaviour<UIManager>.Instance();
        if (uiMgr != null)
        {
            return uiMgr;
        }
        Debug.Log("GameController is missing!");
        return null;
    }

    public static void SetVisible(GameObject kGameObject, bool isVisible)
    {
        if (kGameObject != null) {
            Renderer[] kRenderers = kGameObject.GetComponentsInChildren<Renderer>();
            foreach (Renderer kRenderer in kRenderers) {
                kRenderer.enabled = isVisible;
            }

            ParticleSystem[] kParticleSystems = kGameObject.GetComponentsInChildren<ParticleSystem>(true);
            foreach (ParticleSystem kParticleSystem in kParticleSystems) {
                if (isVisible) {
                    kParticleSystem.Play();
                }
                else {
                    kParticleSystem.Stop();
                }
            }
        }
    }

    /// <param name="path">"Prefabs/VFX/vfx_****/prefab_name"</param>
    public static GameObject LoadVFX(string path, Vector3 pos, bool loop = false)
    {
        UnityEngine.Object prefab = Resources.Load(path);
        return LoadVFX(prefab, pos, loop);
    }

    public static GameObject LoadVFX(UnityEngine.Object prefab, Vector3 pos, bool loop = false)
    {
        if (prefab)
        {
            GameObject oVFX = UnityEngine.Object.Instantiate(prefab) as GameObject;
            oVFX.transform.position = pos;

            ParticleSystem ps = oVFX.GetComponent<ParticleSystem>();
            if (ps) {
                ps.loop = loop;
                ps.Stop();
                ps.Play();
                if (!loop) {
                    UnityEngine.Object.Destroy(oVFX, ParticleSystemLength(oVFX.transform));
                }
            }
            else {
                UnityEngine.Object.Destroy(oVFX, 1.0F);
            }
            return oVFX;
        }
        return null;
    }

     public static float ParticleSystemLength(this Transform transform)
    {
        float length = 0;

        ParticleSystem[] particleSystems =
          transform.GetComponentsInChildren<ParticleSystem>();

        for (int i = 0; i < particleSystems.Length; i++) {
            ParticleSystem particleSystem = particleSystems[i];

            if (particleSystem.enableEmission) {
                if (particleSystem.loop) {
                    continue;
                }

                float lifeTime = 0f;
                if (particleSystem.emissionRate <= 0f) {
                    lifeTime = particleSystem.startDelay + particleSystem.startLifetime;
                }
                else {
                    lifeTime = particleSystem.startDelay +
                      Mathf.Max(particleSystem.duration, particleSystem.startLifetime);
                }

                if (lifeTime > length)
                {
                    length = lifeTime;
                }
            }
        }

        return length;
    }

    public static float GetAnimationLength(Animator animator, string animationName, float defaultLength = 0.0F)
    {
        if (animator == null) {
            return defaultLength;
        }

        RuntimeAnimatorController controller = animator.runtimeAnimatorController;
        if (controller != null && controller.animationClips != null) {
            for (int i = 0; i < controller.animationClips.Length; ++i) {
                AnimationClip animationClip = controller.animationClips[i];
                if (animationClip != null && animationClip.name == animationName) {
                    return animationClip.length;
                }
            }
        }

        return defaultLength;
    }

    public static bool CheckInScreen(Transform kTransform) {
        Vector3 ps = Camera.main.WorldToViewportPoint(kTransform.position);
        if (ps.x < 0 || ps.x > 1 || ps.y < 0 || ps.y > 1) {
            return false;            
        }
        return true;
    }

    public static string CreateOrderNumber(int maxLength = 64) {
        StringBuilder stringBuilder = new StringBuilder();
        while (stringBuilder.Length < maxLength) {
            Guid guid = new Guid();
            guid = Guid.NewGuid();
            stringBuilder.Append(guid);
            stringBuilder.Append("_");
            if (stringBuilder.Length >= maxLength) {
                break;
            }

            stringBuilder.Append(SingletonBehaviour<NetworkManager>.Instance().GetCurrentTimeInSeconds());
            stringBuilder.Append("_");
            if (stringBuilder.Length >= maxLength) {
                break;
            }

            string s = Yodo1SDK.GetDeviceID();
            stringBuilder.Append(s);
            stringBuilder.Append("_");
            if (stringBuilder.Length >= maxLength) {
                break;
            }
        }
        stringBuilder.Length = maxLength;

        return stringBuilder.ToString();
    }

	public static AudioSource PlayBGM (AudioClip music)
	{
		GameObject goGlobal = Singleton<GameManager> .Instance ().GetGlobal ();
		if (goGlobal) {
			AudioSource bgmSource = goGlobal.GetComponent<AudioSource> ();
			if (bgmSource) {
				bgmSource.clip = music;
				bgmSource.loop = true;
				bgmSource.Play ();
			}
			return bgmSource;
		}
		return null;
	}

	public static AudioClip GetBGMClipCurrent ()
	{
		GameObject goGlobal = Singleton<GameManager> .Instance ().GetGlobal ();
		if (goGlobal) {
			AudioSource bgmSource = goGlobal.GetComponent<AudioSource> ();
			if (bgmSource) {
				return bgmSource.clip;
			}
	
		}
		return null;
	}

    public static string VersionShow()
    {
        string str = "1.0"; 
        return str;
    }
}
